/*
 * Builds API addresses as plain strings and holds no state. The environment variable is read again
 * on every call, so a change to it affects the next address built. URL_BASE_ROOT resolves the root
 * and the workspace, and URL_BASE and URL_CHECK_DOMAIN extend it. Each endpoint builder starts
 * from Auth, which opens the query with "?login=…&password=…". Get adds method, last_sync and the
 * version pair, Set adds only method, and Page may add a page number. Endpoint results are
 * relative, so callers must prefix them with URL_BASE(account).
 */
using System;
using System.Globalization;

namespace Evrelor.Constants
{
    /// <summary>
    /// Builds every address of the workspace's REST back end from one root.
    /// The root is the environment variable EVRELOR_API_ROOT (for example
    /// "http://127.0.0.1:5080/{workspace}/", {workspace} being replaced by the account name);
    /// unset, it is the product's address "https://{workspace}.evrelor.com/".
    /// URL_BASE(account) + URL_GET_X(...) gives a full API address: the URL_GET_X / URL_SET_X
    /// builders return relative paths whose credentials travel as URL-escaped query parameters.
    /// </summary>
    public static class ApiURI
    {
        public const string APP_DOMAIN = "evrelor.com";
        /// <summary>
        /// Joined into DEFAULT_ROOT, so the default host is the workspace name followed by this
        /// dotted domain.
        /// </summary>
        public const string APP_DOMAIN_WITH_DOT = "." + APP_DOMAIN;
        /// <summary>
        /// Added, escaped, as app_version to every address that goes through Get. The Set and
        /// Auth-only builders do not carry it.
        /// </summary>
        public const string APP_VERSION = "3.0.0";

        /// <summary>
        /// Name of the environment variable that URL_BASE_ROOT reads to override the root.
        /// </summary>
        public const string ROOT_ENVIRONMENT_VARIABLE = "EVRELOR_API_ROOT";
        /// <summary>
        /// The {workspace} placeholder is replaced by the escaped, lower-cased account name in
        /// URL_BASE_ROOT.
        /// </summary>
        public const string DEFAULT_ROOT = "https://{workspace}" + APP_DOMAIN_WITH_DOT + "/";

        // Versions of the server-to-mobile (GET) formats.
        public const int API_SERVER_TO_MOBILE_VERSION = 3;
        /// <summary>
        /// Each GET format has its own constant, so raising one changes only its builder's
        /// api_version. The custom-field, tracking and get-data builders use the general
        /// API_SERVER_TO_MOBILE_VERSION instead.
        /// </summary>
        public const int API_SERVER_TO_MOBILE_EQUIPMENT_VERSION = 3;
        public const int API_SERVER_TO_MOBILE_INVOICE_VERSION = 3;
        public const int API_SERVER_TO_MOBILE_ISSUE_VERSION = 3;
        public const int API_SERVER_TO_MOBILE_PRODUCT_VERSION = 3;
        public const int API_SERVER_TO_MOBILE_ABSENCE_VERSION = 3;
        public const int API_SERVER_TO_MOBILE_RATINGS_VERSION = 3;
        public const int API_SERVER_TO_MOBILE_EXPENSE_VERSION = 3;
        public const int API_SERVER_TO_MOBILE_UNIVERSAL_VERSION = 3;
        public const int API_SERVER_TO_MOBILE_MESSAGE_VERSION = 3;

        // Versions of the mobile-to-server (POST) formats, sent as "api_version" in bodies.
        public const int API_MOBILE_TO_SERVER_VERSION = 3;
        public const int API_MOBILE_TO_SERVER_EQUIPMENT_VERSION = 3;
        public const int API_MOBILE_TO_SERVER_INVOICE_VERSION = 3;
        public const int API_MOBILE_TO_SERVER_ISSUE_VERSION = 3;
        public const int API_MOBILE_TO_SERVER_PRODUCT_VERSION = 3;
        public const int API_MOBILE_TO_SERVER_ABSENCE_VERSION = 3;
        public const int API_MOBILE_TO_SERVER_RATINGS_VERSION = 3;
        public const int API_MOBILE_TO_SERVER_EXPENSE_VERSION = 3;
        public const int API_MOBILE_TO_SERVER_MEDIA_VERSION = 3;
        public const int API_MOBILE_TO_SERVER_MESSAGE_VERSION = 3;

        /// <summary>
        /// These call-specific versions are appended as api_version by URL_SET_GEO_LOC,
        /// URL_SET_INTERVENTION_ASSIGNATION and URL_GET_INTERVENTION_HISTORY. They move
        /// independently of the sync format versions.
        /// </summary>
        public const int API_SET_GEO_LOC_VERSION = 1;
        public const int API_INTERVENTION_ASSIGNATION_VERSION = 1;
        public const int API_INTERVENTION_HISTORY_VERSION = 1;

        // ------------------------------------------------------------------ roots

        /// <summary>
        /// The workspace's web root, e.g. "https://demo.evrelor.com/"; always ends with "/".
        /// </summary>
        public static string URL_BASE_ROOT(string account)
        {
            // Read on every call and not cached.
            string root = Environment.GetEnvironmentVariable(ROOT_ENVIRONMENT_VARIABLE);
            // A blank or whitespace-only value counts as unset, so the default root applies.
            if (string.IsNullOrWhiteSpace(root))
            {
                root = DEFAULT_ROOT;
            }
            // Trimming comes before the slash check, so a value with trailing spaces still gets
            // exactly one "/" appended.
            root = root.Trim();
            if (!root.EndsWith("/"))
            {
                root += "/";
            }
            // An account of " Demo " becomes "demo". Escaping turns characters such as "/" or
            // spaces into %-codes, so they stay inside one path segment. A null or empty account
            // gives an empty segment.
            string workspace = Uri.EscapeDataString((account ?? "").Trim().ToLowerInvariant());
            return root.Contains("{workspace}") ? root.Replace("{workspace}", workspace) : root + workspace + "/";
        }

        /// <summary>
        /// Prefix of every API call.
        /// </summary>
        public static string URL_BASE(string account) => URL_BASE_ROOT(account) + "api/";

        /// <summary>
        /// Absolute address answering 2xx for an active workspace, 403 for a disabled one.
        /// </summary>
        public static string URL_CHECK_DOMAIN(string account) => URL_BASE_ROOT(account) + "check-domain";

        // ------------------------------------------------------------------ account

        public static string URL_GET_LOGIN(string user, string password) => Auth("get-login", user, password);

        /// <summary>
        /// Auth already opened the query with "?", so appId and type follow with "&amp;" and are
        /// escaped like the credentials.
        /// </summary>
        public static string URL_SET_TOKEN(string user, string password, string appId, string type) =>
            Auth("set-token", user, password) + "&app_id=" + Esc(appId) + "&type=" + Esc(type);

        /// <summary>
        /// Carries only the credentials: no method, last_sync or version.
        /// </summary>
        public static string URL_GET_TERMINOLOGY(string user, string password) => Auth("get-terminology", user, password);

        // ------------------------------------------------------------------ existing sync services

        public static string URL_GET_ABSENCE(string user, string password, int method, string lastSync, int page) =>
            Get("get-absences", user, password, method, lastSync, API_SERVER_TO_MOBILE_ABSENCE_VERSION) + Page(page);

        /// <summary>
        /// Set builders carry no last_sync or version query parameters, only the credentials and
        /// method.
        /// </summary>
        public static string URL_SET_ABSENCE(string user, string password, int method) => Set("set-absences", user, password, method);

        /// <summary>
        /// Custom-field definitions arrive unpaged, while their values are requested page by page.
        /// </summary>
        public static string URL_GET_CUSTOM_FIELD(string user, string password, int method, string lastSync) =>
            Get("get-custom-fields", user, password, method, lastSync, API_SERVER_TO_MOBILE_VERSION);

        /// <summary>
        /// field: intervention, invoice, issue or equipment. Pages start at 1.
        /// </summary>
        public static string URL_GET_CUSTOM_FIELD_VALUE(string user, string password, int method, string lastSync, int page, string field) =>
            Get("get-custom-field-values", user, password, method, lastSync, API_SERVER_TO_MOBILE_VERSION) + Page(page) + "&field=" + Esc(field);

        /// <summary>
        /// No Page call here, so the equipment list comes from a single request.
        /// </summary>
        public static string URL_GET_EQUIPMENT(string user, string password, int method, string lastSync) =>
            Get("get-equipements", user, password, method, lastSync, API_SERVER_TO_MOBILE_EQUIPMENT_VERSION);

        /// <summary>
        /// Equipment changes are posted through Set with only the credentials and method in the
        /// query.
        /// </summary>
        public static string URL_SET_EQUIPMENT(string user, string password, int method) => Set("set-equipements", user, password, method);

        /// <summary>
        /// Expenses, like equipment and universals, are fetched without a page parameter.
        /// </summary>
        public static string URL_GET_EXPENSE(string user, string password, int method, string lastSync) =>
            Get("get-expenses", user, password, method, lastSync, API_SERVER_TO_MOBILE_EXPENSE_VERSION);

        /// <summary>
        /// Expense changes are posted through Set with only the credentials and method in the
        /// query.
        /// </summary>
        public static string URL_SET_EXPENSE(string user, string password, int method) => Set("set-expenses", user, password, method);

        /// <summary>
        /// The page is required here, but a negative value is still dropped by Page.
        /// </summary>
        public static string URL_GET_RATINGS(string user, string password, int method, string lastSync, int page) =>
            Get("get-ratings", user, password, method, lastSync, API_SERVER_TO_MOBILE_RATINGS_VERSION) + Page(page);

        /// <summary>
        /// Ratings are posted through Set with only the credentials and method in the query.
        /// </summary>
        public static string URL_SET_RATINGS(string user, string password, int method) => Set("set-ratings", user, password, method);

        /// <summary>
        /// Universals are fetched without a page parameter and use their own format version.
        /// </summary>
        public static string URL_GET_UNIVERSAL(string user, string password, int method, string lastSync) =>
            Get("get-universals", user, password, method, lastSync, API_SERVER_TO_MOBILE_UNIVERSAL_VERSION);

        // ------------------------------------------------------------------ main sync (SyncDataService)
        // Pages of the GET builders below start at 0; a negative page asks for everything at once.

        /// <summary>
        /// Users, customers, addresses, groups, intervention categories, filiales, settings,
        /// interventions with their equipment/product links, media and media links.
        /// </summary>
        public static string URL_GET_DATA(string user, string password, int method, string lastSync, int page = -1) =>
            Get("get-data", user, password, method, lastSync, API_SERVER_TO_MOBILE_VERSION) + Page(page);

        /// <summary>
        /// The get-data counterpart, which posts the local changes of the same data set.
        /// </summary>
        public static string URL_SET_DATA(string user, string password, int method) => Set("set-data", user, password, method);

        /// <summary>
        /// The default page of -1 omits the parameter, so a caller passing no page receives all
        /// products.
        /// </summary>
        public static string URL_GET_PRODUCT(string user, string password, int method, string lastSync, int page = -1) =>
            Get("get-products", user, password, method, lastSync, API_SERVER_TO_MOBILE_PRODUCT_VERSION) + Page(page);

        /// <summary>
        /// Product changes are posted through Set with only the credentials and method in the
        /// query.
        /// </summary>
        public static string URL_SET_PRODUCT(string user, string password, int method) => Set("set-products", user, password, method);

        /// <summary>
        /// Invoices and quotes (one list, IsQuote tells them apart) with their lines.
        /// </summary>
        public static string URL_GET_INVOICE(string user, string password, int method, string lastSync, int page = -1) =>
            Get("get-invoices", user, password, method, lastSync, API_SERVER_TO_MOBILE_INVOICE_VERSION) + Page(page);

        /// <summary>
        /// Posts invoices and quotes together, matching the single list that get-invoices returns.
        /// </summary>
        public static string URL_SET_INVOICE(string user, string password, int method) => Set("set-invoices", user, password, method);

        /// <summary>
        /// The default page of -1 omits the page parameter, so the whole issue list comes back at
        /// once.
        /// </summary>
        public static string URL_GET_ISSUE(string user, string password, int method, string lastSync, int page = -1) =>
            Get("get-issues", user, password, method, lastSync, API_SERVER_TO_MOBILE_ISSUE_VERSION) + Page(page);

        /// <summary>
        /// Issue changes are posted through Set with only the credentials and method in the query.
        /// </summary>
        public static string URL_SET_ISSUE(string user, string password, int method) => Set("set-issues", user, password, method);

        /// <summary>
        /// The default page of -1 omits the page parameter, so all messages come back at once.
        /// </summary>
        public static string URL_GET_MESSAGE(string user, string password, int method, string lastSync, int page = -1) =>
            Get("get-messages", user, password, method, lastSync, API_SERVER_TO_MOBILE_MESSAGE_VERSION) + Page(page);

        /// <summary>
        /// Message changes are posted through Set with only the credentials and method in the
        /// query.
        /// </summary>
        public static string URL_SET_MESSAGE(string user, string password, int method) => Set("set-messages", user, password, method);

        /// <summary>
        /// Uses the general server-to-mobile version, not a tracking-specific one.
        /// </summary>
        public static string URL_GET_TRACKING(string user, string password, int method, string lastSync, int page = -1) =>
            Get("get-trackings", user, password, method, lastSync, API_SERVER_TO_MOBILE_VERSION) + Page(page);

        /// <summary>
        /// Tracking changes are posted through Set with only the credentials and method in the
        /// query.
        /// </summary>
        public static string URL_SET_TRACKING(string user, string password, int method) => Set("set-trackings", user, password, method);

        // ------------------------------------------------------------------ media

        /// <summary>
        /// Bytes of the media file whose server id is given.
        /// </summary>
        public static string URL_GET_MEDIA_FILE(string user, string password, int mediaServerId) =>
            Auth("get-media-file", user, password) + "&id=" + mediaServerId.ToString(CultureInfo.InvariantCulture);

        /// <summary>
        /// POST {"medias":[… "FileData": base64 …], "media_links":[…]}.
        /// </summary>
        public static string URL_SET_MEDIA(string user, string password, int method) =>
            Set("set-medias", user, password, method);

        // ------------------------------------------------------------------ interventions

        /// <summary>
        /// Paged (from 1) history of the interventions of a group.
        /// </summary>
        public static string URL_GET_INTERVENTION_GROUP(string user, string password, int groupId, int page) =>
            Auth("get-intervention-group", user, password) + "&group_id=" + groupId.ToString(CultureInfo.InvariantCulture) + Page(page);

        /// <summary>
        /// Earlier interventions at the same address as the given one.
        /// </summary>
        public static string URL_GET_INTERVENTION_HISTORY(string user, string password, int interventionServerId) =>
            Auth("get-intervention-history", user, password) + "&id=" + interventionServerId.ToString(CultureInfo.InvariantCulture) +
            "&api_version=" + API_INTERVENTION_HISTORY_VERSION;

        /// <summary>
        /// Assigns the not-assigned intervention to the signed-in user.
        /// </summary>
        public static string URL_SET_INTERVENTION_ASSIGNATION(string user, string password, int interventionServerId) =>
            Auth("set-intervention-assignation", user, password) + "&id=" + interventionServerId.ToString(CultureInfo.InvariantCulture) +
            "&api_version=" + API_INTERVENTION_ASSIGNATION_VERSION;

        /// <summary>
        /// InvariantCulture keeps "." as the decimal separator under any device culture. For
        /// example, 48.85 is written as "48.85", never "48,85", which would garble the query.
        /// </summary>
        public static string URL_SET_GEO_LOC(string user, string password, double latitude, double longitude) =>
            Auth("set-geo-loc", user, password) + "&lat=" + latitude.ToString(CultureInfo.InvariantCulture) +
            "&lon=" + longitude.ToString(CultureInfo.InvariantCulture) + "&api_version=" + API_SET_GEO_LOC_VERSION;

        // ------------------------------------------------------------------ helpers

        private static string Esc(string value) => Uri.EscapeDataString(value ?? "");

        /// <summary>
        /// Every builder starts here, so this is the only place that writes "?". All later
        /// parameters are appended with "&amp;".
        /// </summary>
        private static string Auth(string path, string user, string password) =>
            path + "?login=" + Esc(user) + "&password=" + Esc(password);

        /// <summary>
        /// For example, Get("get-absences", "a", "p", 1, null, 3) gives
        /// "get-absences?login=a&amp;password=p&amp;method=1&amp;last_sync=0&amp;api_version=3&amp;app_version=3.0.0".
        /// A null or blank lastSync is sent as "0".
        /// </summary>
        private static string Get(string path, string user, string password, int method, string lastSync, int version) =>
            Auth(path, user, password) + "&method=" + method.ToString(CultureInfo.InvariantCulture) +
            "&last_sync=" + Esc(string.IsNullOrWhiteSpace(lastSync) ? "0" : lastSync) +
            "&api_version=" + version.ToString(CultureInfo.InvariantCulture) + "&app_version=" + Esc(APP_VERSION);

        /// <summary>
        /// Unlike Get, the query carries only the credentials and method.
        /// </summary>
        private static string Set(string path, string user, string password, int method) =>
            Auth(path, user, password) + "&method=" + method.ToString(CultureInfo.InvariantCulture);

        /// <summary>
        /// A page of -1 adds nothing and 0 adds "&amp;page=0", so any negative page omits the
        /// parameter.
        /// </summary>
        private static string Page(int page) => page < 0 ? "" : "&page=" + page.ToString(CultureInfo.InvariantCulture);
    }
}
