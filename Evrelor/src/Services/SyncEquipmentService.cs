/*
 * Synchronises equipment data between the device's SQLite database and the server, in both
 * directions. A download starts by uploading pending local equipment and unit-link changes when an
 * earlier sync exists. It then fetches changes made since the stored timestamp and sorts each
 * record by its type code into per-type handlers. The handlers fill two shared lists, one of
 * updates and one of inserts, which are written in bulk once every record is processed. The stored
 * timestamp advances only when this whole pass succeeds. A callback-based overload runs the same
 * download in the background and reports the outcome on the UI thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Acr.UserDialogs;
using Evrelor.Constants;
using Evrelor.Models;
using Evrelor.IServices;
using Evrelor.Models.Response;
using Evrelor.Models.SetSync;
using Evrelor.Views.Popups;
using SQLite;
using Xamarin.Forms;
using Xamarin.Forms.Extensions;
using Evrelor.Helpers;
using System.Linq.Expressions;

namespace Evrelor.Services
{
    /// <summary>
    /// Also registered as ISyncService, which is the sender type it uses when it posts download
    /// progress through MessagingCenter.
    /// </summary>
    public class SyncEquipmentService : BaseService, ISyncEquipmentService, ISyncService
    {
        /// <summary>
        /// Tableau des operations SQL de type Update
        /// </summary>
        private List<Object> updateObjects = new List<Object>();
        /// <summary>
        /// Tableau des operations SQL de type Insert
        /// </summary>
        private List<Object> insertObjects = new List<Object>();
        /// <summary>
        /// Set at the start of each download so SetLastSyncEquipmnet can report how many seconds
        /// the first full sync took.
        /// </summary>
        private DateTime timeStart;
        /// <summary>
        /// Counts the rows queued for insert in the current download. It is reset to 0 at the start
        /// and again when DoSync fails, and it is the figure reported after a first sync.
        /// </summary>
        private int totalRowInserted;
        /// <summary>
        /// Counts the rows queued for update in the current download. It is reset at the start but
        /// is not reported anywhere in this class.
        /// </summary>
        private int totalRowUpdated;

        /// <summary>
        /// Obttenir les données du serveur
        /// </summary>
        /// <returns>Vrai si la methode a pu traiter les données</returns>
        /// <param name="method">Methode de synchronisation: 1-complete, 2-incrimental</param>
        /// <param name="onSuccess">On success.</param>
        /// <param name="onError">On error.</param>
        /// <param name="showOverlay">Vrai si on affiche la boite de progression</param>
        public Task<bool> SyncFromServer(int method, Action onSuccess, Action<string> onError = null, bool showOverlay = false)
        {
            // The flag passed here is true only for an incremental sync (method 2). When no
            // network is available, the error callback runs on the main thread and no request is
            // made.
            if (!ConnectivityHelper.IsNetworkAvailable(method == 2))
            {
                Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                {
                    onError?.Invoke(TranslateExtension.GetValue("alert_no_internt_message"));
                });
                // The returned task is already complete, so callers learn about the failure only
                // through onError.
                return Task.FromResult(false);
            }
            if (showOverlay)
            {

                // The loading popup is shown before the background work starts. The continuation
                // below hides it again whatever the outcome.
                DependencyService.Get<IPopupService>().ShowContent(new LoadingScreen
                {
                    Message = TranslateExtension.GetValue("content_message_synchronizing"),

                });
            }

            // The download runs on a thread-pool thread so the caller is not blocked. Its outcome
            // is delivered only through the continuation, never through this method's return
            // value.
            Task.Run(async () =>
            {
                var result = await SyncFromServer(method);
                return result;
            }).ContinueWith(task =>
            {
                // Popup, toast and callback work must run on the UI thread, so the whole
                // continuation body is marshalled there.
                Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                {
                    try
                    {
                        if (showOverlay)
                        {
                            DependencyService.Get<IPopupService>().HideContent();
                        }

                        // A completed task with a false result means the server data could not be
                        // applied, as when DoSync caught an exception. A cancelled task matches
                        // neither branch and triggers no callback.
                        if (task.Status == TaskStatus.RanToCompletion)
                        {
                            if (task.Result)
                            {
                                if (showOverlay)
                                {
                                    UserDialogs.Instance.Toast(new ToastConfig(TranslateExtension.GetValue("alert_message_sync_completed")));
                                }
                                onSuccess?.Invoke();
                            }
                            else
                            {
                                if (showOverlay)
                                {
                                    UserDialogs.Instance.Toast(new ToastConfig(TranslateExtension.GetValue("alert_message_sync_failed")));
                                }
                                onError?.Invoke(TranslateExtension.GetValue("alert_message_sync_failed"));


                            }
                        }
                        else if (task.IsFaulted)
                        {

                            // The inner base exception gives the original message instead of the
                            // AggregateException wrapper. If no message is available, neither a
                            // toast nor onError is produced.
                            var error = task.Exception?.GetBaseException().Message;
                            if (error != null)
                            {
                                if (showOverlay)
                                {
                                    UserDialogs.Instance.Toast(new ToastConfig(error));
                                }
                                onError?.Invoke(error);
                            }
                        }
                    }
                    catch (Exception)
                    {

                    }


                });


            });

            // Returns true as soon as the background work is scheduled, before any data is
            // fetched. Success or failure is known only through onSuccess and onError.
            return Task.FromResult(true);

        }

        /// <summary>
        /// Written by DoSync before records are dispatched and read by every handler. When false,
        /// the handlers skip the lookup for existing rows and queue every record as an insert.
        /// </summary>
        private bool isSecondSync;

        /// <summary>
        /// Obttenir les données du serveur à synchroniser
        /// </summary>
        /// <returns>En vrai si on a recu des données à synchroniser</returns>
        /// <param name="method">1-Fullsync et 2- Incremental</param>
        public async Task<bool> SyncFromServer(int method)
        {
            // Resets the timing and counters shared with DoSync and SetLastSyncEquipmnet. Those
            // fields are instance state, so overlapping calls on one instance would share them.
            timeStart = DateTime.Now;
            totalRowInserted = 0;
            totalRowUpdated = 0;

            //on fait un sync to server avant si on recommence une synchronisation
            if (!Settings.LastSyncEquipment.Equals("0"))
            {
                // "0" marks a user who has never synced equipment. Otherwise pending local changes
                // are pushed first, and the download continues whatever SyncToServer returns.
                await SyncToServer(method);
            }

            // The request carries the account base URL, the credentials, the sync method and the
            // last sync timestamp, so the server can limit its answer to changes since then.
            var url = ApiURI.URL_BASE(CurrentAccount) + ApiURI.URL_GET_EQUIPMENT(CurrentUserName, Settings.CurrentPassword, method, Settings.LastSyncEquipment);

            var result = await restClient.GetStringAsync(url);
            var ok = true;
            // An empty body or an empty JSON array means there is nothing to apply. The timestamp
            // is still advanced so the next incremental request starts from now.
            if (!string.IsNullOrWhiteSpace(result) && !result.Equals("[]"))
            {
                // The full response is written to the device log before processing, so it remains
                // available even if processing fails.
                StorageHelper.SaveLogToDevice("get-equipements response:" + result);
                ok = await ProcessData(result);
            }
            else
            {
                SetLastSyncEquipmnet();
            }



            return ok;

        }

        private async Task<bool> ProcessData(string response)
        {
            // The response is parsed into lists of SyncData grouped under string keys. A null
            // result means the body could not be turned into that shape, and false is returned
            // with the timestamp left unchanged.
            Dictionary<string, List<SyncData>> responseData = SyncData.FromJson(response);
            if (responseData != null)
            {
                var ok = await DoSync(responseData);
                if (ok)
                {

                    // The timestamp moves forward only after every record has been written. A
                    // failed pass keeps the old timestamp, so the next request asks again for the
                    // same range.
                    SetLastSyncEquipmnet();

                }
                return ok;
            }
            return false;
        }

        /// <summary>
        /// Records the current time as the new sync point, both in Settings and in the user's
        /// APP_LAST_SYNCHRO_EQUIPMENT row.
        /// </summary>
        private void SetLastSyncEquipmnet()
        {
            //si c'est la premiere synchronisation
            if (Settings.LastSyncEquipment.Equals("0"))
            {
                // Still tests the old value, because this check runs before the timestamp is
                // overwritten below. That makes it true only on the first successful sync, which
                // is when the insert count and elapsed seconds are reported.
                Settings.SendSyncTime("Equipement", totalRowInserted, DateTime.Now.Subtract(timeStart).TotalSeconds);

            }

            // Stored as whole seconds since the Unix epoch in string form. This same value decides
            // whether later syncs are incremental and is sent in the next download URL.
            Settings.LastSyncEquipment = ((long)DateTime.Now.AddHours(0).ToUnixTimestamp()).ToString();

            // The whole Setting table is loaded and filtered in memory. If the current user has no
            // such row, only Settings is updated and no row is created.
            var lastOppo = App.LocalDb.Table<Setting>().ToList().Find(se => se.Name.Equals("APP_LAST_SYNCHRO_EQUIPMENT") && se.UserId == Settings.CurrentUser.Id);
            if (lastOppo != null)
            {
                lastOppo.Value = Settings.LastSyncEquipment;
                App.LocalDb.Update(lastOppo);
            }
        }

        /// <summary>
        /// Faire la synchronisation avec les données fournies par le serveur
        /// </summary>
        /// <returns>Vrai si l'operation reussie</returns>
        /// <param name="syncDatas">Donnees à synchroniser</param>
        private async Task<bool> DoSync(Dictionary<string, List<SyncData>> syncDatas)
        {
            try
            {
                // The buffers are instance fields shared with the handlers. Clearing them here
                // drops anything left over from an earlier failed pass.
                updateObjects.Clear();
                insertObjects.Clear();

                // Fixed once per pass from the stored timestamp, before any record is handled.
                isSecondSync = !Settings.LastSyncEquipment.Equals("0");


                foreach (KeyValuePair<string, List<SyncData>> entry in syncDatas)
                {
                    foreach (var item in entry.Value)
                    {
                        if (item != null)
                        {
                            // A record without V has no fields to deserialize, so it is skipped
                            // rather than passed to a handler.
                            if (item.V == null)
                            {
                                continue;
                            }

                            switch (item.I)
                            {
                                case "equ":
                                    InsertOrUpdateEquipment(item.V);
                                    break;
                                case "equc":
                                    InsertOrUpdateEquipmentCategory(item.V);
                                    break;
                                case "ga":
                                    InsertOrUpdateGamme(item.V);
                                    break;
                                case "leg":
                                    InsertOrUpdateLinkEquipmentGamme(item.V);
                                    break;
                                case "med":
                                    InsertOrUpdateMedia(item.V);
                                    break;
                                case "medl":
                                    InsertOrUpdateMediaLink(item.V);
                                    break;
                            }

                        }
                    }
                    // One progress message is sent after each group of records, not after each
                    // record.
                    MessagingCenter.Send<ISyncService, string>(this, MessageKey.DOWNLOAD_UPDATED, "EQIPEMENT");
                }


                // Nothing is written while records are handled. A handler exception therefore
                // reaches the catch below before any buffered row is stored. Updates are applied
                // before inserts.
                if (updateObjects.Count > 0)
                {
                    App.LocalDb.UpdateAll(updateObjects);
                }
                if (insertObjects.Count > 0)
                {
                    // INSERT OR REPLACE overwrites a row that already has the same key. This is
                    // what lets a first sync, which never looks up existing rows, be run again
                    // without clashing on duplicate keys.
                    App.LocalDb.InsertAll(insertObjects, "OR REPLACE");
                }



                updateObjects.Clear();
                insertObjects.Clear();



                return true;
            }
            catch (Exception ex)
            {
                // Any exception aborts the pass. The insert count is zeroed so a later timing
                // report does not count rows from this attempt, and only the stack trace is
                // logged.
                App.LocalDb.Rollback();
                totalRowInserted = 0;
                StorageHelper.SaveLogToDevice("CRASH get-equipements when process ata:" + ex.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// Queues a Media row from one server record. Every handler below follows the same shape:
        /// deserialize, skip records with no identity, update the existing row on incremental
        /// syncs, and otherwise insert.
        /// </summary>
        private void InsertOrUpdateMedia(Dictionary<string, object> data)
        {
            MediaResponse result;
            try
            {
                // The dictionary is serialized back to JSON and deserialized into the typed
                // response, so the app's default settings handle property mapping and conversion.
                result = JsonConvert.DeserializeObject<MediaResponse>(JsonConvert.SerializeObject(data), App.DefaultDeserializeSettings);

                // A record whose ServerId is 0 has no server identity to match or store, so it is
                // dropped without counting.
                if (result == null || result.ServerId == 0)
                {
                    return;
                }

                if (isSecondSync)
                {
                    // Each record costs one database query on incremental syncs. Only the first
                    // row with a matching ServerId is updated.
                    Media objectToUpdate = App.LocalDb.Table<Media>().FirstOrDefault(adr => adr.ServerId == result.ServerId);
                    if (objectToUpdate != null)
                    {
                        objectToUpdate.UpdateFromResponse(result);
                        objectToUpdate.UserId = CurrentUser.Id;
                        // A media row that names a file but has no local storage path is flagged
                        // with IsToSync. A row that already has a storage path keeps its current
                        // flag.
                        if (string.IsNullOrEmpty(objectToUpdate.FilePathStorage) && !string.IsNullOrEmpty(objectToUpdate.FileName))
                        {
                            objectToUpdate.IsToSync = true;
                        }
                        updateObjects.Add(objectToUpdate);
                        totalRowUpdated++;
                        return;
                    }
                }
                // Reached on a first sync, or on an incremental sync when no local row carries
                // this ServerId yet.
                Media objectToInsert = new Media(result)
                {
                    UserId = CurrentUser.Id,
                };
                if (string.IsNullOrEmpty(objectToInsert.FilePathStorage) && !string.IsNullOrEmpty(objectToInsert.FileName))
                {
                    objectToInsert.IsToSync = true;
                }
                insertObjects.Add(objectToInsert);
                totalRowInserted++;
            }
            catch (Exception ex)
            {
                // Wrapping the error into a new Exception lets it reach DoSync's catch, which
                // rolls back and fails the whole pass.
                throw new Exception("Deserialize Media Equipment failed: " + ex);
            }
        }

        /// <summary>
        /// Queues a MediaLink row and sets its IsInSync flag from the state of the Media row it
        /// points to.
        /// </summary>
        private void InsertOrUpdateMediaLink(Dictionary<string, object> data)
        {

            MediaLinkResponse result;

            try
            {
                result = JsonConvert.DeserializeObject<MediaLinkResponse>(JsonConvert.SerializeObject(data), App.DefaultDeserializeSettings);

                if (result == null || result.ServerId == 0)
                {
                    return;
                }

                if (isSecondSync)
                {
                    MediaLink objectToUpdate = App.LocalDb.Table<MediaLink>().FirstOrDefault(adr => adr.ServerId == result.ServerId);

                    if (objectToUpdate != null)
                    {
                        objectToUpdate.UpdateFromResponse(result);

                        // Searches the current user's active media for the one this link refers
                        // to. A media row matches either by server id, when the link has a
                        // positive FkMediaServerId and a non-empty FkMediaAppliId, or by local
                        // Guid, when FkMediaAppliId equals the media Id.
                        Media media = App.LocalDb.Table<Media>().ToList().FindAll(me => me.UserId == CurrentUser.Id &&
                                ((objectToUpdate.FkMediaServerId > 0 && (!objectToUpdate.FkMediaAppliId.Equals(Guid.Empty) && objectToUpdate.FkMediaServerId == me.ServerId) || objectToUpdate.FkMediaAppliId.Equals(me.Id)) && me.IsActif == 1)).FirstOrDefault();

                        if (media != null)
                        {
                            // A linked media row that is flagged IsToSync and has no storage path
                            // yet marks this link IsInSync. Otherwise the flag keeps whatever
                            // UpdateFromResponse set.
                            if (media.IsToSync && string.IsNullOrEmpty(media.FilePathStorage))
                            {
                                objectToUpdate.IsInSync = true;
                            }
                        }

                        objectToUpdate.UserId = CurrentUser.Id;
                        updateObjects.Add(objectToUpdate);
                        totalRowUpdated++;
                        return;
                    }
                }

                {
                    // A new link carries no local media Guid, so the linked media row below is
                    // matched by server id only.
                    MediaLink objectToInsert = new MediaLink(result)
                    {
                        UserId = CurrentUser.Id
                    };



                    // Only an active media row of the current user with the same positive server
                    // id is matched. A FkMediaServerId of 0 never matches.
                    Media media = App.LocalDb.Table<Media>().ToList().FindAll(me => me.UserId == CurrentUser.Id &&
                        (objectToInsert.FkMediaServerId > 0 && objectToInsert.FkMediaServerId == me.ServerId && me.IsActif == 1)).FirstOrDefault();

                    if (media != null)
                    {
                        if (media.IsToSync && string.IsNullOrEmpty(media.FilePathStorage))
                        {
                            objectToInsert.IsInSync = true;
                        }
                    }

                    insertObjects.Add(objectToInsert);
                }

                // Reached only by the insert path, because the update path returns earlier.
                totalRowInserted++;
            }
            catch (Exception ex)
            {
                throw new Exception("Deserialize MediaLink Equipment failed: " + ex);
            }

        }

        /// <summary>
        /// Queues a Gamme row keyed by ServerId.
        /// </summary>
        private void InsertOrUpdateGamme(Dictionary<string, object> data)
        {
            GammeResponse result;
            try
            {
                result = JsonConvert.DeserializeObject<GammeResponse>(JsonConvert.SerializeObject(data), App.DefaultDeserializeSettings);

                if (result == null || result.ServerId == 0)
                {
                    return;
                }

                if (isSecondSync)
                {
                    Gamme objectToUpdate = App.LocalDb.Table<Gamme>().FirstOrDefault(iv => iv.ServerId == result.ServerId);
                    if (objectToUpdate != null)
                    {
                        objectToUpdate.UpdateFromResponse(result);
                        objectToUpdate.UserId = CurrentUser.Id;
                        updateObjects.Add(objectToUpdate);
                        totalRowUpdated++;
                        return;
                    }
                }

                Gamme objectToInsert = new Gamme(result)
                {
                    UserId = CurrentUser.Id,
                };
                insertObjects.Add(objectToInsert);
                totalRowInserted++;
            }
            catch (Exception ex)
            {
                throw new Exception("Insert Equiment Category failed: " + ex);
            }
        }

        /// <summary>
        /// Link rows are identified by the pair of equipment and gamme server ids rather than by
        /// their own ServerId.
        /// </summary>
        private void InsertOrUpdateLinkEquipmentGamme(Dictionary<string, object> data)
        {
            LinkEquipmentGammeResponse result;
            try
            {
                result = JsonConvert.DeserializeObject<LinkEquipmentGammeResponse>(JsonConvert.SerializeObject(data), App.DefaultDeserializeSettings);

                // Only a zero FkEquipmentId causes the record to be skipped. A zero FKGammeId is
                // still stored.
                if (result == null || result.FkEquipmentId == 0)
                {
                    return;
                }

                if (isSecondSync)
                {
                    // The existing link must match both foreign keys. A record whose pair is not
                    // found locally is inserted as a new link.
                    LinkEquipmentGamme objectToUpdate = App.LocalDb.Table<LinkEquipmentGamme>().FirstOrDefault(iv => iv.FkEquipmentId == result.FkEquipmentId && iv.FKGammeId == result.FKGammeId);
                    if (objectToUpdate != null)
                    {
                        objectToUpdate.UpdateFromResponse(result);
                        objectToUpdate.UserId = CurrentUser.Id;
                        updateObjects.Add(objectToUpdate);
                        totalRowUpdated++;
                        return;
                    }
                }

                LinkEquipmentGamme objectToInsert = new LinkEquipmentGamme(result)
                {
                    UserId = CurrentUser.Id,
                };
                insertObjects.Add(objectToInsert);
                totalRowInserted++;
            }
            catch (Exception ex)
            {
                throw new Exception("Insert Equiment Category failed: " + ex);
            }
        }

        /// <summary>
        /// Queues an EquipmentCategory row keyed by ServerId.
        /// </summary>
        private void InsertOrUpdateEquipmentCategory(Dictionary<string, object> data)
        {
            EquipmentCategoryResponse result;
            try
            {
                result = JsonConvert.DeserializeObject<EquipmentCategoryResponse>(JsonConvert.SerializeObject(data), App.DefaultDeserializeSettings);

                if (result == null || result.ServerId == 0)
                {
                    return;
                }

                if (isSecondSync)
                {
                    EquipmentCategory objectToUpdate = App.LocalDb.Table<EquipmentCategory>().FirstOrDefault(iv => iv.ServerId == result.ServerId);

                    if (objectToUpdate != null)
                    {
                        objectToUpdate.UpdateFromResponse(result);
                        objectToUpdate.UserId = CurrentUser.Id;
                        updateObjects.Add(objectToUpdate);
                        totalRowUpdated++;
                        return;
                    }
                }

                EquipmentCategory objectToInsert = new EquipmentCategory(result)
                {
                    UserId = CurrentUser.Id,
                };

                insertObjects.Add(objectToInsert);
                totalRowInserted++;
            }
            catch (Exception ex)
            {
                throw new Exception("Insert Equiment Category failed: " + ex);
            }
        }

        /// <summary>
        /// Queues an Equipment row. It is the only handler that also stamps the user's account id.
        /// </summary>
        private void InsertOrUpdateEquipment(Dictionary<string, object> data)
        {
            Evrelor.Models.Response.EquipmentResponse result;
            try
            {
                result = JsonConvert.DeserializeObject<Evrelor.Models.Response.EquipmentResponse>(JsonConvert.SerializeObject(data), App.DefaultDeserializeSettings);

                if (result == null || result.ServerId == 0)
                {
                    return;
                }

                if (isSecondSync)
                {
                    Equipment objectToUpdate = App.LocalDb.Table<Equipment>().FirstOrDefault(iv => iv.ServerId == result.ServerId);
                    if (objectToUpdate != null)
                    {
                        objectToUpdate.UpdateFromResponse(result);
                        objectToUpdate.UserId = CurrentUser.Id;
                        updateObjects.Add(objectToUpdate);
                        totalRowUpdated++;
                        return;
                    }
                }

                // AccountId is set only on insert. An updated row keeps the account id it already
                // had.
                Equipment objectToInsert = new Equipment(result)
                {
                    UserId = CurrentUser.Id,
                    AccountId = CurrentUser.FkAccountId
                };
                insertObjects.Add(objectToInsert);
                totalRowInserted++;
            }
            catch (Exception ex)
            {
                throw new Exception("Insert equipment failed: " + ex);
            }
        }

        /// <summary>
        /// Queues a Unite row keyed by ServerId. None of the switch codes in DoSync dispatch to it.
        /// </summary>
        private void InsertOrUpdateUnite(Dictionary<string, object> data)
        {
            UniteResponse result;

            try
            {
                result = JsonConvert.DeserializeObject<UniteResponse>(JsonConvert.SerializeObject(data), App.DefaultDeserializeSettings);

                if (result == null || result.ServerId == 0)
                {
                    return;
                }

                if (isSecondSync)
                {
                    Unite objectToUpdate = App.LocalDb.Table<Unite>().FirstOrDefault(adr => adr.ServerId == result.ServerId);
                    if (objectToUpdate != null)
                    {
                        objectToUpdate.UpdateFromResponse(result);
                        objectToUpdate.UserId = CurrentUser.Id;

                        updateObjects.Add(objectToUpdate);
                        totalRowUpdated++;
                        return;
                    }
                }
                Unite objectToInsert = new Unite(result)
                {
                    UserId = CurrentUser.Id,
                };
                insertObjects.Add(objectToInsert);
                totalRowInserted++;
            }
            catch (Exception ex)
            {
                throw new Exception("Deserialize Unite failed: " + ex);
            }
        }

        /// <summary>
        /// Queues a UniteItem row keyed by ServerId.
        /// </summary>
        private void InsertOrUpdateUniteItem(Dictionary<string, object> data)
        {
            UniteItemResponse result;

            try
            {
                result = JsonConvert.DeserializeObject<UniteItemResponse>(JsonConvert.SerializeObject(data), App.DefaultDeserializeSettings);

                if (result == null || result.ServerId == 0)
                {
                    return;
                }

                if (isSecondSync)
                {
                    UniteItem objectToUpdate = App.LocalDb.Table<UniteItem>().FirstOrDefault(adr => adr.ServerId == result.ServerId);
                    if (objectToUpdate != null)
                    {
                        objectToUpdate.UpdateFromResponse(result);
                        objectToUpdate.UserId = CurrentUser.Id;
                        updateObjects.Add(objectToUpdate);
                        totalRowUpdated++;
                        return;
                    }
                }
                UniteItem objectToInsert = new UniteItem(result)
                {
                    UserId = CurrentUser.Id
                };
                insertObjects.Add(objectToInsert);
                totalRowInserted++;
            }
            catch (Exception ex)
            {
                throw new Exception("Deserialize UniteItem failed: " + ex);
            }
        }

        /// <summary>
        /// Queues a UniteLink row keyed by ServerId.
        /// </summary>
        private void InsertOrUpdateUniteLink(Dictionary<string, object> data)
        {
            UniteLinkResponse result;

            try
            {
                result = JsonConvert.DeserializeObject<UniteLinkResponse>(JsonConvert.SerializeObject(data), App.DefaultDeserializeSettings);

                if (result == null || result.ServerId == 0)
                {
                    return;
                }

                if (isSecondSync)
                {
                    UniteLink objectToUpdate = App.LocalDb.Table<UniteLink>().FirstOrDefault(adr => adr.ServerId == result.ServerId);
                    if (objectToUpdate != null)
                    {
                        objectToUpdate.UpdateFromResponse(result);
                        objectToUpdate.UserId = CurrentUser.Id;
                        updateObjects.Add(objectToUpdate);
                        totalRowUpdated++;
                        return;
                    }
                }
                UniteLink objectToInsert = new UniteLink(result)
                {
                    UserId = CurrentUser.Id
                };
                insertObjects.Add(objectToInsert);
                totalRowInserted++;
            }
            catch (Exception ex)
            {
                throw new Exception("Deserialize UniteLink failed: " + ex);
            }
        }

        /// <summary>
        /// Envoi les données à synchroniser vers le serveur
        /// </summary>
        /// <returns>Vrai si la méthode reussie</returns>
        public async Task<bool> SyncToServer(int method)
        {
            // Collects all of the current user's rows flagged IsToSync, posts them in one request
            // and then records the server's answer locally.
            try
            {
                Equipment[] equipementsToSync = App.LocalDb
                                        .Table<Equipment>()
                                        .Where(inv => inv.UserId == CurrentUser.Id && inv.IsToSync == true)
                              .ToArray();

                LinkInterventionEquipment[] linkequipementsToSync = App.LocalDb
                                        .Table<LinkInterventionEquipment>()
                                        .Where(lie => lie.UserId == CurrentUser.Id && lie.IsToSync == true)
                              .ToArray();

                // Only flagged unit links that have a value and belong to an equipment table are
                // sent. Their UniteValue is rewritten in memory before serialization.
                UniteLink[] unitesLinkToSync = App.LocalDb.Table<UniteLink>().Where(unl => unl.UserId == CurrentUser.Id && unl.UniteValue != null && (unl.LinkTableName == "equipement" || unl.LinkTableName == "org_equipement") && unl.IsToSync == true).ToArray();
                foreach (var unite in unitesLinkToSync)
                {
                    // Converts the display value into server item ids. For a single value "Red"
                    // whose UniteItem has ServerId 12, the result is "12". A value with no
                    // matching item is sent unchanged.
                    var temp = unite.UniteValue;
                    string res = "";
                    if (temp.Contains(";"))
                    {
                        //des sousunites ou des items multiple choix
                        var arr = temp.Split(';');
                        var j = 0;
                        foreach (var item in arr)
                        {
                            int dummy;
                            if (int.TryParse(item, out dummy))
                            {
                                // When a part parses as an integer, the value is taken to hold ids
                                // already, and the whole original string is sent with commas
                                // instead of semicolons. For example "3;5" becomes "3,5".
                                res = temp.Replace(';', ',');
                                break;
                            }
                            var temp1 = item.Trim();
                            // Each part is trimmed and looked up among the items of the same unit.
                            // For "Red; Blue" with items 12 and 15 the value becomes "12,15", and
                            // parts with no matching item are left out.
                            var item2 = App.LocalDb.Table<UniteItem>().FirstOrDefault(e => e.Value == temp1 && e.UniteServerId == unite.FkUniteServerId);
                            if (item2 != null)
                            {
                                if (j > 0)
                                {
                                    res += ",";
                                }
                                res += item2.ServerId;
                                j++;
                            }
                        }
                    }
                    else
                    {
                        //si item unique
                        var dummy = int.TryParse(temp, out int n);

                        var item = App.LocalDb.Table<UniteItem>().FirstOrDefault(e => e.Value == temp && e.UniteServerId == unite.FkUniteServerId);
                        if (item != null)
                        {
                            res += item.ServerId;
                        }
                        else
                        {
                            res = temp;
                        }

                    }
                    // The in-memory entity is changed so the serialized payload carries the ids.
                    // These changes are not written back to the local database here.
                    unite.UniteValue = res;
                }



                JObject data = new JObject();
                if (equipementsToSync.Length > 0)
                {
                    // Empty children are removed from the JSON, using the PropertyIgnore of the
                    // first equipment for the whole array.
                    data.Add(new JProperty("equipements", JArray.FromObject(equipementsToSync).RemoveEmptyChildren(equipementsToSync.FirstOrDefault()?.PropertyIgnore)));
                }


                if (unitesLinkToSync.Length > 0)
                {
                    data.Add(new JProperty("unite_links", JArray.FromObject(unitesLinkToSync).RemoveEmptyChildren()));
                }

                // The version fields are added after this check, so they are only sent along with
                // real data and never trigger a request by themselves.
                if (data.Count > 0)
                {

                    data.Add(new JProperty("api_version", ApiURI.API_MOBILE_TO_SERVER_EQUIPMENT_VERSION));
                    data.Add(new JProperty("appVersion", ApiURI.APP_VERSION));

                    var response = await restClient.PostAsync<JObject>(
                        ApiURI.URL_BASE(CurrentAccount) + ApiURI.URL_SET_EQUIPMENT(CurrentUserName, Settings.CurrentPassword, method),
                        data);

                    var responseText = await response.Content.ReadAsStringAsync();

                    // The payload and the raw response are both logged whatever the HTTP status.
                    StorageHelper.SaveLogToDevice("set-equipement content:" + data.ToString());
                    StorageHelper.SaveLogToDevice("set-equipement response:" + responseText);

                    if (response.IsSuccessStatusCode)
                    {
                        SetSyncEquipment setSync = JsonConvert.DeserializeObject<SetSyncEquipment>(responseText, App.DefaultDeserializeSettings);

                        if (setSync != null)
                        {
                            // The local rows are changed only when the body deserializes and
                            // reports "OK". Any other answer leaves every row flagged for the next
                            // attempt.
                            if (setSync.Success.Equals("OK"))
                            {
                                foreach (Equipment inv in equipementsToSync)
                                {
                                    // A response entry matches a local equipment either by a
                                    // positive ServerId or by an AppId that parses to a Guid equal
                                    // to the local Id. The second case covers rows the server has
                                    // just created.
                                    Evrelor.Models.SetSync.EquipmentResponse result = setSync.Equipements.FirstOrDefault(c => ((c.ServerId > 0 && c.ServerId == inv.ServerId)
                                        || ((Guid.TryParse(c.AppId, out Guid localid)) && inv.Id.Equals(localid))));

                                    if (result != null && result.ServerId > 0)
                                    {

                                        // A copy is taken before the delete so that every field
                                        // survives. The row is then re-inserted with the server's
                                        // ServerId and CodeId instead of being updated in place.
                                        Equipment invUpdated = inv.DeepCopy<Equipment>();

                                        App.LocalDb.Delete(inv);

                                        invUpdated.ServerId = result.ServerId;
                                        invUpdated.CodeId = result.CodeId;
                                        invUpdated.IsToSync = false;


                                        App.LocalDb.Insert(invUpdated);


                                        //mettre a jour les logs et les media 
                                        MediaLink[] logs = App.LocalDb.Table<MediaLink>().Where(mdl => !mdl.FkColumnAppliId.Equals(Guid.Empty) && mdl.FkColumnAppliId.Equals(inv.Id)).ToArray();
                                        if (logs != null)
                                        {
                                            foreach (var item in logs)
                                            {
                                                item.FkColumnServerId = result.ServerId;
                                                App.LocalDb.Update(item);
                                            }
                                        }


                                        //mettre a jour les liens au interventions                      
                                        foreach (LinkInterventionEquipment lkiinv in App.LocalDb.Table<LinkInterventionEquipment>().Where(linkP => linkP.FkEquipmentAppliId == inv.Id).ToList())
                                        {
                                            lkiinv.FkEquipmentServerId = result.ServerId;
                                            App.LocalDb.Update(lkiinv);
                                        }

                                        //mettre a jour les issues  
                                        foreach (LinkIssueEquipment lkiequip in App.LocalDb.Table<LinkIssueEquipment>().Where(linkP => linkP.FkEquipmentAppliId == inv.Id).ToList())
                                        {
                                            lkiequip.FkEquipmentServerId = result.ServerId;
                                            App.LocalDb.Update(lkiequip);
                                        }


                                    }
                                    else
                                    {
                                        // The row is no longer flagged when the server returns no
                                        // entry or a zero ServerId for it, so it is not sent again
                                        // on its own.
                                        inv.IsToSync = false;
                                        App.LocalDb.Update(inv);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            // true is returned on every path. Exceptions from the queries, the request or the
            // local writes are caught and discarded, so they do not stop the download that follows
            // in SyncFromServer.
            return await Task.FromResult(true);
        }
    }
}
