/*
 * Wraps the cross-platform key-value store from Plugin.Settings in static typed properties, so the
 * rest of the app reads and writes login state, sync watermarks, rating flags and last known
 * coordinates without touching the store directly. Scalar getters fall back to a fixed default
 * when the key is absent, and most of them also catch read errors. The string watermark getters
 * return "0" when the stored value is empty. Four object settings (user, menu, terminology, role
 * list) are kept as Json.NET strings and cached in static fields after the first read, so their
 * setters update both the cache and the store. HasPermission joins a MODULE_ROLE prefix with a
 * USER_PERMISSION suffix and looks the result up in the cached role list, and two helpers send App
 * Center Analytics events.
 */
using Newtonsoft.Json;
using Evrelor.Helpers;
using System;
using System.Collections.Generic;
using Evrelor.Models.Response;
using Evrelor.Models;
using Plugin.Settings.Abstractions;
using System.Linq;

namespace Evrelor
{
    /// <summary>
    /// Every member is static, so the four cache fields below are shared by the whole process and
    /// are read and written without any locking.
    /// </summary>
    public static class Settings
    {
        /// <summary>
        /// Cache for CurrentUser: null means the store has not been read yet. RemoveCurrentUser
        /// sets it back to null so the next read goes to the stored JSON again.
        /// </summary>
        static LoginResponse currentUser = null;
        /// <summary>
        /// Cache for MenuItems. Once it is non-null, the getter returns it without reading the
        /// store again, even after RemoveMenuItem or ClearEverything.
        /// </summary>
        static List<HomeMenuItem> menuItems = null;
        /// <summary>
        /// Cache for Terminology. It stays null while nothing is stored, because the getter returns
        /// its empty fallback without assigning it here.
        /// </summary>
        static TerminologyResponse terminology = null;
        /// <summary>
        /// Cache for RolRestrictions, holding the strings that HasPermission matches against.
        /// </summary>
        static List<string> roles = null;
        #region Setting Constants

        /// <summary>
        /// A public, mutable List of setting key strings. Any caller can add or remove entries at
        /// runtime, and the change is seen process-wide.
        /// </summary>
        public static List<string> LIST_SETTING_ALWAYS_DISABLE = new List<string>()
        {
            "MOBILE_V3_SAVE_FILES_INTO_DEVICE_MEMORY",
            "MOBILE_ALLOW_PDF_DOWNLOAD",
            "MOBILE_V3_SAVE_TAKEN_PHOTO_INTO_DEVICE_MEMORY"
        };

        /// <summary>
        /// A second public, mutable list of setting key strings, kept separate from the one above.
        /// The trailing comma after the last entry is legal in a collection initializer and adds no
        /// element.
        /// </summary>
        public static List<string> LIST_SETTING_NEED_DISABLE_FOLLOW_WEB = new List<string>()
        {
            "MOBILE_V3_POSTPONE_DISPLAY_INTERVENTION",
            "MOBILE_V3_POSTPONE_SEPARATED_DISPLAY_INTERVENTION",
            "MOBILE_V3_SHOW_INTERVENTION_TITLE",
            "MOBILE_V3_SHOW_INTERVENTION_PRIORITY",
            "MOBILE_V3_SHOW_CLIENT_NAME",
            "MOBILE_V3_SHOW_ADDRESS",
            "MOBILE_V3_SHOW_IN_PROCESS_STATUT",
            "MOBILE_V3_SHOW_INTERVENTION_NUMBER",
            "MOBILE_V3_SHOW_UNASSIGN_INTERVENTION_IN_LIST",
            "MOBILE_V3_DISABLE_ACTION_BUTTON",
            "MOBILE_V3_ENABLE_CHRONOMETER",
            "MOBILE_V3_ALLOW_CAMERA",
            "MOBILE_V3_ALLOW_OPEN_GALERY",
            "MOBILE_V3_ALLOW_SIGNATURE",
            "MOBILE_V3_SHOW_MAP",
            "MOBILE_V3_ALLOW_EMAIL_PDF_INTERVENTION",
            "MOBILE_V3_ALLOW_EMAIL_PDF_CALLING_CARD",
            "MOBILE_V3_SHOW_PRODUCT_PRICE",
            "MOBILE_V3_SHOW_CATEGORY_INTERVENTION",
            "MOBILE_V3_SHOW_DELETE_BUTTON",
            "MOBILE_V3_SHOW_TYPE_OF_ACTIVITY",
            "MOBILE_V3_ALLOW_CHANGE_CUSTOMER",
            "MOBILE_V3_ALLOW_CHANGE_ADDRESS",
            "MOBILE_V3_ALLOW_TITLE_MODIFICATION_INTERVENTION",
            "MOBILE_V3_ALLOW_ADD_USER",
            "MOBILE_V3_ALLOW_DONE_DATE_MODIFICATION",
            "MOBILE_V3_ALLOW_DONE_HOUR_MODIFICATION",
            "MOBILE_V3_ALLOW_ADD_PRODUCT_INTERVENTION",
            "MOBILE_V3_ALLOW_ACTIVITY_SELECTION",
            "MOBILE_V3_DISPLAY_ITEM_TYPE_OF_ACTIVITY",
            "MOBILE_V3_ALLOW_CATEGORY_SELECTION",
            "MOBILE_V3_SHOW_PRODUCT_PRICE_IN_LIST",
            "MOBILE_V3_SHOW_PRODUCT_CODE_IN_LIST",
        };
        #endregion

        /// <summary>
        /// Returns null where CrossSettings is not supported. Every getter that wraps its store
        /// call in try/catch then hits a NullReferenceException and returns its fallback value
        /// instead.
        /// </summary>
        static ISettings AppSettings
        {
            get
            {

                if (!Plugin.Settings.CrossSettings.IsSupported)
                    return null;

                return Plugin.Settings.CrossSettings.Current;
            }
        }
        #region Setting Constants
        /// <summary>
        /// Boolean flag under the key "SaveDeviceLog". It reads false when the key is absent and
        /// also when the store throws. The setter has no try/catch.
        /// </summary>
        public static bool SaveDeviceLog
        {
            get
            {
                try {
                    return AppSettings.GetValueOrDefault("SaveDeviceLog", false);
                }catch(Exception e) {
                    return false;
                }
            }
            set => AppSettings.AddOrUpdateValue("SaveDeviceLog", value);
        }

       
        /// <summary>
        /// Same pattern as SaveDeviceLog, under its own key. It reads false both when the key was
        /// never written and when reading fails.
        /// </summary>
        public static bool IsDeveloperMode
        {
            get
            {
                try
                { 
                    return AppSettings.GetValueOrDefault("IsDeveloperMode", false);
                }
                catch (Exception e)
                {
                    return false;
                }
            }
            set => AppSettings.AddOrUpdateValue("IsDeveloperMode", value);
        }
        /// <summary>
        /// Reads back null, not an empty string, when the key was never written, because the
        /// default passed in is default(string). The empty string comes back only when the read
        /// throws, so a caller has to handle both.
        /// </summary>
        public static string CurrentAppId
        {
            get
            {
                try
                {
                    return AppSettings.GetValueOrDefault("CurrentAppId", default(string));
                }
                catch (Exception e)
                {
                    return "";
                }
            }
            set => AppSettings.AddOrUpdateValue("CurrentAppId", value);
        }

        public static bool TokenPutted
        {
            get
            {
                try
                {
                    return AppSettings.GetValueOrDefault("TokenPutted", false);
                }
                catch (Exception e)
                {
                    return false;
                }
            }
            set => AppSettings.AddOrUpdateValue("TokenPutted", value);
        }

        /// <summary>
        /// After this call the getter sees no key and returns null again.
        /// </summary>
        public static void RemoveCurrentAppId()
        {
            AppSettings.Remove("CurrentAppId");
        }

        /// <summary>
        /// Same null-versus-empty fallback split as CurrentAppId. SendSyncTime puts this value into
        /// its event name.
        /// </summary>
        public static string CurrentAccount
        {
            get
            {
                try
                {
                    return AppSettings.GetValueOrDefault("CurrentAccount", default(string));
                }
                catch (Exception e)
                {
                    return "";
                }
            }
            set => AppSettings.AddOrUpdateValue("CurrentAccount", value);
        }

        public static void RemoveCurrentAccount()
        {
            AppSettings.Remove("CurrentAccount");
        }

        /// <summary>
        /// Same fallback split as CurrentAppId. SendTrackingEvent and SendSyncTime both send this
        /// value, so a missing key shows up there as a null or empty user.
        /// </summary>
        public static string CurrentUserName
        {
            get
            {
                try
                {
                    return AppSettings.GetValueOrDefault("CurrentUserName", default(string));
                }
                catch (Exception e)
                {
                    return "";
                }
            }
            set => AppSettings.AddOrUpdateValue("CurrentUserName", value);
        }
        public static void RemoveCurrentUserName()
        {
            AppSettings.Remove("CurrentUserName");
        }
        /// <summary>
        /// Same null-versus-empty fallback rules as CurrentUserName, under its own key.
        /// </summary>
        public static string CurrentPassword
        {
            get {
                try {
                    return AppSettings.GetValueOrDefault("CurrentPassword", default(string));
                }
                catch (Exception e)
                {
                    return "";
                }
            }
            set => AppSettings.AddOrUpdateValue("CurrentPassword", value);
        }
        public static void RemoveCurrentPassword()
        {
            AppSettings.Remove("CurrentPassword");
        }
        /// <summary>
        /// Returns 0 when the key is absent or the read fails. This key lives in AppSettings and is
        /// distinct from the "currentUserId" entry that CurrentUser writes to Xamarin.Essentials
        /// Preferences.
        /// </summary>
        public static int CurrentUserId
        {
            get {
                try {
                    return AppSettings.GetValueOrDefault("CurrentUserId", 0);
                }
                catch(Exception e)
                {
                    return 0;
                }
            }
            set => AppSettings.AddOrUpdateValue("CurrentUserId", value);
        }
        public static void RemoveCurrentUserId()
        {
            AppSettings.Remove("CurrentUserId");
        }
        /// <summary>
        /// Integer counter with 0 as its fallback. Incrementing it is a read followed by a write,
        /// not an atomic operation.
        /// </summary>
        public static int LoggedInCount
        {
            get
            {
                try
                {
                    return AppSettings.GetValueOrDefault("LoggedInCount", 0);
                }
                catch (Exception e)
                {
                    return 0;
                }
            }
            set => AppSettings.AddOrUpdateValue("LoggedInCount", value);
        }

        /// <summary>
        /// The two fallbacks differ. A missing key yields new DateTime(), which equals
        /// DateTime.MinValue, while a failed read yields the current local time.
        /// </summary>
        public static DateTime ShowedRatingDate
        {
            get
            {
                try
                {
                    return AppSettings.GetValueOrDefault("ShowedRatingDate", new DateTime());
                }
                catch (Exception e)
                {
                    return DateTime.Now;
                }
            }
            set => AppSettings.AddOrUpdateValue("ShowedRatingDate", value);
        }
        /// <summary>
        /// Boolean flag with false as the fallback for both a missing key and a failed read.
        /// </summary>
        public static bool IsRated
        {
            get
            {
                try
                {
                    return AppSettings.GetValueOrDefault("IsRated", false);
                }
                catch (Exception e)
                {
                    return false;
                }
            }
            set => AppSettings.AddOrUpdateValue("IsRated", value);
        }

        /// <summary>
        /// Boolean flag with false as the fallback for both a missing key and a failed read.
        /// </summary>
        public static bool IsShowRating
        {
            get {
                try {
                    return AppSettings.GetValueOrDefault("IsShowRating", false);
                }catch(Exception e) {
                    return false;
                }
             }
            set => AppSettings.AddOrUpdateValue("IsShowRating", value);
        }
        /// <summary>
        /// Lazily loads the logged-in user from JSON stored under "CurrentUser". It never returns
        /// null: when nothing is stored, or when anything fails, it caches and returns a
        /// placeholder object.
        /// </summary>
        public static LoginResponse CurrentUser
        {
            get
            {
                try
                {
                    // A cache hit skips the store and the Preferences mirror entirely, so only the
                    // first read after start-up or after RemoveCurrentUser runs the code below.
                    if (currentUser != null)
                    {
                        return currentUser;
                    }
                    var json = AppSettings.GetValueOrDefault("CurrentUser", default(string));
                    if (!string.IsNullOrWhiteSpace(json))
                    {
                        currentUser = JsonConvert.DeserializeObject<LoginResponse>(json);
                        // Copies Id and Uuid into Xamarin.Essentials Preferences, which is a
                        // separate store from AppSettings. The getter and the setter both do this,
                        // so the two stores agree after either one runs.
                        Xamarin.Essentials.Preferences.Set("currentUserId", currentUser.Id);
                        Xamarin.Essentials.Preferences.Set("currentUserUuid", currentUser.Uuid.ToString());
                    }
                    // Reached when no JSON is stored or when it deserialized to null. The
                    // placeholder's Rang of "0" is not "14", so HasPermission returns true for it
                    // on every module and permission.
                    if (currentUser == null)
                    {
                        currentUser = new LoginResponse();
                        currentUser.Rang = "0";
                    }
                }
                catch(Exception e)
                {
                    // Any exception lands here, from a null AppSettings, malformed JSON or the
                    // Preferences calls. The stack trace is logged and a bare LoginResponse is
                    // cached without its Rang being set, so later reads return it without retrying
                    // the store.
                    StorageHelper.SaveLogToDevice("CRASH App:" + e.StackTrace);
                    currentUser = new LoginResponse();
                }
                return currentUser;
            }
            // A null value is silently ignored, so clearing the user has to go through
            // RemoveCurrentUser.
            set
            {
                if(value != null)
                {
                    try
                    {
                        // The cache is assigned before serializing. If serialization or the store
                        // write throws, the in-memory user is already the new one while the stored
                        // JSON still holds the previous user.
                        currentUser = value;
                        AppSettings.AddOrUpdateValue("CurrentUser", JsonConvert.SerializeObject(value));
                        Xamarin.Essentials.Preferences.Set("currentUserId", value.Id);
                        Xamarin.Essentials.Preferences.Set("currentUserUuid", value.Uuid.ToString());
                    }catch(Exception e)
                    {
                        StorageHelper.SaveLogToDevice("CRASH App:" + e.StackTrace);
                    }
                   
                }
            }
        }

        /// <summary>
        /// Removes only the stored key. The menuItems field keeps its list, so MenuItems keeps
        /// returning it in this process until the field is replaced through the setter.
        /// </summary>
        public static void RemoveMenuItem()
        {
            AppSettings.Remove("MenuItems");
        }

        /// <summary>
        /// Same lazy JSON pattern as CurrentUser. Here both the empty-list fallback and the failure
        /// fallback are written into the cache, so the store is read at most once until the cache
        /// is replaced.
        /// </summary>
        public static List<HomeMenuItem> MenuItems
        {
            get
            {
                try
                {
                    if (menuItems != null)
                    {
                        return menuItems;
                    }
                    var json = AppSettings.GetValueOrDefault("MenuItems", default(string));
                    if (!string.IsNullOrWhiteSpace(json))
                    {
                        menuItems = JsonConvert.DeserializeObject<List<HomeMenuItem>>(json);
                    }
                    if (menuItems == null)
                    {
                        menuItems = new List<HomeMenuItem>();
                    }
                }
                catch (Exception e)
                {
                    StorageHelper.SaveLogToDevice("CRASH App:" + e.StackTrace);
                    // After a failure, an empty list is cached and returned, so callers never
                    // receive null from this getter.
                    menuItems = new List<HomeMenuItem>();
                }
                return menuItems;
            }
            // A null value is ignored. The cache changes first, so a failed write leaves memory
            // and store out of step, as in CurrentUser.
            set
            {
                if (value != null)
                {
                    try
                    {
                        menuItems = value;
                        AppSettings.AddOrUpdateValue("MenuItems", JsonConvert.SerializeObject(value));
                    }catch(Exception e)
                    {
                        StorageHelper.SaveLogToDevice("CRASH App:" + e.StackTrace);
                    }
                  
                }
            }
        }
        /// <summary>
        /// Unlike CurrentUser and MenuItems, this getter has no try/catch. Malformed JSON, or a
        /// null AppSettings, throws straight to the caller.
        /// </summary>
        public static TerminologyResponse Terminology
         {
             get{
                    if (terminology != null)
                    {
                        return terminology;
                    }
                    var json = AppSettings.GetValueOrDefault("Terminology", default(string));
                    if (!string.IsNullOrWhiteSpace(json))
                    {
                        terminology = JsonConvert.DeserializeObject<TerminologyResponse>(json);
                    }

                    // The empty fallback is not cached, so every call returns a fresh
                    // TerminologyResponse until a real value is set. Edits made to that fallback
                    // object are lost.
                    return terminology == null ? new TerminologyResponse() : terminology;

             }
             set
             {
                 if(value != null)
                 {
                     terminology = value;
                     AppSettings.AddOrUpdateValue("Terminology", JsonConvert.SerializeObject(value));
                 }
             }
         }
        /// <summary>
        /// The stored value is a JSON array of strings. HasPermission expects each string to be a
        /// module name directly followed by a permission suffix, such as "invoice_create". There is
        /// no try/catch, and an empty list is cached when nothing is stored.
        /// </summary>
        public static List<string> RolRestrictions
        {
            get
            {
                if (roles != null)
                {
                    return roles;
                }
                var json = AppSettings.GetValueOrDefault("RolRestrictions", default(string));
                if (!string.IsNullOrWhiteSpace(json))
                {
                    roles = JsonConvert.DeserializeObject<List<string>>(json);
                }
                if (roles == null)
                {
                    roles = new List<string>();
                }
                return roles;
            }
            set
            {
                if (value != null)
                {
                    roles = value;

                    AppSettings.AddOrUpdateValue("RolRestrictions", JsonConvert.SerializeObject(value));
                }
            }
        }
        /// <summary>
        /// Returns true for any user whose Rang is not "14". Only a Rang of "14" is checked against
        /// the role list. For example, Rang "14" with roles ["invoice_create"] gives true for
        /// (MODULE_ROLE.Invoice, USER_PERMISSION.Create) and false for (MODULE_ROLE.Invoice,
        /// USER_PERMISSION.Read_All). List.Contains is an exact, case-sensitive match.
        /// </summary>
        public static bool HasPermission(string moduleName, string permission)
        {
            return CurrentUser != null && (CurrentUser.Rang != "14" || (RolRestrictions != null && RolRestrictions.Contains(moduleName + permission)));
        }


        /// <summary>
        /// The only remover that also clears its cache field, so the next CurrentUser read goes
        /// back to the store. The Preferences entries written by CurrentUser are left in place.
        /// </summary>
        public static void RemoveCurrentUser()
        {
            currentUser = null;
            AppSettings.Remove("CurrentUser");
        }

        /// <summary>
        /// Boolean flag with false as the fallback for both a missing key and a failed read.
        /// </summary>
        public static bool LoggedIn
        {
            get
            {
                try
                {
                    return AppSettings.GetValueOrDefault("LoggedIn", false);
                }
                catch (Exception e)
                {
                    return false;
                }
            }
            set => AppSettings.AddOrUpdateValue("LoggedIn", value);
        }
        public static void RemoveLoggedIn()
        {
            AppSettings.Remove("LoggedIn");
        }
        /// <summary>
        /// Sync watermark kept as a string. A missing or whitespace value reads as "0". Unlike the
        /// flags above, the getter has no try/catch, so a store failure reaches the caller.
        /// </summary>
        public static string LastSync
        {
            get {
                var value = AppSettings.GetValueOrDefault("LastSync", (string)null);
                if (!string.IsNullOrWhiteSpace(value))
                {
                    return value;
                }
                return "0";
             }set => AppSettings.AddOrUpdateValue("LastSync", value);
        }
        /// <summary>
        /// Resets most per-module watermarks at once, so each of their getters reads "0"
        /// afterwards. LastSyncUniversal and the LastSyncCustomFieldValue* keys are not in this
        /// list and keep their values.
        /// </summary>
        public static void RemoveLastSync()
        {
            AppSettings.Remove("LastSync");
            AppSettings.Remove("LastSyncEquipment");
            AppSettings.Remove("LastSyncInvoice");
            AppSettings.Remove("LastSyncIssue");
            AppSettings.Remove("LastSyncProduct");
            AppSettings.Remove("LastSaveFiles");
            AppSettings.Remove("LastSyncAbsence");
            AppSettings.Remove("LastSyncExpense");
            AppSettings.Remove("LastSyncRatings");
            AppSettings.Remove("LastSyncTracking");
            AppSettings.Remove("LastSyncTerminology");
            AppSettings.Remove("LastSyncCustomField");
        }
        /// <summary>
        /// Removes only the stored key. The roles field keeps its list, so RolRestrictions and
        /// HasPermission keep using it in this process.
        /// </summary>
        public static void RemoveRoleRistrictions()
        {
            AppSettings.Remove("RolRestrictions");
        }
        /// <summary>
        /// Same "0" fallback as LastSync. This key is cleared both by RemoveLastSync and by
        /// RemoveLastSyncProduct.
        /// </summary>
        public static string LastSyncProduct
        {
            get
            {
                var value = AppSettings.GetValueOrDefault("LastSyncProduct", (string)null);
                if (!string.IsNullOrWhiteSpace(value))
                {
                    return value;
                }
                return "0";
            }
            set => AppSettings.AddOrUpdateValue("LastSyncProduct", value);
        }
        public static void RemoveLastSyncProduct()
        {
            AppSettings.Remove("LastSyncProduct");
        }
        /// <summary>
        /// Same "0" fallback as LastSync. This key is cleared both by RemoveLastSync and by
        /// RemoveSyncInvoice.
        /// </summary>
        public static string LastSyncInvoice
        {
            get
            {
                var value = AppSettings.GetValueOrDefault("LastSyncInvoice", (string)null);
                if (!string.IsNullOrWhiteSpace(value))
                {
                    return value;
                }
                return "0";
            }
            set => AppSettings.AddOrUpdateValue("LastSyncInvoice", value);
        }
        /// <summary>
        /// Same "0" fallback as LastSync. This key is reset only by RemoveLastSync or
        /// ClearEverything.
        /// </summary>
        public static string LastSyncAbsence
        {
            get
            {
                var value = AppSettings.GetValueOrDefault("LastSyncAbsence", (string)null);
                if (!string.IsNullOrWhiteSpace(value))
                {
                    return value;
                }
                return "0";
            }
            set => AppSettings.AddOrUpdateValue("LastSyncAbsence", value);
        }
        /// <summary>
        /// Same "0" fallback as LastSync. This key is reset only by RemoveLastSync or
        /// ClearEverything.
        /// </summary>
        public static string LastSyncRatings
        {
            get
            {
                var value = AppSettings.GetValueOrDefault("LastSyncRatings", (string)null);
                if (!string.IsNullOrWhiteSpace(value))
                {
                    return value;
                }
                return "0";
            }
            set => AppSettings.AddOrUpdateValue("LastSyncRatings", value);
        }
        /// <summary>
        /// No member of this class removes this key. Only ClearEverything returns it to its "0"
        /// fallback, and RemoveLastSync leaves it as is.
        /// </summary>
        public static string LastSyncUniversal
        {
            get
            {
                var value = AppSettings.GetValueOrDefault("LastSyncUniversal", (string)null);
                if (!string.IsNullOrWhiteSpace(value))
                {
                    return value;
                }
                return "0";
            }
            set => AppSettings.AddOrUpdateValue("LastSyncUniversal", value);
        }
        /// <summary>
        /// Same "0" fallback as LastSync. This key is included in RemoveLastSync.
        /// </summary>
        public static string LastSyncCustomField
        {
            get
            {
                var value = AppSettings.GetValueOrDefault("LastSyncCustomField", (string)null);
                if (!string.IsNullOrWhiteSpace(value))
                {
                    return value;
                }
                return "0";
            }
            set => AppSettings.AddOrUpdateValue("LastSyncCustomField", value);
        }
        public static string LastSyncTerminology
        {
            get
            {
                var value = AppSettings.GetValueOrDefault("LastSyncTerminology", (string)null);
                if (!string.IsNullOrWhiteSpace(value))
                {
                    return value;
                }
                return "0";
            }
            set => AppSettings.AddOrUpdateValue("LastSyncTerminology", value);
        }
        public static string LastSyncEquipment
        {
            get
            {
                var value = AppSettings.GetValueOrDefault("LastSyncEquipment", (string)null);
                if (!string.IsNullOrWhiteSpace(value))
                {
                    return value;
                }
                return "0";
            }
            set => AppSettings.AddOrUpdateValue("LastSyncEquipment", value);
        }
        public static string LastSyncExpense
        {
            get
            {
                var value = AppSettings.GetValueOrDefault("LastSyncExpense", (string)null);
                if (!string.IsNullOrWhiteSpace(value))
                {
                    return value;
                }
                return "0";
            }
            set => AppSettings.AddOrUpdateValue("LastSyncExpense", value);
        }
        public static string LastSyncTracking
        {
            get
            {
                var value = AppSettings.GetValueOrDefault("LastSyncTracking", (string)null);
                if (!string.IsNullOrWhiteSpace(value))
                {
                    return value;
                }
                return "0";
            }
            set => AppSettings.AddOrUpdateValue("LastSyncTracking", value);
        }
        public static string LastSyncIssue
        {
            get
            {
                var value = AppSettings.GetValueOrDefault("LastSyncIssue", (string)null);
                if (!string.IsNullOrWhiteSpace(value))
                {
                    return value;
                }
                return "0";
            }
            set => AppSettings.AddOrUpdateValue("LastSyncIssue", value);
        }
        /// <summary>
        /// Uses the same "0" fallback as the sync watermarks and is cleared by RemoveLastSync
        /// alongside them.
        /// </summary>
        public static string LastSaveFiles
        {
            get
            {
                var value = AppSettings.GetValueOrDefault("LastSaveFiles", (string)null);
                if (!string.IsNullOrWhiteSpace(value))
                {
                    return value;
                }
                return "0";
            }
            set => AppSettings.AddOrUpdateValue("LastSaveFiles", value);
        }

        public static void RemoveLastIssue()
        {
            AppSettings.Remove("LastSync");
        }

        public static void RemoveSyncInvoice()
        {
            AppSettings.Remove("LastSyncInvoice");
        }

        /// <summary>
        /// This key and the three LastSyncCustomFieldValue* keys below are cleared only by their
        /// own removers or by ClearEverything. RemoveLastSync leaves them as they are.
        /// </summary>
        public static string LastSyncCustomFieldValueIntervention
        {
            get
            {
                var value = AppSettings.GetValueOrDefault("LastSyncCustomFieldValueIntervention", (string)null);
                if (!string.IsNullOrWhiteSpace(value))
                {
                    return value;
                }
                return "0";
            }
            set => AppSettings.AddOrUpdateValue("LastSyncCustomFieldValueIntervention", value);
        }

        public static void RemoveLastSyncCustomFieldValueIntervention()
        {
            AppSettings.Remove("LastSyncCustomFieldValueIntervention");
        }

        public static string LastSyncCustomFieldValueIssue
        {
            get
            {
                var value = AppSettings.GetValueOrDefault("LastSyncCustomFieldValueIssue", (string)null);
                if (!string.IsNullOrWhiteSpace(value))
                {
                    return value;
                }
                return "0";
            }
            set => AppSettings.AddOrUpdateValue("LastSyncCustomFieldValueIssue", value);
        }

        public static void RemoveLastSyncCustomFieldValueIssue()
        {
            AppSettings.Remove("LastSyncCustomFieldValueIssue");
        }

        public static string LastSyncCustomFieldValueEquipment
        {
            get
            {
                var value = AppSettings.GetValueOrDefault("LastSyncCustomFieldValueEquipment", (string)null);
                if (!string.IsNullOrWhiteSpace(value))
                {
                    return value;
                }
                return "0";
            }
            set => AppSettings.AddOrUpdateValue("LastSyncCustomFieldValueEquipment", value);
        }

        public static void RemoveLastSyncCustomFieldValueEquipment()
        {
            AppSettings.Remove("LastSyncCustomFieldValueEquipment");
        }

        public static string LastSyncCustomFieldValueInvoice
        {
            get
            {
                var value = AppSettings.GetValueOrDefault("LastSyncCustomFieldValueInvoice", (string)null);
                if (!string.IsNullOrWhiteSpace(value))
                {
                    return value;
                }
                return "0";
            }
            set => AppSettings.AddOrUpdateValue("LastSyncCustomFieldValueInvoice", value);
        }

        public static void RemoveLastSyncCustomFieldValueInvoice()
        {
            AppSettings.Remove("LastSyncCustomFieldValueInvoice");
        }

        /// <summary>
        /// DateTime.MinValue is the fallback both when the key is absent and when the read fails,
        /// so MinValue alone cannot tell the two cases apart.
        /// </summary>
        public static DateTime LastDoneDate
        {
            get
            {
                try
                {
                    return AppSettings.GetValueOrDefault("LastDoneDate", DateTime.MinValue);
                }
                catch (Exception e)
                {
                    return DateTime.MinValue;
                }
            }
            set => AppSettings.AddOrUpdateValue("LastDoneDate", value);
        }
        public static void RemoveLastDoneDate()
        {
            AppSettings.Remove("LastDoneDate");
        }
        /// <summary>
        /// Despite its name, this value is a string and falls back to "0" like the sync watermarks.
        /// There is no try/catch.
        /// </summary>
        public static string LastDoneTime
        {
            get
            {
                var value = AppSettings.GetValueOrDefault("LastDoneTime", (string)null);
                if (!string.IsNullOrWhiteSpace(value))
                {
                    return value;
                }
                return "0";
            }
            set => AppSettings.AddOrUpdateValue("LastDoneTime", value);
        }
        public static void RemoveLastDoneTime()
        {
            AppSettings.Remove("LastDoneTime");
        }
        /// <summary>
        /// The (double)0 cast selects the double overload of GetValueOrDefault. 0 is also the
        /// fallback on failure.
        /// </summary>
        public static double LogLat
        {
            get
            {
                try
                {
                    return AppSettings.GetValueOrDefault("LogLat", (double)0);
                }
                catch (Exception e)
                {
                    return 0;
                }
            }
            set => AppSettings.AddOrUpdateValue("LogLat", value);
        }
        public static void RemoveLogLat()
        {
            AppSettings.Remove("LogLat");
        }
        /// <summary>
        /// Same pattern as LogLat under its own key, with 0 returned for both a missing key and a
        /// failed read.
        /// </summary>
        public static double LogLong
        {
            get
            {
                try
                {
                    return AppSettings.GetValueOrDefault("LogLong", (double)0);
                }
                catch(Exception e)
                {
                    return 0;
                }
            }
            set => AppSettings.AddOrUpdateValue("LogLong", value);
        }
        public static void RemoveLogLong()
        {
            AppSettings.Remove("LogLong");
        }
        /// <summary>
        /// The (long)0 cast selects the long overload of GetValueOrDefault, so the stored value
        /// keeps full 64-bit range.
        /// </summary>
        public static long LastLogTime
        {
            get
            {
                try
                {
                    return AppSettings.GetValueOrDefault("LastLogTime", (long)0);
                }
                catch (Exception e)
                {
                    return 0;
                }
            }
            set => AppSettings.AddOrUpdateValue("LastLogTime", value);
        }
        public static void RemoveLastLogTime()
        {
            AppSettings.Remove("LastLogTime");
        }
        
        /// <summary>
        /// Wipes every key in the store. The four static cache fields keep their contents, so
        /// CurrentUser, MenuItems, Terminology and RolRestrictions can still return old objects
        /// until they are replaced or the process restarts.
        /// </summary>
        public static void ClearEverything()
        {
            AppSettings.Clear();
        }

        /// <summary>
        /// Sends an App Center Analytics event carrying the current user name and the local time.
        /// In the "MM/dd/yyyy HH:mm" format, "/" is the culture's date separator, so the time text
        /// depends on the device culture.
        /// </summary>
        public static void SendTrackingEvent(string eventName)
        {
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent(eventName, new Dictionary<string, string>
            {
                {"User" , CurrentUserName},
                {"DateTime" , DateTime.Now.ToString("MM/dd/yyyy HH:mm") },
            });
        }

        /// <summary>
        /// The event name embeds the account and user name. The single property is keyed "Module "
        /// plus the module name. For example, total 120 and synctime 3.5 produce "Insert 120 items
        /// in 3.5 seconds at" followed by the local time.
        /// </summary>
        public static void SendSyncTime(string module , int total, double synctime)
        {
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("First Time Sync - Domain: " + CurrentAccount + "  - User: "+ CurrentUserName, new Dictionary<string, string>
            {
                {"Module " + module , string.Format("Insert {0} items in {1} seconds at {2}", total, synctime,  DateTime.Now.ToString("MM/dd/yyyy HH:mm")) },
            });
        }
        #endregion

    }

    /// <summary>
    /// Permission suffixes, each starting with an underscore. HasPermission appends one to a
    /// MODULE_ROLE value, so Intervention plus Edit_Assigned becomes "intervention_edit_assigned".
    /// </summary>
    public static class USER_PERMISSION
    {
        public static readonly string Read_All = "_read_all";

        public static readonly string Read_Created = "_read_created";

        public static readonly string Read_Assigned = "_read_assigned";

        public static readonly string Edit_All = "_edit_all";

        public static readonly string Edit_Created = "_edit_created";

        public static readonly string Edit_Assigned = "_edit_assigned";

        public static readonly string Create = "_create";

        public static readonly string Export = "_export";

        public static readonly string Lock = "_lock";

        public static readonly string Delete = "_delete";

        public static readonly string Stats = "_stats";
    }

    /// <summary>
    /// Module prefixes for HasPermission. Spellings such as "equipement" and "adresse" have to stay
    /// exactly as written, because matching against RolRestrictions is exact and case-sensitive.
    /// </summary>
    public static class MODULE_ROLE
    {
        public static readonly string Intervention = "intervention";

        public static readonly string Invoice = "invoice";

        public static readonly string Quote = "quote";

        public static readonly string Issue = "issue";

        public static readonly string Client = "client";

        public static readonly string Product = "product";

        public static readonly string Equipment = "equipement";

        public static readonly string Tracking = "tracking";

        public static readonly string Address = "adresse";

        public static readonly string Chemin = "chemin";

        public static readonly string Contract = "contrat";

        public static readonly string Deal = "deal";

        public static readonly string Contact = "contact";

        public static readonly string InterventionGroup = "intervention_group";

        public static readonly string Task = "task";

        public static readonly string AbsenceRequest = "absence_request";

        public static readonly string Media = "media";

        public static readonly string Search = "search";
    }

    /// <summary>
    /// Account type codes held as strings "1" to "6". They are compared as text, not as numbers,
    /// and no member of Settings refers to them.
    /// </summary>
    public static class ACCOUNT_TYPE {
        public static readonly string Bienvenue = "1";

        public static readonly string Starter = "2";

        public static readonly string Pro = "3";

        public static readonly string Business = "4";

        public static readonly string Qrcode = "5";

        public static readonly string Premium = "6";
    }
}
