// Stand-in for the workspace's REST back end: the in-memory data of each workspace, read once
// from the --data file (never written back), plus what the app posts.
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace Evrelor.Server
{
    public sealed class User
    {
        public int Id { get; set; }
        public string Uuid { get; set; }
        public string Login { get; set; }
        public string Password { get; set; }
        public string FullName { get; set; }
        public string Email { get; set; }
        public string Phone { get; set; }
        public string Rang { get; set; }
        public JsonArray Restrictions { get; set; }
    }

    /// <summary>
    /// One workspace: its users and its rows per type code. Rows are JSON objects keyed by field
    /// name, plus "_k" (the app's Guid of the row), "_mod" (unix seconds of the last change) and,
    /// for media, "_data" (base64 file content). Callers hold <see cref="Gate"/> while using it.
    /// </summary>
    public sealed class Workspace
    {
        public const int PageSize = 25;

        public static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        public string Name { get; set; }
        public bool Active { get; set; }
        public int AccountId { get; set; }
        public List<User> Users { get; } = new List<User>();
        public JsonNode Terminology { get; set; }
        public Dictionary<string, List<JsonObject>> Rows { get; } = Schema.All.ToDictionary(s => s.Code, s => new List<JsonObject>());
        /// <summary>Push tokens and last positions sent by each user's device.</summary>
        public Dictionary<int, JsonObject> Devices { get; } = new Dictionary<int, JsonObject>();
        public object Gate { get; } = new object();

        public User Login(string login, string password) =>
            Users.FirstOrDefault(u => string.Equals(u.Login, login?.Trim(), StringComparison.OrdinalIgnoreCase) && u.Password == password);

        public JsonObject Find(string code, int serverId) =>
            serverId <= 0 ? null : Rows[code].FirstOrDefault(r => Store.Int(r["ServerId"]) == serverId);

        public JsonObject FindByAppId(string code, string appId) =>
            Guid.TryParse(appId, out Guid g) && g != Guid.Empty ? Rows[code].FirstOrDefault(r => Guid.TryParse(r["_k"]?.ToString(), out Guid k) && k == g) : null;

        /// <summary>
        /// A row with owner fields is seen by its owners only, or by everyone while no owner is
        /// set (e.g. a not-assigned intervention); an admin (rang 1) sees every user's absences;
        /// a child row follows its parent. A technician added to an intervention (an intervention
        /// with FkParentServerId) is seen by him and by those who see the intervention.
        /// </summary>
        public bool Visible(User user, Schema schema, JsonObject row)
        {
            int[] owners = schema.Owners.Select(f => Store.Int(row[f])).ToArray();
            if (owners.Any(id => id > 0) && !owners.Contains(user.Id) && !(schema.Code == "abs" && user.Rang == "1"))
            {
                return schema.Code == "int" && Find("int", Store.Int(row["FkParentServerId"])) is JsonObject main && Visible(user, schema, main);
            }
            if (schema.Code == "med")
            {
                // A media goes with what it is attached to.
                var links = Rows["medl"].Where(l => Store.Int(l["FkMediaServerId"]) == Store.Int(row["ServerId"])).ToList();
                return links.Count == 0 || links.Any(l => Visible(user, Schema.ByCode["medl"], l));
            }
            string parentCode = schema.ParentCode == "*" ? Schema.TableCode(row) : schema.ParentCode;
            JsonObject parent = schema.ParentField == null || parentCode == null ? null : Find(parentCode, Store.Int(row[schema.ParentField]));
            return parent == null || Visible(user, Schema.ByCode[parentCode], parent);
        }

        /// <summary>
        /// The sync dict of the rows of the given types that the user sees, changed at or after
        /// <paramref name="since"/> (-1 = all), optionally one page (numbered from pageBase; -1 =
        /// no paging). "[]" when nothing is left.
        /// </summary>
        public string Sync(User user, string[] codes, long since, int page, int pageBase, Func<Schema, JsonObject, bool> keep)
        {
            var items = codes.Select(c => Schema.ByCode[c])
                .SelectMany(s => Rows[s.Code]
                    .Where(r => (since < 0 || Store.Long(r["_mod"]) >= since) && Visible(user, s, r) && keep(s, r))
                    .Select(r => (Schema: s, Row: r)))
                .ToList();
            if (page >= 0)
            {
                items = page < pageBase ? items.Take(0).ToList() : items.Skip((page - pageBase) * PageSize).Take(PageSize).ToList();
            }
            if (items.Count == 0)
            {
                return "[]";
            }
            var result = new JsonObject();
            foreach (var (schema, row) in items)
            {
                if (result[schema.List] is not JsonArray list)
                {
                    result[schema.List] = list = new JsonArray();
                }
                list.Add(new JsonObject { ["i"] = schema.Code, ["v"] = schema.Wire(row) });
            }
            return result.ToJsonString(JsonOptions);
        }

        /// <summary>
        /// Stores every known list of a POST body (in schema order, parents first) and answers
        /// {"success":"OK","&lt;list&gt;":[{"appli_id","server_id",…}]}.
        /// </summary>
        public JsonObject Save(User user, JsonObject body)
        {
            var reply = new JsonObject { ["success"] = "OK" };
            long now = Store.Now;
            foreach (Schema schema in Schema.All)
            {
                if (body[schema.List] is JsonArray list)
                {
                    reply[schema.List] = new JsonArray(list.OfType<JsonObject>().Select(item => (JsonNode)Upsert(user, schema, item, now)).ToArray());
                }
            }
            return reply;
        }

        private JsonObject Upsert(User user, Schema schema, JsonObject item, long now)
        {
            var fields = new Dictionary<string, JsonNode>();
            string appId = null;
            foreach (var (key, value) in item)
            {
                string target = schema.MapKey(key);
                if (target == "k")
                {
                    appId = value?.ToString();
                }
                else if (target != null && value != null)
                {
                    fields[target] = value.DeepClone();
                }
            }
            // References the app only knows by its own ids become server ids.
            foreach (var (key, field, code) in schema.Links)
            {
                if (fields.TryGetValue(field, out JsonNode known) && Store.Int(known) > 0 || item[key] is not JsonNode appRef)
                {
                    continue;
                }
                string targetCode = code != "*" ? code : Schema.LinkTables.GetValueOrDefault((fields.GetValueOrDefault("LinkTable") ?? fields.GetValueOrDefault("LinkTableName"))?.ToString() ?? "");
                JsonObject target = targetCode == null ? null : FindByAppId(targetCode, appRef.ToString());
                if (target != null)
                {
                    fields[field] = Store.Int(target["ServerId"]);
                }
            }

            int id = fields.TryGetValue("ServerId", out JsonNode sent) ? Store.Int(sent) : 0;
            fields.Remove("ServerId");
            JsonObject row = Find(schema.Code, id) ?? FindByAppId(schema.Code, appId);
            if (row == null)
            {
                row = new JsonObject { ["_k"] = Guid.TryParse(appId, out Guid g) && g != Guid.Empty ? g.ToString() : Guid.NewGuid().ToString() };
                id = id > 0 ? id : NextNumber(schema.Code, "ServerId");
                Rows[schema.Code].Add(row);
                // A new row is the poster's, unless it is an intervention that says whose it is
                // (nobody's: 0).
                foreach (string owner in new[] { "FkUserServerId", "FkUserId", "FkUserFromServerId" })
                {
                    if (schema.Has(owner) && Store.Int(fields.GetValueOrDefault(owner)) <= 0 && !(schema.Code == "int" && fields.ContainsKey(owner)))
                    {
                        fields[owner] = user.Id;
                    }
                }
                fields.TryAdd("IsActif", 1);
            }
            foreach (var (key, value) in fields)
            {
                if (key == "_data" || schema.Has(key))
                {
                    row[key] = value;
                }
            }
            if (Store.Int(row["ServerId"]) <= 0)
            {
                row["ServerId"] = id;
            }
            id = Store.Int(row["ServerId"]);
            FillDefaults(user, schema, row, now);
            row["_mod"] = now;

            var answer = new JsonObject { ["appli_id"] = row["_k"].ToString(), ["server_id"] = id };
            if (schema.CodeField != null)
            {
                int number = Store.Int(row[schema.CodeField]);
                answer["code"] = number.ToString(CultureInfo.InvariantCulture);
                answer["code_id"] = number;
                answer["expense_number"] = row[schema.CodeField].ToString();
            }
            return answer;
        }

        /// <summary>
        /// What the back end fills itself: numbers, creation date, media path, reply author.
        /// </summary>
        private void FillDefaults(User user, Schema schema, JsonObject row, long now)
        {
            string stamp = DateTimeOffset.FromUnixTimeSeconds(now).LocalDateTime.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            if (schema.CodeField != null && Store.Int(row[schema.CodeField]) <= 0)
            {
                int next = NextNumber(schema.Code, schema.CodeField);
                row[schema.CodeField] = schema.CodeIsText ? JsonValue.Create(next.ToString(CultureInfo.InvariantCulture)) : JsonValue.Create(next);
            }
            if (schema.Has("AddDate") && row["AddDate"] == null)
            {
                row["AddDate"] = stamp;
            }
            if (schema.Code == "inv" && string.IsNullOrEmpty(row["InvoiceNumber"]?.ToString()))
            {
                row["InvoiceNumber"] = (Store.Int(row["IsQuote"]) == 1 ? "DEV-" : "FAC-") + Store.Int(row["CodeId"]).ToString("D5", CultureInfo.InvariantCulture);
            }
            if (schema.Code == "med" && row["FilePath"] == null)
            {
                row["FilePath"] = $"media/{Store.Int(row["ServerId"])}/{row["FileName"]}";
            }
            if (schema.Code == "isr" && row["OwnerName"] == null)
            {
                row["OwnerName"] = Users.FirstOrDefault(u => u.Id == Store.Int(row["FkUserServerId"]))?.FullName ?? user.FullName;
            }
        }

        private int NextNumber(string code, string field) => Rows[code].Select(r => Store.Int(r[field])).DefaultIfEmpty(0).Max() + 1;
    }

    public static class Store
    {
        public static long Now => DateTimeOffset.UtcNow.ToUnixTimeSeconds();

        /// <summary>
        /// Integer value of a JSON number, numeric string or bool; 0 otherwise.
        /// </summary>
        public static int Int(JsonNode node)
        {
            if (node is JsonValue value)
            {
                if (value.TryGetValue(out int i)) return i;
                if (value.TryGetValue(out double d)) return (int)d;
                if (value.TryGetValue(out bool b)) return b ? 1 : 0;
                if (value.TryGetValue(out string s) && double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out double p)) return (int)p;
            }
            return 0;
        }

        public static long Long(JsonNode node) => node is JsonValue v && v.TryGetValue(out long l) ? l : Int(node);

        /// <summary>
        /// Reads the data file: {"workspaces":[{"name","active","accountId","users":[…],
        /// "terminology":{…},"data":{"&lt;list&gt;":[rows by field name]}}]}. In string values
        /// "{d}", "{d+N}", "{d-N}" become the date N days from today (yyyy-MM-dd), "{w+N}" the date N
        /// days from this week's Monday (a calendar's week) and "{now}" the current time, so the
        /// demo always has work today.
        /// </summary>
        public static Dictionary<string, Workspace> Load(string path)
        {
            var options = new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true };
            JsonNode root = JsonNode.Parse(File.ReadAllText(path), documentOptions: options);
            var result = new Dictionary<string, Workspace>(StringComparer.OrdinalIgnoreCase);
            long now = Now;
            foreach (JsonObject w in root["workspaces"].AsArray().OfType<JsonObject>())
            {
                var ws = new Workspace
                {
                    Name = w["name"].ToString().ToLowerInvariant(),
                    Active = w["active"]?.GetValue<bool>() ?? true,
                    AccountId = Int(w["accountId"]),
                    Terminology = w["terminology"]?.DeepClone(),
                };
                foreach (JsonObject u in (w["users"] as JsonArray ?? new JsonArray()).OfType<JsonObject>())
                {
                    var user = new User
                    {
                        Id = Int(u["id"]),
                        Uuid = u["uuid"]?.ToString() ?? StableGuid(ws.Name, "usr", Int(u["id"])),
                        Login = u["login"]?.ToString(),
                        Password = u["password"]?.ToString(),
                        FullName = u["fullName"]?.ToString(),
                        Email = u["email"]?.ToString(),
                        Phone = u["phone"]?.ToString(),
                        Rang = u["rang"]?.ToString() ?? "3",
                        Restrictions = u["restrictions"]?.DeepClone() as JsonArray ?? new JsonArray(),
                    };
                    ws.Users.Add(user);
                    ws.Rows["usr"].Add(new JsonObject
                    {
                        ["ServerId"] = user.Id, ["FullName"] = user.FullName, ["Email"] = user.Email, ["Phone"] = user.Phone,
                        ["Rang"] = user.Rang, ["IsActif"] = 1, ["Uuid"] = user.Uuid, ["_k"] = user.Uuid, ["_mod"] = now,
                    });
                }
                foreach (var (list, rows) in w["data"] as JsonObject ?? new JsonObject())
                {
                    if (!Schema.ByList.TryGetValue(list, out Schema schema))
                    {
                        throw new InvalidDataException($"{path}: unknown list \"{list}\" in workspace {ws.Name}");
                    }
                    foreach (JsonObject row in rows.AsArray().Select(r => ResolveDates(r.DeepClone())).OfType<JsonObject>())
                    {
                        int id = Int(row["ServerId"]) > 0 ? Int(row["ServerId"]) : ws.Rows[schema.Code].Count + 1;
                        if (schema.Has("ServerId") || row["ServerId"] == null)
                        {
                            row["ServerId"] = id;
                        }
                        row["_k"] = row["k"]?.ToString() ?? StableGuid(ws.Name, schema.Code, id);
                        row.Remove("k");
                        if (schema.Code == "med" && row["FileData"] is JsonNode data)
                        {
                            row.Remove("FileData");
                            row["_data"] = data;
                        }
                        row["_mod"] = now;
                        ws.Rows[schema.Code].Add(row);
                    }
                }
                result[ws.Name] = ws;
            }
            return result;
        }

        /// <summary>
        /// Same Guid for the same row at every start, so the app's ids stay put across syncs.
        /// </summary>
        private static string StableGuid(string workspace, string code, int id) =>
            new Guid(MD5.HashData(Encoding.UTF8.GetBytes($"{workspace}/{code}/{id}"))).ToString();

        private static readonly Regex DateToken = new Regex(@"\{([dw])([+-]\d+)?\}|\{now\}");

        private static JsonNode ResolveDates(JsonNode node)
        {
            if (node is JsonObject obj)
            {
                foreach (string key in obj.Select(p => p.Key).ToList())
                {
                    if (obj[key] is JsonValue v && v.TryGetValue(out string s) && s.Contains('{'))
                    {
                        obj[key] = DateToken.Replace(s, m => m.Value == "{now}"
                            ? DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture)
                            : (m.Groups[1].Value == "w" ? DateTime.Today.AddDays(-(((int)DateTime.Today.DayOfWeek + 6) % 7)) : DateTime.Today)
                                .AddDays(m.Groups[2].Success ? int.Parse(m.Groups[2].Value, CultureInfo.InvariantCulture) : 0).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
                    }
                }
            }
            return node;
        }
    }
}
