using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Evrelor.Models.Response
{
    /// <summary>
    /// The signed-in user as the server's login answers it; kept in Settings.CurrentUser. An Id
    /// of 0 means the sign-in was refused.
    /// </summary>
    public class LoginResponse
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("uuid")]
        public Guid Uuid { get; set; }

        /// <summary>
        /// The user's role; "14" is a custom role limited by Settings.RolRestrictions.
        /// </summary>
        [JsonProperty("rang")]
        public string Rang { get; set; }

        [JsonProperty("fk_account_id")]
        public int FkAccountId { get; set; }

        [JsonProperty("full_name")]
        public string FullName { get; set; }

        /// <summary>
        /// What a custom role may do, e.g. "invoice_read_all" (Settings.RolRestrictions).
        /// </summary>
        [JsonProperty("role_restrictions")]
        public List<string> RoleRestrictions { get; set; }
    }
}
