/*
 * Uploads the signed-in user's flagged invoices and invoice lines, then pulls the server's invoice
 * rows into the local database. SyncFromServer calls SyncToServer first, except on a first sync,
 * where the marker Settings.LastSyncInvoice is "0". It then downloads and hands the parsed groups
 * to DoSync. DoSync routes "inv" and "invl" rows to the two InsertOrUpdate methods, which queue
 * rows in the shared updateObjects and insertObjects lists. Those lists are written in two batches
 * at the end. The isSecondSync field decides whether existing rows are looked up at all, and the
 * marker moves forward only after an empty download or a stored one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Evrelor.Constants;
using Evrelor.Helpers;
using Evrelor.IServices;
using Evrelor.Models;
using Evrelor.Models.Response;
using Evrelor.Models.SetSync;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Extensions;
using static Evrelor.Constants.MessageKey;

namespace Evrelor.Services
{
    /// <summary>
    /// Invoices and quotes with their lines: what is flagged is sent to set-invoices (which
    /// answers with the server ids and numbers), then get-invoices brings the server's rows
    /// ("inv", "invl") changed since Settings.LastSyncInvoice.
    /// </summary>
    public class SyncInvoiceService : BaseService, ISyncInvoiceService
    {
        /// <summary>
        /// Filled by InsertOrUpdateInvoice and InsertOrUpdateInvoiceLine during one DoSync call and
        /// written in a batch at its end. DoSync clears both lists at its start, so rows left from
        /// a failed run are never written by the next one.
        /// </summary>
        private readonly List<object> updateObjects = new List<object>();
        private readonly List<object> insertObjects = new List<object>();
        /// <summary>
        /// Set by SyncFromServer just before the download. It is false on a first sync (marker
        /// "0"), and then the InsertOrUpdate methods skip the local lookup and queue every row as
        /// an insert.
        /// </summary>
        private bool isSecondSync;

        public async Task<bool> SyncFromServer(int method)
        {
            if (!Settings.LastSyncInvoice.Equals("0"))
            {
                // The returned bool is not checked, so a refused upload does not stop the
                // download; the unsent rows keep IsToSync and go with a later sync.
                await SyncToServer(method);
            }

            // Read while the marker still holds its old value; SetLastSyncInvoice overwrites it
            // only at the end.
            isSecondSync = !Settings.LastSyncInvoice.Equals("0");
            var result = await restClient.GetStringAsync(ApiURI.URL_BASE(CurrentAccount) + ApiURI.URL_GET_INVOICE(CurrentUserName, Settings.CurrentPassword, method, Settings.LastSyncInvoice));
            // An empty body or exactly "[]" means nothing to store, but control still reaches
            // SetLastSyncInvoice and the marker moves forward.
            if (!string.IsNullOrWhiteSpace(result) && !result.Equals("[]"))
            {
                StorageHelper.SaveLogToDevice("get-invoices response:" + result);
                // A false result returns before SetLastSyncInvoice, so the marker stays where it
                // was and the same changes are asked for again next time.
                if (!DoSync(SyncData.FromJson(result)))
                {
                    return false;
                }
            }
            SetLastSyncInvoice();
            return true;
        }

        private void SetLastSyncInvoice()
        {
            // The new marker is taken after the download has been stored. The cast to long drops
            // the fraction of a second, so a timestamp of 12.7 is saved as "12".
            Settings.LastSyncInvoice = ((long)DateTime.Now.ToUnixTimestamp()).ToString();
            // The marker is also copied into this user's APP_LAST_SYNCHRO_INVOICE row of the
            // Setting table, but only if that row already exists; none is created. The whole table
            // is loaded before the search.
            var currentSetting = App.LocalDb.Table<Setting>().ToList().Find(se => se.Name.Equals("APP_LAST_SYNCHRO_INVOICE") && se.UserId == CurrentUser.Id);
            if (currentSetting != null)
            {
                currentSetting.Value = Settings.LastSyncInvoice;
                App.LocalDb.Update(currentSetting);
            }
        }

        /// <summary>
        /// Queues every non-null row of every group, then writes the updates before the inserts.
        /// Row type codes other than "inv" and "invl" are skipped. Any exception, from parsing or
        /// from either batch write, rolls back, logs the stack trace and returns false.
        /// </summary>
        private bool DoSync(Dictionary<string, List<SyncData>> syncDatas)
        {
            try
            {
                updateObjects.Clear();
                insertObjects.Clear();
                foreach (var item in syncDatas)
                {
                    foreach (var data in item.Value.Where(d => d?.V != null))
                    {
                        switch (data.I)
                        {
                            case "inv":
                                InsertOrUpdateInvoice(data.V);
                                break;
                            case "invl":
                                InsertOrUpdateInvoiceLine(data.V);
                                break;
                            default: break;
                        }
                    }
                    // Sent once for each group of the response, after that group's rows are queued
                    // but before anything is written to the database.
                    MessagingCenter.Send<ISyncService, string>(this, DOWNLOAD_UPDATED, "INVOICE");
                }
                App.LocalDb.UpdateAll(updateObjects, true);
                // With "OR REPLACE", an inserted row whose key already exists replaces the stored
                // row instead of failing the batch.
                App.LocalDb.InsertAll(insertObjects, "OR REPLACE", true);
                return true;
            }
            catch (Exception ep)
            {
                App.LocalDb.Rollback();
                StorageHelper.SaveLogToDevice("CRASH get-invoices when process data:" + ep.StackTrace);
                return false;
            }
        }

        private void InsertOrUpdateInvoice(Dictionary<string, object> data)
        {
            // The loose dictionary is serialized and read back to get a typed InvoiceResponse.
            // Rows with no server id (0) are skipped.
            var response = JsonConvert.DeserializeObject<InvoiceResponse>(JsonConvert.SerializeObject(data), App.DefaultDeserializeSettings);
            if (response == null || response.ServerId == 0)
            {
                return;
            }
            // The lookup is by ServerId alone, across all users. A found row is reassigned to the
            // current user and queued for update; nothing is written here.
            var row = isSecondSync ? App.LocalDb.Table<Invoice>().FirstOrDefault(i => i.ServerId == response.ServerId) : null;
            if (row != null)
            {
                row.UpdateFromResponse(response);
                row.UserId = CurrentUser.Id;
                updateObjects.Add(row);
                return;
            }
            insertObjects.Add(new Invoice(response) { UserId = CurrentUser.Id });
        }

        private void InsertOrUpdateInvoiceLine(Dictionary<string, object> data)
        {
            // Same steps as InsertOrUpdateInvoice, for lines: a row with a ServerId of 0 is
            // skipped, and after a first sync an existing line with that ServerId is updated,
            // otherwise a new one is queued.
            var response = JsonConvert.DeserializeObject<InvoiceLineResponse>(JsonConvert.SerializeObject(data), App.DefaultDeserializeSettings);
            if (response == null || response.ServerId == 0)
            {
                return;
            }
            var row = isSecondSync ? App.LocalDb.Table<InvoiceLine>().FirstOrDefault(l => l.ServerId == response.ServerId) : null;
            if (row != null)
            {
                row.UpdateFromResponse(response);
                row.UserId = CurrentUser.Id;
                updateObjects.Add(row);
                return;
            }
            insertObjects.Add(new InvoiceLine(response) { UserId = CurrentUser.Id });
        }

        /// <summary>
        /// Sends the flagged invoices and lines; each keeps the server id (and an invoice its
        /// number) of the reply, and a new invoice's lines learn its server id.
        /// </summary>
        public async Task<bool> SyncToServer(int method)
        {
            var invoices = App.LocalDb.Table<Invoice>().Where(i => i.UserId == CurrentUser.Id && i.IsToSync).ToArray();
            var lines = App.LocalDb.Table<InvoiceLine>().Where(l => l.UserId == CurrentUser.Id && l.IsToSync).ToArray();
            // With nothing flagged, no request is made. If only one kind is flagged, both arrays
            // are still posted, one of them empty.
            if (invoices.Length == 0 && lines.Length == 0)
            {
                return true;
            }
            var @params = new JObject
            {
                new JProperty("invoices", JArray.FromObject(invoices).RemoveEmptyChildren(nameof(Invoice.IsToSync))),
                new JProperty("invoice_lines", JArray.FromObject(lines).RemoveEmptyChildren(nameof(InvoiceLine.IsToSync))),
                new JProperty("api_version", ApiURI.API_MOBILE_TO_SERVER_INVOICE_VERSION),
                new JProperty("appVersion", ApiURI.APP_VERSION),
            };
            var response = await restClient.PostAsync<JObject>(ApiURI.URL_BASE(CurrentAccount) + ApiURI.URL_SET_INVOICE(CurrentUserName, Settings.CurrentPassword, method), @params);
            var result = await response.Content.ReadAsStringAsync();
            // Both the posted body and the raw reply are written to the device log.
            StorageHelper.SaveLogToDevice("set-invoices content:" + @params.ToString());
            StorageHelper.SaveLogToDevice("set-invoices response:" + result);

            // A failing status code, an unreadable body or a Success other than "OK" returns false
            // with every row still flagged.
            var syncs = response.IsSuccessStatusCode ? JsonConvert.DeserializeObject<SetSyncInvoiceResponse>(result, App.DefaultDeserializeSettings) : null;
            if (syncs == null || syncs.Success != "OK")
            {
                return false;
            }
            foreach (var invoice in invoices)
            {
                // A row is found by its ServerId when it already has one, else by its Guid in
                // AppId. A missing reply row, or one with ServerId 0, leaves the old ServerId, yet
                // the invoice is still unflagged.
                var sync = Match(syncs.Invoices, invoice.Id, invoice.ServerId);
                invoice.ServerId = sync?.ServerId > 0 ? sync.ServerId : invoice.ServerId;
                // The returned Code must parse as an int: "42" gives 42, while "A42" or no reply
                // row keeps the old CodeId.
                invoice.CodeId = int.TryParse(sync?.Code, out var code) ? code : invoice.CodeId;
                invoice.IsToSync = false;
                App.LocalDb.Update(invoice);
                // Flagged lines of this invoice, matched by its Guid, take its server id in
                // memory. The loop below saves them, so the invoices must be handled first.
                foreach (var line in lines.Where(l => l.FkInvoiceAppliId == invoice.Id))
                {
                    line.FkInvoiceServerId = invoice.ServerId;
                }
            }
            foreach (var line in lines)
            {
                // Lines are matched in the same way as invoices and saved with the invoice server
                // id set above.
                var sync = Match(syncs.InvoiceLines, line.Id, line.ServerId);
                line.ServerId = sync?.ServerId > 0 ? sync.ServerId : line.ServerId;
                line.IsToSync = false;
                App.LocalDb.Update(line);
            }
            return true;
        }

        private static SetSyncRowResponse Match(List<SetSyncRowResponse> rows, Guid id, int serverId)
        {
            // Returns the first reply row that either matches a known ServerId greater than 0 or
            // has an AppId parsing to the local Guid; null when none does.
            return rows.FirstOrDefault(a => (serverId > 0 && a.ServerId == serverId) || (Guid.TryParse(a.AppId, out var g) && g == id));
        }
    }
}
