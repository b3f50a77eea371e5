/*
 * Runs the two-way sync of the local database with the workspace's REST back end. A public
 * SyncFromServer overload hands the work to RunInBackground, which checks the network, shows the
 * optional overlay and reports on the main thread; the work itself is SyncFromServer(int), which
 * holds the static gate for the whole run. Inside it SyncDataFromServer posts flagged rows through
 * SyncToServer, then downloads get-data, which SaveSyncData turns into rows through Save; the
 * terminology and each engine follow, and SyncToServer runs once more at the end. Save fills the
 * insertObjects and updateObjects queues that SaveSyncData writes and clears.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Evrelor.Common;
using Evrelor.Constants;
using Evrelor.Helpers;
using Evrelor.IServices;
using Evrelor.Models;
using Evrelor.Models.Response;
using Evrelor.Models.SetSync;
using Evrelor.Views.Popups;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TinyMVVM.IoC;
using Xamarin.Forms;
using Xamarin.Forms.Extensions;

namespace Evrelor.Services
{
    /// <summary>
    /// The whole sync. The main data (get-data / set-data: users, branches, groups, customers,
    /// addresses, settings, interventions and their equipment, product, vehicle, task and issue
    /// links and Cerfa sheets, the contracts, vehicles and tasks they pick from, the groups'
    /// members, the bottles and refrigerants of the Cerfa 15497, media and media links) and
    /// the terminology first, then every module's engine with the same method
    /// (1 = full, 2 = since Settings.LastSync), then what the engines flagged of the main data
    /// (the file links of a new expense). One sync runs at a time.
    /// </summary>
    public class SyncDataService : BaseService, ISyncDataService, ISyncService
    {
        /// <summary>
        /// The modules' engines, run in this order after the main data; an engine that is not
        /// registered is skipped.
        /// </summary>
        static readonly Type[] Engines =
        {
            typeof(ISyncEquipmentService),
            typeof(ISyncProductService),
            typeof(ISyncIssueService),
            typeof(ISyncAbsenceService),
            typeof(ISyncExpenseService),
            typeof(ISyncRatingsService),
            typeof(ISyncInvoiceService),
            typeof(ISyncMessageService),
            typeof(ISyncUniversalService),
            typeof(ISyncTrackingService),
            typeof(ISyncCustomFieldService),
            typeof(ISyncCustomFieldValueInterventionService),
            typeof(ISyncCustomFieldValueInvoiceService),
            typeof(ISyncCustomFieldValueIssueService),
            typeof(ISyncCustomFieldValueEquipmentService),
        };

        /// <summary>
        /// The Setting rows that mirror the sync markers, created at the first sync.
        /// </summary>
        static readonly string[] SyncSettingNames =
        {
            "APP_LAST_SYNCHRO", "APP_LAST_SYNCHRO_ABSENCE", "APP_LAST_SYNCHRO_CUSTOMFIELD",
            "APP_LAST_SYNCHRO_CUSTOMFIELD_VALUE_INTERVENTION", "APP_LAST_SYNCHRO_CUSTOMFIELD_VALUE_INVOICE",
            "APP_LAST_SYNCHRO_CUSTOMFIELD_VALUE_ISSUE", "APP_LAST_SYNCHRO_CUSTOMFIELD_VALUE_EQUIPMENT",
            "APP_LAST_SYNCHRO_EQUIPMENT", "APP_LAST_SYNCHRO_EXPENSE", "APP_LAST_SYNCHRO_INVOICE", "APP_LAST_SYNCHRO_ISSUE", "APP_LAST_SYNCHRO_PRODUCT", "APP_LAST_SYNCHRO_RATINGS", "APP_LAST_SYNCHRO_UNIVERSAL",
        };

        /// <summary>
        /// Names left out of the rows posted to set-data.
        /// </summary>
        static readonly string PostIgnore = "IsToSync,UserId,AccountId,FilePathStorage,IsDelete,IsInSync";

        /// <summary>
        /// Static with a count of 1, so one run holds it across all instances; SyncMediaFromServer
        /// does not take it.
        /// </summary>
        static readonly SemaphoreSlim gate = new SemaphoreSlim(1, 1);

        /// <summary>
        /// Filled by Save while SaveSyncData walks a get-data answer, then written in one
        /// transaction and cleared. SaveSyncData is reached only through SyncFromServer(int) under
        /// the gate, so two runs never share these lists.
        /// </summary>
        readonly List<object> insertObjects = new List<object>();
        readonly List<object> updateObjects = new List<object>();

        /// <summary>
        /// The connectivity check gets showAlert true only for an incremental sync (method 2).
        /// </summary>
        public Task<bool> SyncFromServer(int method, Action onSuccess, Action<string> onError = null, bool showOverlay = false)
        {
            return RunInBackground(() => SyncFromServer(method), method == 2, onSuccess, onError, showOverlay);
        }

        /// <summary>
        /// Every part runs the whole sync: incremental, or full when the device never synced.
        /// </summary>
        public Task<bool> SyncFromServer(SyncType syncType, Action onSyncComplete = null, Action<string> onErrorHandler = null, bool showOverlay = false)
        {
            // syncType is not used: Settings.LastSync "0" means the device never synced, which
            // picks a full sync (1), else incremental (2).
            return RunInBackground(() => SyncFromServer(Settings.LastSync == "0" ? 1 : 2), true, onSyncComplete, onErrorHandler, showOverlay);
        }

        /// <summary>
        /// Runs the whole sync and waits for it. False when the server refused the main data
        /// (the modules are then not synced); a network fault throws.
        /// </summary>
        public async Task<bool> SyncFromServer(int method)
        {
            // A second caller waits here until the running sync ends; it is not skipped.
            await gate.WaitAsync();
            try
            {
                // The APP_LAST_SYNCHRO_* rows exist before SyncDataFromServer and the engines look
                // for them.
                CreateSyncSettings();
                // On false the engines do not run and Settings.LastSync keeps its old value, so
                // the next sync asks for the same period.
                if (!await SyncDataFromServer(method))
                {
                    return false;
                }
                // Errors here are logged inside SyncTerminology and never stop the sync.
                await SyncTerminology();
                foreach (var type in Engines)
                {
                    // A type not registered resolves to null and is awaited as a completed true;
                    // an engine's own bool result is not looked at.
                    var engine = ResolveEngine(type);
                    try
                    {
                        // A failing engine is logged and the next one still runs.
                        await (engine?.SyncFromServer(method) ?? Task.FromResult(true));
                    }
                    catch (Exception ex)
                    {
                        StorageHelper.SaveLogToDevice("CRASH sync " + type.Name + ":" + ex);
                    }
                }
                // The file links an engine pointed at its new row's server id (an expense's).
                await SyncToServer(method);
                // Settings are reloaded after the engines so the rows they stored are read.
                AppSettings.ReloadSetting();
                // Listeners are told on the main thread that settings and interventions may have
                // changed.
                OnMainThread(() =>
                {
                    MessagingCenter.Send(this, MessageKey.SETTINGS_CHANGED);
                    MessagingCenter.Send(this, MessageKey.INTERVENTION_CHANGED);
                    // The home-screen widget and the Android Auto list show the new day too.
                    DependencyService.Get<IDevice>()?.NotifyWidgetChanged();
                });
                // Returning from inside try still runs the finally below.
                return true;
            }
            finally
            {
                // Released in finally, so an exception in any step does not leave later syncs
                // waiting forever.
                gate.Release();
            }
        }

        /// <summary>
        /// Downloads the file of a server media into the app's media folder (again when force),
        /// then sends SYNC_MEDIA_CHANGED. False when there is nothing to download or it failed.
        /// </summary>
        public async Task<bool> SyncMediaFromServer(Media media, bool force)
        {
            // A media made on the device (ServerId 0) has no server file to fetch.
            if (media == null || media.ServerId <= 0)
            {
                return false;
            }
            // A file already on disk is kept unless force asks to fetch it again.
            if (!force && !string.IsNullOrEmpty(media.FilePathStorage) && File.Exists(media.FilePathStorage))
            {
                return true;
            }
            try
            {
                // User name and password travel in the URL built by ApiURI.
                using (var response = await restClient.GetAsync(ApiURI.URL_BASE(CurrentAccount) + ApiURI.URL_GET_MEDIA_FILE(CurrentUserName, CurrentPassword, media.ServerId)))
                {
                    if (!response.IsSuccessStatusCode)
                    {
                        return false;
                    }
                    var data = await response.Content.ReadAsByteArrayAsync();
                    // The file is named by server id, a dash and the file name, e.g. server id 42
                    // with no FileName gives 42-media.
                    media.FilePathStorage = await StorageHelper.SaveFileToLocalStorage(data, media.ServerId + "-" + (media.FileName ?? "media"));
                }
                // For a server media the flag meant "to download" (see Save). Clearing it also
                // keeps SyncToServer, which posts flagged media that have a file path, from
                // sending this file back.
                media.IsToSync = false;
                App.LocalDb.Update(media);
                // DOWNLOAD_UPDATED goes out on the current thread, SYNC_MEDIA_CHANGED on the main
                // one.
                MessagingCenter.Send<ISyncService, string>(this, MessageKey.DOWNLOAD_UPDATED, "MEDIA");
                OnMainThread(() => MessagingCenter.Send(this, MessageKey.SYNC_MEDIA_CHANGED));
                return true;
            }
            catch (Exception ex)
            {
                // Any failure leaves the media row as it was and gives false.
                StorageHelper.SaveLogToDevice("CRASH get-media-file:" + ex);
                return false;
            }
        }

        /// <summary>
        /// Posts what is flagged (when the device synced before), then fetches the rows changed
        /// since Settings.LastSync and stores them as the signed-in user's. False when the
        /// server answered with an error status.
        /// </summary>
        async Task<bool> SyncDataFromServer(int method)
        {
            // The marker saved below is the time this run began, not its end.
            var timeStart = DateTime.Now;
            // "0" is the value of a device that never synced.
            var firstSync = Settings.LastSync == "0";
            // On a first sync nothing is posted before the download; flagged rows then go with the
            // SyncToServer call after the engines.
            if (!firstSync)
            {
                await SyncToServer(method);
            }

            // RestClient gives an empty string for an error status, which returns false here
            // without moving LastSync; a network exception is not caught and leaves the run.
            var response = await restClient.GetStringAsync(ApiURI.URL_BASE(CurrentAccount) + ApiURI.URL_GET_DATA(CurrentUserName, CurrentPassword, method, Settings.LastSync));
            if (string.IsNullOrWhiteSpace(response))
            {
                return false;
            }
            response = response.Trim();
            var inserted = 0;
            // "[]" means nothing changed; LastSync still moves forward.
            if (response != "[]")
            {
                // The whole answer is written to the device log.
                StorageHelper.SaveLogToDevice("get-data response:" + response);
                // A null parse is treated as an empty answer, so nothing is stored.
                var syncDatas = SyncData.FromJson(response) ?? new Dictionary<string, List<SyncData>>();
                inserted = SaveSyncData(syncDatas);
            }

            if (firstSync)
            {
                // Only a first sync reports its count of new rows and duration, e.g. 1200 rows in
                // 8.5 seconds.
                Settings.SendSyncTime("Intervention", inserted, DateTime.Now.Subtract(timeStart).TotalSeconds);
            }
            // Stored as a whole number string, the form the get-data URL is given next time.
            Settings.LastSync = ((long)timeStart.ToUnixTimestamp()).ToString();
            // The APP_LAST_SYNCHRO row mirrors the marker when it exists; CreateSyncSettings adds
            // it at the start of each run if missing.
            var setting = App.LocalDb.Table<Setting>().FirstOrDefault(s => s.Name == "APP_LAST_SYNCHRO" && s.UserId == CurrentUser.Id);
            if (setting != null)
            {
                setting.Value = Settings.LastSync;
                App.LocalDb.Update(setting);
            }
            return true;
        }

        /// <summary>
        /// Stores the rows of a get-data answer in one transaction; gives how many were new.
        /// </summary>
        int SaveSyncData(Dictionary<string, List<SyncData>> syncDatas)
        {
            // Null lists and items without values are dropped before anything is counted.
            var items = syncDatas.Values.Where(list => list != null).SelectMany(list => list).Where(item => item?.V != null).ToList();
            // Totals are sent before saving so listeners can show progress, e.g. 3 "int", 2 "med"
            // and 10 others give 3/2/10.
            MessagingCenter.Send<ISyncService, TotalDownload>(this, MessageKey.TOTAL_DOWNLOAD, new TotalDownload
            {
                TotalIntervention = items.Count(item => item.I == "int"),
                TotalMedia = items.Count(item => item.I == "med"),
                TotalOther = items.Count(item => item.I != "int" && item.I != "med"),
            });

            // Cleared first so rows queued by a run that threw before its write are not written
            // now.
            insertObjects.Clear();
            updateObjects.Clear();
            foreach (var item in items)
            {
                // A code not listed below stores nothing, yet it is counted in TotalOther and
                // still sends a progress message.
                switch (item.I)
                {
                    case "usr":
                        Save<UserResponse, User>(item.V, r => r.ServerId, r => new User(r), (m, r) => m.UpdateFromResponse(r));
                        break;
                    case "fil":
                        Save<FilialeResponse, Filiale>(item.V, r => r.ServerId, r => new Filiale(r), (m, r) => m.UpdateFromResponse(r));
                        break;
                    case "intc":
                        Save<InterventionCategoryResponse, InterventionCategory>(item.V, r => r.ServerId, r => new InterventionCategory(r), (m, r) => m.UpdateFromResponse(r));
                        break;
                    case "cat":
                        Save<CategoryResponse, Category>(item.V, r => r.ServerId, r => new Category(r), (m, r) => m.UpdateFromResponse(r));
                        break;
                    case "cli":
                        Save<ClientResponse, Client>(item.V, r => r.ServerId, r => new Client(r), (m, r) => m.UpdateFromResponse(r));
                        break;
                    case "adr":
                        Save<AddressResponse, Address>(item.V, r => r.ServerId, r => new Address(r), (m, r) => m.UpdateFromResponse(r));
                        break;
                    case "set":
                        Save<SettingResponse, Setting>(item.V, r => r.ServerId, r => new Setting(r), (m, r) => m.UpdateFromResponse(r));
                        break;
                    case "int":
                        Save<InterventionResponse, Intervention>(item.V, r => r.ServerId, r => new Intervention(r), (m, r) => m.UpdateFromResponse(r));
                        break;
                    case "lie":
                        Save<LinkInterventionEquipmentResponse, LinkInterventionEquipment>(item.V, r => r.ServerId, r => new LinkInterventionEquipment(r), (m, r) => m.UpdateFromResponse(r));
                        break;
                    case "lip":
                        Save<LinkInterventionProductResponse, LinkInterventionProduct>(item.V, r => r.ServerId, r => new LinkInterventionProduct(r), (m, r) => m.UpdateFromResponse(r));
                        break;
                    case "con":
                        Save<ContractResponse, Contract>(item.V, r => r.ServerId, r => new Contract(r), (m, r) => m.UpdateFromResponse(r));
                        break;
                    case "veh":
                        Save<VehicleResponse, Vehicle>(item.V, r => r.ServerId, r => new Vehicle(r), (m, r) => m.UpdateFromResponse(r));
                        break;
                    case "liv":
                        Save<LinkInterventionVehicleResponse, LinkInterventionVehicle>(item.V, r => r.ServerId, r => new LinkInterventionVehicle(r), (m, r) => m.UpdateFromResponse(r));
                        break;
                    case "tsk":
                        Save<InterventionTaskResponse, InterventionTask>(item.V, r => r.ServerId, r => new InterventionTask(r), (m, r) => m.UpdateFromResponse(r));
                        break;
                    case "lit":
                        Save<LinkInterventionTaskResponse, LinkInterventionTask>(item.V, r => r.ServerId, r => new LinkInterventionTask(r), (m, r) => m.UpdateFromResponse(r));
                        break;
                    case "lii":
                        Save<LinkInterventionIssueResponse, LinkInterventionIssue>(item.V, r => r.ServerId, r => new LinkInterventionIssue(r), (m, r) => m.UpdateFromResponse(r));
                        break;
                    case "grm":
                        Save<GroupMemberResponse, GroupMember>(item.V, r => r.ServerId, r => new GroupMember(r), (m, r) => m.UpdateFromResponse(r));
                        break;
                    case "bo":
                        Save<BottleResponse, Bottle>(item.V, r => r.ServerId, r => new Bottle(r), (m, r) => m.UpdateFromResponse(r));
                        break;
                    case "cnr":
                        Save<Cerfa15497NatureRResponse, Cerfa15497NatureR>(item.V, r => r.ServerId, r => new Cerfa15497NatureR(r), (m, r) => m.UpdateFromResponse(r));
                        break;
                    case "c15497n":
                        // This row is built empty with a new Guid and filled entirely by
                        // UpdateFromResponse.
                        Save<Cerfa15497NewResponse, Cerfa15497New>(item.V, r => r.ServerId, r => new Cerfa15497New { Id = Guid.NewGuid() }, (m, r) => m.UpdateFromResponse(r));
                        break;
                    case "c15497":
                        Save<Cerfa15497Response, Cerfa15497>(item.V, r => r.ServerId, r => new Cerfa15497(r), (m, r) => m.UpdateFromResponse(r));
                        break;
                    case "cb":
                        Save<CerfaBottleResponse, CerfaBottle>(item.V, r => r.ServerId, r => new CerfaBottle(r), (m, r) => m.UpdateFromResponse(r));
                        break;
                    case "med":
                        Save<MediaResponse, Media>(item.V, r => r.ServerId, r => new Media(r), (m, r) =>
                        {
                            m.UpdateFromResponse(r);
                            // A media takes the signed-in user's account as well.
                            m.AccountId = CurrentUser.FkAccountId;
                            // A server file not on the device yet waits for SyncMediaFromServer.
                            if (string.IsNullOrEmpty(m.FilePathStorage) && !string.IsNullOrEmpty(m.FileName))
                            {
                                m.IsToSync = true;
                            }
                        });
                        break;
                    case "medl":
                        Save<MediaLinkResponse, MediaLink>(item.V, r => r.ServerId, r => new MediaLink(r), (m, r) => m.UpdateFromResponse(r));
                        break;
                }
                // One progress message per item, labelled INTERVENTION, MEDIA or DATA.
                MessagingCenter.Send<ISyncService, string>(this, MessageKey.DOWNLOAD_UPDATED, item.I == "int" ? "INTERVENTION" : item.I == "med" ? "MEDIA" : "DATA");
            }

            // Only new rows count, so an answer of pure updates gives 0.
            var inserted = insertObjects.Count;
            App.LocalDb.RunInTransaction(() =>
            {
                // Both lists are written in one transaction; false keeps sqlite-net from opening
                // an inner transaction, and OR REPLACE makes an insert overwrite a row with the
                // same key.
                App.LocalDb.UpdateAll(updateObjects, false);
                App.LocalDb.InsertAll(insertObjects, "OR REPLACE", false);
            });
            // Emptied after the write so the next run starts clean.
            insertObjects.Clear();
            updateObjects.Clear();
            return inserted;
        }

        /// <summary>
        /// Queues one server row: an update of the user's row with that server id (or with the
        /// row's Guid "k"), else an insert owned by the user. A row still waiting to be sent
        /// keeps the device's version (except a media, whose flag means "to download").
        /// </summary>
        void Save<TResponse, TModel>(Dictionary<string, object> values, Func<TResponse, int> serverId, Func<TResponse, TModel> create, Action<TModel, TResponse> update)
            where TModel : new()
        {
            // The raw dictionary goes back through JSON to get the typed response with the app's
            // deserializer settings.
            var response = JsonConvert.DeserializeObject<TResponse>(JsonConvert.SerializeObject(values), App.DefaultDeserializeSettings);
            // A row without server id is ignored.
            if (response == null || serverId(response) == 0)
            {
                return;
            }
            var mapping = App.LocalDb.GetMapping<TModel>();
            // The table name comes from the sqlite-net mapping because Save is generic; the row
            // must have this server id and belong to the signed-in user.
            var model = App.LocalDb.FindWithQuery<TModel>("SELECT * FROM \"" + mapping.TableName + "\" WHERE ServerId = ? AND UserId = ?", serverId(response), CurrentUser.Id);
            // A row the device created and posted may not have its server id locally yet; the
            // answer then names it by its Guid in "k", and Find looks it up by primary key.
            if (model == null && values.TryGetValue("k", out var k) && Guid.TryParse(k?.ToString(), out var id))
            {
                model = (TModel)App.LocalDb.Find(id, mapping);
            }
            if (model == null)
            {
                // create builds the row, update fills it from the response, and UserId is set
                // through the mapping since the models share no base type.
                model = create(response);
                update(model, response);
                mapping.FindColumnWithPropertyName("UserId").SetValue(model, CurrentUser.Id);
                insertObjects.Add(model);
                return;
            }
            // IsToSync is read through the mapping; the ?. lets a model without that column go on
            // to the update.
            if (!(model is Media) && mapping.FindColumnWithPropertyName("IsToSync")?.GetValue(model) is bool toSync && toSync)
            {
                return;
            }
            update(model, response);
            mapping.FindColumnWithPropertyName("UserId").SetValue(model, CurrentUser.Id);
            // The changed row waits in updateObjects for the write in SaveSyncData.
            updateObjects.Add(model);
        }

        /// <summary>
        /// Posts the user's flagged customers, addresses, interventions, equipment, product,
        /// vehicle and task links, Cerfa sheets, values and bottle lines, files and file links and the
        /// interventions' custom-field values to set-data, then
        /// gives each its server id and number, points the rows that referred to it by Guid at
        /// that id, and clears the flags.
        /// </summary>
        async Task SyncToServer(int method)
        {
            // Only rows of the signed-in user flagged for sync are collected.
            var userId = CurrentUser.Id;
            var clients = App.LocalDb.Table<Client>().Where(c => c.UserId == userId && c.IsToSync).ToList();
            var addresses = App.LocalDb.Table<Address>().Where(a => a.UserId == userId && a.IsToSync).ToList();
            // A technician added to an intervention (its child) is posted after it.
            var interventions = App.LocalDb.Table<Intervention>().Where(i => i.UserId == userId && i.IsToSync).ToList().OrderBy(i => i.FkParentAppId != Guid.Empty).ToList();
            var links = App.LocalDb.Table<LinkInterventionEquipment>().Where(l => l.UserId == userId && l.IsToSync).ToList();
            var productLinks = App.LocalDb.Table<LinkInterventionProduct>().Where(l => l.UserId == userId && l.IsToSync).ToList();
            var vehicleLinks = App.LocalDb.Table<LinkInterventionVehicle>().Where(l => l.UserId == userId && l.IsToSync).ToList();
            var taskLinks = App.LocalDb.Table<LinkInterventionTask>().Where(l => l.UserId == userId && l.IsToSync).ToList();
            var sheets = App.LocalDb.Table<Cerfa15497New>().Where(c => c.UserId == userId && c.IsToSync).ToList();
            var cerfaValues = App.LocalDb.Table<Cerfa15497>().Where(c => c.UserId == userId && c.IsToSync).ToList();
            var cerfaBottles = App.LocalDb.Table<CerfaBottle>().Where(b => b.UserId == userId && b.IsToSync).ToList();
            // A media without a file path, such as a server file still to download, stays flagged
            // and is not posted.
            var medias = App.LocalDb.Table<Media>().Where(m => m.UserId == userId && m.IsToSync && m.FilePathStorage != null && m.FilePathStorage != "").ToList();
            var mediaLinks = App.LocalDb.Table<MediaLink>().Where(l => l.UserId == userId && l.IsToSync).ToList();
            var uniteLinks = App.LocalDb.Table<UniteLink>().Where(l => l.UserId == userId && l.IsToSync && l.LinkTableName == "intervention").ToList();
            // FileData is filled only for files still on disk.
            foreach (var media in medias.Where(m => File.Exists(m.FilePathStorage)))
            {
                media.FileData = Convert.ToBase64String(File.ReadAllBytes(media.FilePathStorage));
            }

            // Each list becomes a property of the body; AddList leaves out empty lists.
            var body = new JObject();
            AddList(body, "clients", clients);
            AddList(body, "addresses", addresses);
            AddList(body, "interventions", interventions);
            AddList(body, "link_intervention_equipments", links);
            AddList(body, "link_intervention_products", productLinks);
            AddList(body, "link_intervention_vehicles", vehicleLinks);
            AddList(body, "link_intervention_tasks", taskLinks);
            AddList(body, "cerfa15497_sheets", sheets);
            AddList(body, "cerfa15497_values", cerfaValues);
            AddList(body, "cerfa_bottles", cerfaBottles);
            AddList(body, "medias", medias);
            AddList(body, "media_links", mediaLinks);
            AddList(body, "unite_links", uniteLinks);
            // Nothing flagged: no request is sent.
            if (body.Count == 0)
            {
                return;
            }
            body.Add(new JProperty("api_version", ApiURI.API_MOBILE_TO_SERVER_VERSION));
            body.Add(new JProperty("appVersion", ApiURI.APP_VERSION));

            try
            {
                // method is part of the set-data URL, with the credentials.
                using (var response = await restClient.PostAsync(ApiURI.URL_BASE(CurrentAccount) + ApiURI.URL_SET_DATA(CurrentUserName, CurrentPassword, method), body))
                {
                    var content = await response.Content.ReadAsStringAsync();
                    StorageHelper.SaveLogToDevice("set-data response:" + content);
                    // An error status, an unreadable body or a Success other than "OK" leaves
                    // every row flagged.
                    var reply = response.IsSuccessStatusCode ? JsonConvert.DeserializeObject<SetSyncDataResponse>(content, App.DefaultDeserializeSettings) : null;
                    if (reply == null || reply.Success != "OK")
                    {
                        return;
                    }
                    foreach (var client in clients)
                    {
                        // Rows that referred to this customer by Guid get its server id by SQL,
                        // including rows not loaded here.
                        var row = Match(reply.Clients, client.Id, client.ServerId);
                        if (row != null)
                        {
                            client.ServerId = row.ServerId;
                            client.Code = row.Code ?? client.Code;
                            Execute("UPDATE \"Address\" SET FkClientServerId = ? WHERE FkClientAppliId = ? AND UserId = ?", row.ServerId, client.Id, userId);
                            Execute("UPDATE \"Intervention\" SET FkClientServerId = ? WHERE FkClientAppId = ? AND UserId = ?", row.ServerId, client.Id, userId);
                            Execute("UPDATE \"Equipment\" SET FkClientServerId = ? WHERE FkClientAppliId = ? AND UserId = ?", row.ServerId, client.Id, userId);
                        }
                        // The flag is cleared whether or not the reply listed the row.
                        client.IsToSync = false;
                        App.LocalDb.Update(client);
                    }
                    foreach (var address in addresses)
                    {
                        var row = Match(reply.Addresses, address.Id, address.ServerId);
                        if (row != null)
                        {
                            address.ServerId = row.ServerId;
                            address.Code = row.Code ?? address.Code;
                            Execute("UPDATE \"Intervention\" SET FkAddressServerId = ? WHERE FkAddressAppId = ? AND UserId = ?", row.ServerId, address.Id, userId);
                            Execute("UPDATE \"Equipment\" SET FkAddressServerId = ? WHERE FkAddressAppliId = ? AND UserId = ?", row.ServerId, address.Id, userId);
                        }
                        address.IsToSync = false;
                        App.LocalDb.Update(address);
                    }
                    foreach (var intervention in interventions)
                    {
                        // Parents are posted and handled before children, so a parent from this
                        // batch already holds its new ServerId here; e.g. a child whose
                        // FkParentAppId is P, with P just given 812, takes 812. A parent server id
                        // already set is kept.
                        intervention.FkParentServerId = intervention.FkParentServerId == 0 ? interventions.FirstOrDefault(p => p.Id == intervention.FkParentAppId)?.ServerId ?? 0 : intervention.FkParentServerId;
                        var row = Match(reply.Interventions, intervention.Id, intervention.ServerId);
                        if (row != null)
                        {
                            intervention.ServerId = row.ServerId;
                            // A Code that is not a number keeps the old one.
                            intervention.Code = int.TryParse(row.Code, out var code) ? code : intervention.Code;
                            Execute("UPDATE \"LinkInterventionEquipment\" SET FkInterventionServerId = ? WHERE FkInterventionAppliId = ? AND UserId = ?", row.ServerId, intervention.Id, userId);
                            Execute("UPDATE \"LinkInterventionProduct\" SET FkInterventionServerId = ? WHERE FkInterventionAppliId = ? AND UserId = ?", row.ServerId, intervention.Id, userId);
                            Execute("UPDATE \"LinkInterventionVehicle\" SET FkInterventionServerId = ? WHERE FkInterventionAppliId = ? AND UserId = ?", row.ServerId, intervention.Id, userId);
                            Execute("UPDATE \"LinkInterventionTask\" SET FkInterventionServerId = ? WHERE FkInterventionAppliId = ? AND UserId = ?", row.ServerId, intervention.Id, userId);
                            Execute("UPDATE \"Cerfa15497New\" SET FkInterventionServerId = ? WHERE FkInterventionAppId = ? AND UserId = ?", row.ServerId, intervention.Id, userId);
                            Execute("UPDATE \"Cerfa15497\" SET FkInterventionServerId = ? WHERE FkInterventionAppId = ? AND UserId = ?", row.ServerId, intervention.Id, userId);
                            Execute("UPDATE \"CerfaBottle\" SET FkInterventionServerId = ? WHERE FkInterventionServerUUID = ? AND UserId = ?", row.ServerId, intervention.Id, userId);
                            Execute("UPDATE \"MediaLink\" SET FkColumnServerId = ? WHERE FkColumnAppliId = ? AND UserId = ?", row.ServerId, intervention.Id, userId);
                            Execute("UPDATE \"UniteLink\" SET FkLinkServerId = ? WHERE FkLinkAppliId = ? AND UserId = ?", row.ServerId, intervention.Id, userId);
                            Execute("UPDATE \"Ratings\" SET FkInterventionId = ? WHERE FkInterventionAppliId = ? AND UserId = ?", row.ServerId, intervention.Id, userId);
                        }
                        intervention.IsToSync = false;
                        App.LocalDb.Update(intervention);
                    }
                    // The rows read before the reply take their intervention's new server id too, or
                    // their update would put the old one back.
                    var interventionIds = interventions.ToDictionary(i => i.Id, i => i.ServerId);
                    // Fills only a server id still 0, from an intervention posted in this batch;
                    // e.g. a link with FkInterventionAppliId G and server id 0, where G got 812,
                    // takes 812.
                    Func<Guid, int, int> interventionId = (appId, serverId) => serverId == 0 && interventionIds.TryGetValue(appId, out var id) ? id : serverId;
                    foreach (var link in links)
                    {
                        // The reply's server id when listed, else the one it had.
                        link.ServerId = Match(reply.LinkInterventionEquipments, link.Id, link.ServerId)?.ServerId ?? link.ServerId;
                        link.FkInterventionServerId = interventionId(link.FkInterventionAppliId, link.FkInterventionServerId);
                        link.IsToSync = false;
                        App.LocalDb.Update(link);
                    }
                    foreach (var link in productLinks)
                    {
                        link.ServerId = Match(reply.LinkInterventionProducts, link.Id, link.ServerId)?.ServerId ?? link.ServerId;
                        link.FkInterventionServerId = interventionId(link.FkInterventionAppliId, link.FkInterventionServerId);
                        link.IsToSync = false;
                        App.LocalDb.Update(link);
                    }
                    foreach (var link in vehicleLinks)
                    {
                        link.ServerId = Match(reply.LinkInterventionVehicles, link.Id, link.ServerId)?.ServerId ?? link.ServerId;
                        link.FkInterventionServerId = interventionId(link.FkInterventionAppliId, link.FkInterventionServerId);
                        link.IsToSync = false;
                        App.LocalDb.Update(link);
                    }
                    foreach (var link in taskLinks)
                    {
                        link.ServerId = Match(reply.LinkInterventionTasks, link.Id, link.ServerId)?.ServerId ?? link.ServerId;
                        link.FkInterventionServerId = interventionId(link.FkInterventionAppliId, link.FkInterventionServerId);
                        link.IsToSync = false;
                        App.LocalDb.Update(link);
                    }
                    // Sheet Guid to server id, for the bottles below.
                    var sheetIds = new Dictionary<Guid, int>();
                    foreach (var sheet in sheets)
                    {
                        sheet.ServerId = Match(reply.Cerfa15497Sheets, sheet.Id, sheet.ServerId)?.ServerId ?? sheet.ServerId;
                        sheet.FkInterventionServerId = interventionId(sheet.FkInterventionAppId, sheet.FkInterventionServerId);
                        sheet.IsToSync = false;
                        App.LocalDb.Update(sheet);
                        sheetIds[sheet.Id] = sheet.ServerId;
                        // Bottles that referred to this sheet by Guid get its server id by SQL.
                        Execute("UPDATE \"CerfaBottle\" SET FkCerfa15497ServerId = ? WHERE FkCerfa15497ServerUUID = ? AND UserId = ?", sheet.ServerId, sheet.Id, userId);
                    }
                    foreach (var value in cerfaValues)
                    {
                        value.ServerId = Match(reply.Cerfa15497Values, value.Id, value.ServerId)?.ServerId ?? value.ServerId;
                        value.FkInterventionServerId = interventionId(value.FkInterventionAppId, value.FkInterventionServerId);
                        value.IsToSync = false;
                        App.LocalDb.Update(value);
                    }
                    foreach (var bottle in cerfaBottles)
                    {
                        bottle.ServerId = Match(reply.CerfaBottles, bottle.Id, bottle.ServerId)?.ServerId ?? bottle.ServerId;
                        bottle.FkInterventionServerId = interventionId(bottle.FkInterventionServerUUID, bottle.FkInterventionServerId);
                        // In-memory bottles take the sheet's new id too, or their update would
                        // write 0 back over the SQL above.
                        bottle.FkCerfa15497ServerId = bottle.FkCerfa15497ServerId == 0 && sheetIds.TryGetValue(bottle.FkCerfa15497ServerUUID, out var sheetId) ? sheetId : bottle.FkCerfa15497ServerId;
                        bottle.IsToSync = false;
                        App.LocalDb.Update(bottle);
                    }
                    foreach (var media in medias)
                    {
                        var row = Match(reply.Medias, media.Id, media.ServerId);
                        if (row != null)
                        {
                            media.ServerId = row.ServerId;
                            // Links that referred to this media by Guid get its server id.
                            Execute("UPDATE \"MediaLink\" SET FkMediaServerId = ? WHERE FkMediaAppliId = ? AND UserId = ?", row.ServerId, media.Id, userId);
                        }
                        media.IsToSync = false;
                        App.LocalDb.Update(media);
                    }
                    foreach (var mediaLink in mediaLinks)
                    {
                        mediaLink.ServerId = Match(reply.MediaLinks, mediaLink.Id, mediaLink.ServerId)?.ServerId ?? mediaLink.ServerId;
                        mediaLink.IsToSync = false;
                        App.LocalDb.Update(mediaLink);
                    }
                    foreach (var uniteLink in uniteLinks)
                    {
                        uniteLink.ServerId = Match(reply.UniteLinks, uniteLink.Id, uniteLink.ServerId)?.ServerId ?? uniteLink.ServerId;
                        // The custom-field link takes its intervention's new server id.
                        uniteLink.FkLinkServerId = interventionId(uniteLink.FkLinkAppliId, uniteLink.FkLinkServerId);
                        uniteLink.IsToSync = false;
                        App.LocalDb.Update(uniteLink);
                    }
                }
            }
            catch (Exception ex)
            {
                // The rows stay flagged and go with the next sync.
                StorageHelper.SaveLogToDevice("CRASH set-data:" + ex);
            }
        }

        static void AddList<T>(JObject body, string name, List<T> rows)
        {
            // An empty list adds no property, so an empty body means nothing is flagged.
            if (rows.Count > 0)
            {
                // Rows are serialized as they are, with the PostIgnore names passed to
                // RemoveEmptyChildren.
                body.Add(new JProperty(name, JArray.FromObject(rows).RemoveEmptyChildren(PostIgnore)));
            }
        }

        /// <summary>
        /// The reply row of a posted row: by its Guid, else by its server id; null without a
        /// server id.
        /// </summary>
        static SetSyncRowResponse Match(List<SetSyncRowResponse> rows, Guid id, int serverId)
        {
            // A reply row without a positive server id never matches. E.g. a new row with Guid G
            // and server id 0 matches a reply with AppId "G" and ServerId 90; a row with server id
            // 55 matches ServerId 55 even without AppId.
            return rows?.FirstOrDefault(r => r.ServerId > 0
                && ((Guid.TryParse(r.AppId, out var appId) && appId == id) || (serverId > 0 && r.ServerId == serverId)));
        }

        static void Execute(string sql, params object[] args)
        {
            App.LocalDb.Execute(sql, args);
        }

        /// <summary>
        /// The workspace's names for customers, interventions, … (Settings.Terminology).
        /// </summary>
        async Task SyncTerminology()
        {
            try
            {
                // Fetched on every run with the same URL credentials.
                var response = await restClient.GetStringAsync(ApiURI.URL_BASE(CurrentAccount) + ApiURI.URL_GET_TERMINOLOGY(CurrentUserName, CurrentPassword));
                // An empty or "[]" answer keeps the terminology already saved.
                if (!string.IsNullOrWhiteSpace(response) && response.Trim() != "[]")
                {
                    Settings.Terminology = JsonConvert.DeserializeObject<TerminologyResponse>(response, App.DefaultDeserializeSettings);
                    Settings.LastSyncTerminology = ((long)DateTime.Now.ToUnixTimestamp()).ToString();
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and never stop the sync.
                StorageHelper.SaveLogToDevice("CRASH get-terminology:" + ex);
            }
        }

        /// <summary>
        /// Adds the user's APP_LAST_SYNCHRO_* rows the engines keep up to date.
        /// </summary>
        void CreateSyncSettings()
        {
            var userId = CurrentUser.Id;
            // Names of the settings the user already has, so only missing ones are added.
            var existing = App.LocalDb.Table<Setting>().Where(s => s.UserId == userId).ToList().Select(s => s.Name).ToList();
            foreach (var name in SyncSettingNames.Where(n => !existing.Contains(n)))
            {
                // "0" is the same never-synced value as Settings.LastSync.
                App.LocalDb.Insert(new Setting { Id = Guid.NewGuid(), Name = name, Value = "0", UserId = userId });
            }
        }

        static ISyncService ResolveEngine(Type type)
        {
            try
            {
                // An unregistered type throws InvalidOperationException, and a result that is not
                // an ISyncService gives null through as; either way the engine is skipped.
                return TinyIOC.Container.Resolve(type) as ISyncService;
            }
            catch (InvalidOperationException)
            {
                return null;
            }
        }

        /// <summary>
        /// Runs the work off the main thread; the overlay, toasts and callbacks happen on it.
        /// The task gives the work's result once it ended.
        /// </summary>
        Task<bool> RunInBackground(Func<Task<bool>> work, bool showAlert, Action onSuccess, Action<string> onError, bool showOverlay)
        {
            // Offline: no overlay, onError on the main thread, and false at once.
            if (!ConnectivityHelper.IsNetworkAvailable(showAlert))
            {
                OnMainThread(() => onError?.Invoke("alert_no_internt_message".GetValue()));
                return Task.FromResult(false);
            }
            var popup = showOverlay ? DependencyService.Get<IPopupService>() : null;
            popup?.ShowContent(new LoadingScreen { Message = "content_message_synchronizing".GetValue() }, true);
            // The work runs on a pool thread; the continuation turns its outcome into a bool
            // instead of rethrowing.
            return Task.Run(work).ContinueWith(task =>
            {
                // Only a run that completed with true counts; a cancelled run is not faulted, so
                // it gets the generic failure message.
                var ok = task.Status == TaskStatus.RanToCompletion && task.Result;
                // A fault reports its innermost exception's message; a plain false reports the
                // generic text.
                var error = task.IsFaulted ? task.Exception?.GetBaseException().Message : ok ? null : "alert_message_sync_failed".GetValue();
                if (task.IsFaulted)
                {
                    StorageHelper.SaveLogToDevice("CRASH sync:" + task.Exception);
                }
                // The UI work is posted, so the returned task can finish before these callbacks
                // run; an exception in a callback is logged instead of escaping.
                OnMainThread(() =>
                {
                    try
                    {
                        popup?.HideContent();
                        if (showOverlay)
                        {
                            // The toast shows only with the overlay.
                            UserDialogs.Instance.Toast(new ToastConfig(ok ? "alert_message_sync_completed".GetValue() : error));
                        }
                        if (ok)
                        {
                            onSuccess?.Invoke();
                        }
                        else
                        {
                            onError?.Invoke(error);
                        }
                    }
                    catch (Exception ex)
                    {
                        StorageHelper.SaveLogToDevice("CRASH App:" + ex.StackTrace);
                    }
                });
                return ok;
            });
        }

        /// <summary>
        /// Posts to the main thread; runs at once where Forms has no platform (a console host,
        /// where Device throws before posting anything).
        /// </summary>
        static void OnMainThread(Action action)
        {
            try
            {
                Device.BeginInvokeOnMainThread(action);
            }
            catch (InvalidOperationException)
            {
                action();
            }
        }
    }
}
