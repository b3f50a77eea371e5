using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Evrelor.Models;
using Syncfusion.SfSchedule.XForms;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Extensions;

namespace Evrelor
{
    /// <summary>
    /// The app's behaviour settings: the chosen language, and the workspace's settings the sync
    /// stored as the signed-in user's Setting rows (server names, e.g. MOBILE_V3_SHOW_ADDRESS
    /// = "1"). Values are read once and kept until ReloadSetting or another user signs in.
    /// </summary>
    public static class AppSettings
    {
        static Dictionary<string, string> values;
        static int valuesUserId;

        /// <summary>
        /// "en_US" or "fr_FR", as the Guide stores it; French until a language is chosen.
        /// </summary>
        public static string AppLanguage => Preferences.Get("AppLanguage", "fr_FR");

        /// <summary>
        /// CURRENCY_SYMBOL, "€" when the workspace has none.
        /// </summary>
        public static string CurrencySymbol => Value("CURRENCY_SYMBOL") ?? "€";

        // Intervention list and detail

        public static bool MobileShowTitle => Flag("MOBILE_V3_SHOW_INTERVENTION_TITLE", true);

        public static bool MobileShowPriority => Flag("MOBILE_V3_SHOW_INTERVENTION_PRIORITY", true);

        public static bool MobileShowClient => Flag("MOBILE_V3_SHOW_CLIENT_NAME", true);

        public static bool MobileShowAddress => Flag("MOBILE_V3_SHOW_ADDRESS", true);

        public static bool MobileShowNumberTitle => Flag("MOBILE_V3_SHOW_INTERVENTION_NUMBER", true);

        /// <summary>
        /// An intervention's status also shows "in progress", besides done and not done.
        /// </summary>
        public static bool MobileShowToggleProgress => Flag("MOBILE_V3_SHOW_IN_PROCESS_STATUT", false);

        /// <summary>
        /// Whether the device's position is recorded while the app is used.
        /// </summary>
        public static bool MobileLocationIsActive => Flag("MOBILE_EDIT_LOCATION_STATUS", false);

        /// <summary>
        /// Today's list also shows the interventions of earlier days that are not done yet.
        /// </summary>
        public static bool MobileShowNotDone => Flag("MOBILE_V3_POSTPONE_DISPLAY_INTERVENTION", false);

        /// <summary>
        /// Those earlier interventions are shown in a tab of their own.
        /// </summary>
        public static bool DisplayPostponeInterventions => Flag("MOBILE_V3_POSTPONE_SEPARATED_DISPLAY_INTERVENTION", false);

        public static bool MobileDisplayInterventionProductCode => Flag("MOBILE_V3_SHOW_PRODUCT_CODE_IN_LIST", true);

        public static bool MobileDisplayInterventionProductPrice => Flag("MOBILE_V3_SHOW_PRODUCT_PRICE_IN_LIST", true);

        /// <summary>
        /// The product look-up offers to create a product.
        /// </summary>
        public static bool AllowAddProductInsideEditIntervention => Flag("MOBILE_V3_ALLOW_ADD_PRODUCT_INTERVENTION", false);

        /// <summary>
        /// A linked equipment opens through a "detail" button instead of its row.
        /// </summary>
        public static bool DetailInterventionShowEquipmentDetailButton => Flag("MOBILE_V3_SHOW_EQUIPMENT_DETAIL_BUTTON", false);

        /// <summary>
        /// The detail shows the intervention's products with their tax and total.
        /// </summary>
        public static bool MobileEnableProduct => ProductIsActive && Flag("MOBILE_V3_SHOW_PRODUCT_PRICE", true);

        /// <summary>
        /// The colour of the detail's product totals.
        /// </summary>
        public static Color MobileProductPriceColor => Color.Black;

        /// <summary>
        /// The detail offers "see details" of the intervention's group.
        /// </summary>
        public static bool MobileDisplayInterventionGroup => Flag("MOBILE_V3_SHOW_INTERVENTION_GROUP", true);

        // Intervention form

        /// <summary>
        /// The form's title can be typed.
        /// </summary>
        public static bool MobileDisplayTitle => Flag("MOBILE_V3_ALLOW_TITLE_MODIFICATION_INTERVENTION", true);

        /// <summary>
        /// The camera, gallery and signature buttons of the intervention form and the expense page.
        /// </summary>
        public static bool MobileActiveTakePhoto => Flag("MOBILE_V3_ALLOW_CAMERA", true);

        public static bool MobileActivePickPhoto => Flag("MOBILE_V3_ALLOW_OPEN_GALERY", true);

        public static bool MobileActiveSignature => Flag("MOBILE_V3_ALLOW_SIGNATURE", true);

        /// <summary>
        /// The form offers the Cerfa 15497 sheets (refrigerant handling) and the Cerfa 1301 rows
        /// (reduced VAT rate).
        /// </summary>
        public static bool MobileShowCerfa15497 => Flag("MOBILE_V3_SHOW_CERFA15497", false);

        public static bool MobileShowCerfa1301 => Flag("MOBILE_V3_SHOW_CERFA1301", false);

        /// <summary>
        /// Plain users may also create interventions from the list.
        /// </summary>
        public static bool AllowInterventionCreationForNormalRole => Flag("MOBILE_ALLOW_INTERVENTION_CREATION_FOR_NORMAL_ROLE", false);

        /// <summary>
        /// Files are downloaded before they are shown only on Wi-Fi.
        /// </summary>
        public static bool PhotoLimitProtection => Flag("MOBILE_PHOTO_LIMIT_PROTECTION", false);


        /// <summary>
        /// A copy of each photo taken (AllowSaveTakenPhotoToDevice) or file added (AutoSaveImage)
        /// in the device's memory.
        /// </summary>
        public static bool AllowSaveTakenPhotoToDevice => Flag("MOBILE_V3_SAVE_TAKEN_PHOTO_INTO_DEVICE_MEMORY", false);

        public static bool AutoSaveImage => Flag("MOBILE_V3_SAVE_FILES_INTO_DEVICE_MEMORY", false);

        /// <summary>
        /// Caption of an address's company name.
        /// </summary>
        public static string AddressSocieteName => TranslateExtension.GetValue("label_text_societe");

        // Calendar

        /// <summary>
        /// The calendar shows whole weeks when the workspace shows the weekend, else Monday to
        /// Friday.
        /// </summary>
        public static ScheduleView scheduleView => Flag("MOBILE_SHOW_WEEKEND_ON_CALENDAR", false) ? ScheduleView.WeekView : ScheduleView.WorkWeekView;

        /// <summary>
        /// Minutes between two lines of the calendar's time ruler.
        /// </summary>
        public static double CalendarTimeInterval => Number("CALENDAR_TIME_INTERVAL_SETTING", 60);

        /// <summary>
        /// The user's working hours (8.5 = 08:30), which absences and interventions without hours
        /// take.
        /// </summary>
        public static double StartWorkingHour => Number("START_WORKING_HOUR", 8);

        public static double EndWorkingHour => Number("END_WORKING_HOUR", 18);

        /// <summary>
        /// The calendar's days run from midnight to midnight.
        /// </summary>
        public static double ViewStartWorkingHour => 0;

        public static double ViewEndWorkingHour => 24;

        /// <summary>
        /// The working hours as "HH:mm".
        /// </summary>
        public static string starthourString => HourText(StartWorkingHour);

        public static string endhourString => HourText(EndWorkingHour);

        /// <summary>
        /// An intervention in the calendar starts with its number.
        /// </summary>
        public static bool CalendarShowInterventionCode => Flag("CALENDAR_SHOW_INTERVENTION_CODE", true);

        /// <summary>
        /// An intervention in the calendar ends with its start and end.
        /// </summary>
        public static bool CalendarShowInterventionHour => Flag("CALENDAR_SHOW_INTERVENTION_HOUR", false);

        // Account and user

        /// <summary>
        /// ACCOUNT_TYPE is "3" (Pro).
        /// </summary>
        public static bool IsAccountPro => Value("ACCOUNT_TYPE") == ACCOUNT_TYPE.Pro;

        /// <summary>
        /// ACCOUNT_TYPE "5": a clock-in account, whose menu keeps only expenses, tracking and About.
        /// </summary>
        public static bool IsPointage => Value("ACCOUNT_TYPE") == ACCOUNT_TYPE.Qrcode;

        public static bool InterventionIsActive => ModuleIsActive("intervention");

        public static bool IssueIsActive => ModuleIsActive("issue");

        public static bool InvoiceIsActive => ModuleIsActive("invoice");

        public static bool EquipementIsActive => ModuleIsActive("equipment");

        public static bool ProductIsActive => ModuleIsActive("product");

        public static bool MessagerieIsActive => ModuleIsActive("message");

        public static bool ExpenseIsActive => ModuleIsActive("expense");

        public static bool TrackingQrcodeIsActive => ModuleIsActive("tracking");

        // Rang "1" admin, "2" moderator, "3" user, "14" a custom role limited by its restrictions.

        public static bool IsAdmin => Settings.CurrentUser?.Rang == "1";

        public static bool IsModerator => Settings.CurrentUser?.Rang == "2";

        public static bool IsUser => Settings.CurrentUser?.Rang == "3";

        public static bool IsCustomRole => Settings.CurrentUser?.Rang == "14";

        public static bool UserHasPermissionOnIntervention => CanRead(MODULE_ROLE.Intervention);

        public static bool UserHasPermissionOnIssue => CanRead(MODULE_ROLE.Issue);

        public static bool UserHasPermissionOnQuote => CanRead(MODULE_ROLE.Quote);

        public static bool UserHasPermissionOnInvoice => CanRead(MODULE_ROLE.Invoice);

        public static bool UserHasPermissionOnClient => CanRead(MODULE_ROLE.Client);

        public static bool UserHasPermissionOnEquipment => CanRead(MODULE_ROLE.Equipment);

        public static bool UserHasPermissionOnProduct => CanRead(MODULE_ROLE.Product);

        public static bool UserHasPermissionOnTracking => CanRead(MODULE_ROLE.Tracking);

        /// <summary>
        /// Plain users also get the unassigned interventions in the menu.
        /// </summary>
        public static bool MenuShowNonAssignedIntervention => Flag("MOBILE_V3_SHOW_UNASSIGN_INTERVENTION_IN_LIST", false);

        /// <summary>
        /// Plain users also get the customers and addresses in the menu.
        /// </summary>
        public static bool MenuShowClientAddress => Flag("MOBILE_DISPLAY_CLIENT_ADDRESS", false);

        /// <summary>
        /// The menu counts the unassigned interventions.
        /// </summary>
        public static bool IsvisibleUnassignIntervention => Flag("MOBILE_ISVISIBLE_UNASSIGN_INTERVENTION", true);

        /// <summary>
        /// The unassigned list shows one day at a time, with the day buttons; off, it shows them
        /// all, as the menu counts them.
        /// </summary>
        public static bool MobileShowNumberCalendarOnNonAssigned => Flag("MOBILE_SHOW_NUMBER_CALENDAR_ON_NON_ASSIGNED", false);

        public static bool UserCanCreateQuote => Settings.HasPermission(MODULE_ROLE.Quote, USER_PERMISSION.Create);

        public static bool UserCanCreateInvoice => Settings.HasPermission(MODULE_ROLE.Invoice, USER_PERMISSION.Create);

        public static bool UserCanCreateEquipment => Settings.HasPermission(MODULE_ROLE.Equipment, USER_PERMISSION.Create);

        public static bool UserCanCreateTracking => Settings.HasPermission(MODULE_ROLE.Tracking, USER_PERMISSION.Create);

        /// <summary>
        /// The equipment search offers the QR scan while the workspace allows the camera.
        /// </summary>
        public static bool UserCanScanEquipment => Flag("MOBILE_V3_ALLOW_CAMERA", true);

        public static bool UserCanCreateIssue => Settings.HasPermission(MODULE_ROLE.Issue, USER_PERMISSION.Create);

        public static bool UserCanReadAllProduct => Settings.HasPermission(MODULE_ROLE.Product, USER_PERMISSION.Read_All);

        public static bool UserCanReadCreatedProduct => Settings.HasPermission(MODULE_ROLE.Product, USER_PERMISSION.Read_Created);

        public static bool UserCanReadAssignedProduct => Settings.HasPermission(MODULE_ROLE.Product, USER_PERMISSION.Read_Assigned);

        /// <summary>
        /// The product's page offers to edit and delete it.
        /// </summary>
        public static bool UserCanEditAllProduct => Settings.HasPermission(MODULE_ROLE.Product, USER_PERMISSION.Edit_All);

        /// <summary>
        /// Reads the signed-in user's Setting rows again (after a sync).
        /// </summary>
        public static void ReloadSetting()
        {
            var userId = Settings.CurrentUser?.Id ?? 0;
            var loaded = new Dictionary<string, string>();
            try
            {
                var rows = App.LocalDb?.Table<Setting>().Where(s => s.UserId == userId).ToList() ?? new List<Setting>();
                // Two rows of one name: the later server row wins.
                foreach (var row in rows.Where(r => !string.IsNullOrEmpty(r.Name)).OrderBy(r => r.ServerId))
                {
                    loaded[row.Name] = row.Value;
                }
            }
            catch (Exception ex)
            {
                Helpers.StorageHelper.SaveLogToDevice("CRASH ReloadSetting:" + ex.StackTrace);
            }
            valuesUserId = userId;
            values = loaded;
        }

        /// <summary>
        /// The value of the named setting, or null when the user has none.
        /// </summary>
        public static string Value(string name)
        {
            if (values == null || valuesUserId != (Settings.CurrentUser?.Id ?? 0))
            {
                ReloadSetting();
            }
            return values.TryGetValue(name, out var value) ? value : null;
        }

        /// <summary>
        /// MODULES_ACTIVE lists the workspace's modules ("intervention,issue,…"); without it all are on.
        /// </summary>
        static bool ModuleIsActive(string module)
        {
            var modules = Value("MODULES_ACTIVE");
            return modules == null || modules.Split(',').Any(m => m.Trim() == module);
        }

        static bool CanRead(string module)
        {
            return Settings.HasPermission(module, USER_PERMISSION.Read_All)
                || Settings.HasPermission(module, USER_PERMISSION.Read_Created)
                || Settings.HasPermission(module, USER_PERMISSION.Read_Assigned);
        }

        /// <summary>
        /// "1" or "true" is on, any other value off, no row the fallback.
        /// </summary>
        static bool Flag(string name, bool fallback)
        {
            var value = Value(name);
            return value == null ? fallback : IsOn(value);
        }

        /// <summary>
        /// The setting's number ("8", "8.5"), the fallback without a row or with another value.
        /// </summary>
        static double Number(string name, double fallback)
        {
            return double.TryParse(Value(name)?.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out var number) ? number : fallback;
        }

        static string HourText(double hours)
        {
            var minutes = (int)Math.Round(hours * 60);
            return (minutes / 60).ToString("00", CultureInfo.InvariantCulture) + ":" + (minutes % 60).ToString("00", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Whether a setting's value is on: "1" or "true".
        /// </summary>
        public static bool IsOn(string value)
        {
            value = value?.Trim();
            return value == "1" || string.Equals(value, "true", StringComparison.OrdinalIgnoreCase);
        }
    }
}
