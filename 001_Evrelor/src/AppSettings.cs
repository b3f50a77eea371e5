using System;
using System.Collections.Generic;
using System.Linq;
using Evrelor.Models;
using Xamarin.Essentials;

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
        /// Today's list also shows the interventions of earlier days that are not done yet.
        /// </summary>
        /// <summary>
        /// Whether the device's position is recorded while the app is used.
        /// </summary>
        public static bool MobileLocationIsActive => Flag("MOBILE_EDIT_LOCATION_STATUS", false);

        public static bool MobileShowNotDone => Flag("MOBILE_V3_POSTPONE_DISPLAY_INTERVENTION", false);

        /// <summary>
        /// Those earlier interventions are shown in a tab of their own.
        /// </summary>
        public static bool DisplayPostponeInterventions => Flag("MOBILE_V3_POSTPONE_SEPARATED_DISPLAY_INTERVENTION", false);

        public static bool MobileDisplayInterventionProductCode => Flag("MOBILE_V3_SHOW_PRODUCT_CODE_IN_LIST", true);

        public static bool MobileDisplayInterventionProductPrice => Flag("MOBILE_V3_SHOW_PRODUCT_PRICE_IN_LIST", true);

        /// <summary>
        /// A linked equipment opens through a "detail" button instead of its row.
        /// </summary>
        public static bool DetailInterventionShowEquipmentDetailButton => Flag("MOBILE_V3_SHOW_EQUIPMENT_DETAIL_BUTTON", false);

        // Account and user

        /// <summary>
        /// ACCOUNT_TYPE is "3" (Pro).
        /// </summary>
        public static bool IsAccountPro => Value("ACCOUNT_TYPE") == ACCOUNT_TYPE.Pro;

        public static bool UserCanReadAllProduct => Settings.HasPermission(MODULE_ROLE.Product, USER_PERMISSION.Read_All);

        public static bool UserCanReadCreatedProduct => Settings.HasPermission(MODULE_ROLE.Product, USER_PERMISSION.Read_Created);

        public static bool UserCanReadAssignedProduct => Settings.HasPermission(MODULE_ROLE.Product, USER_PERMISSION.Read_Assigned);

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
        /// "1" or "true" is on, any other value off, no row the fallback.
        /// </summary>
        static bool Flag(string name, bool fallback)
        {
            var value = Value(name);
            if (value == null)
            {
                return fallback;
            }
            value = value.Trim();
            return value == "1" || value.Equals("true", StringComparison.OrdinalIgnoreCase);
        }
    }
}
