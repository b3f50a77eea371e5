/*
 * Message names for Xamarin.Forms MessagingCenter, each value equal to its constant's name. A
 * subscriber is reached only when it subscribes with the same name and the same sender type the
 * message is sent with, so both sides should take the name from here.
 */
namespace Evrelor.Constants
{
    /// <summary>
    /// MessagingCenter message names shared by senders and subscribers.
    /// </summary>
    public static class MessageKey
    {
        public const string SETTINGS_CHANGED = "SETTINGS_CHANGED";
        public const string INTERVENTION_CHANGED = "INTERVENTION_CHANGED";
        public const string DOWNLOAD_UPDATED = "DOWNLOAD_UPDATED";
        public const string TOTAL_DOWNLOAD = "TOTAL_DOWNLOAD";
        public const string EXPENSE_CHANGED = "EXPENSE_CHANGED";
        public const string ABSENCE_CHANGED = "ABSENCE_CHANGED";
        public const string EQUIPMENT_CHANGED = "EQUIPMENT_CHANGED";
        public const string CLIENT_SELECTED = "CLIENT_SELECTED";
        public const string SYNC_MEDIA_CHANGED = "SYNC_MEDIA_CHANGED";
        public const string MESSAGE_CHANGED = "MESSAGE_CHANGED";
        /// <summary>
        /// When the home-screen widget has left an intervention id and the intervention map's view
        /// model is already on the navigation stack, App sends this with itself as the sender, and
        /// that view model opens the stored intervention. When no map is open, App pushes a map
        /// instead.
        /// </summary>
        public const string INTERVENTION_DETAIL = "INTERVENTION_DETAIL";
        public const string CERFA_CHANGED = "CERFA_CHANGED";
        public const string ADDRESS_SELECTED = "ADDRESS_SELECTED";
        public const string ADDRESS_CHANGED = "ADDRESS_CHANGED";
        public const string REPLY_CHANGED = "REPLY_CHANGED";
        public const string MEDIA_SAVED = "MEDIA_SAVED";
        public const string CLIENT_CHANGED = "CLIENT_CHANGED";
        public const string GROUP_SELECTED = "GROUP_SELECTED";
        public const string PRODUCT_SELECTED = "PRODUCT_SELECTED";
        public const string PRODUCT_CHANGED = "PRODUCT_CHANGED";
        public const string USER_SELECTED = "USER_SELECTED";
        public const string INVOICE_CHANGED = "INVOICE_CHANGED";
        public const string PRODUCT_LINE_SAVED = "PRODUCT_LINE_SAVED";
        public const string EQUIPMENT_SELECTED = "EQUIPMENT_SELECTED";
        public const string CONTRACT_SELECTED = "CONTRACT_SELECTED";
    }
}
