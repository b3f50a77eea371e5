/*
 * Keys under which one screen puts values into NavigationParameters and the next screen reads them
 * back. Each value equals its constant's name. The sender and the receiver must use the same
 * constant, since a key spelled differently on either side finds no value.
 */
namespace Evrelor.Constants
{
    /// <summary>
    /// Keys of the NavigationParameters handed from one screen to the next.
    /// </summary>
    public static class ContentKey
    {
        /// <summary>
        /// The keys are kept in alphabetical order, and a new key should keep that order.
        /// </summary>
        public const string ABSENCE_MODE = "ABSENCE_MODE";
        public const string EXPENSE_MODE = "EXPENSE_MODE";
        public const string INTERVENTION_MODE = "INTERVENTION_MODE";
        public const string LIST_INTERVENTION = "LIST_INTERVENTION";
        public const string LOCK_MEDIA = "LOCK_MEDIA";
        public const string NEW_CUSTOMER_MODE = "NEW_CUSTOMER_MODE";
        public const string SELECTED_ABSENCE = "SELECTED_ABSENCE";
        public const string SELECTED_ADDRESS = "SELECTED_ADDRESS";
        public const string SELECTED_CONVERSATION = "SELECTED_CONVERSATION";
        public const string SELECTED_CUSTOMER = "SELECTED_CUSTOMER";
        public const string SELECTED_EQUIPMENT = "SELECTED_EQUIPMENT";
        public const string SELECTED_EXPENSE = "SELECTED_EXPENSE";
        public const string SELECTED_GAMME = "SELECTED_GAMME";
        public const string SELECTED_INVOICE = "SELECTED_INVOICE";
        public const string SELECTED_INTERVENTION = "SELECTED_INTERVENTION";
        public const string SELECTED_ISSUE = "SELECTED_ISSUE";
        public const string SELECTED_MEDIA = "SELECTED_MEDIA";
        public const string SELECTED_PRODUCT = "SELECTED_PRODUCT";
        public const string SELECTED_UNIVERSAL = "SELECTED_UNIVERSAL";
        public const string SHOW_PRODUCT_EXIT = "SHOW_PRODUCT_EXIT";
    }
}
