using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Evrelor.Constants;
using Evrelor.Helpers;
using Evrelor.IServices;
using Evrelor.Models;
using Evrelor.Models.Response;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xamarin.Forms.Extensions;

namespace Evrelor.Services
{
    /// <summary>
    /// The signed-in user's interventions and the unassigned ones from the local database, with
    /// their customer, address, group and files filled in; the group history and taking an
    /// unassigned one go through the server.
    /// An intervention's day is its done day once done, else its planned day (as the calendar
    /// shows it); "late" means not done and planned before today.
    /// </summary>
    public class InterventionService : BaseService, IInterventionService
    {
        public InterventionService()
        {
        }

        /// <summary>
        /// The interventions assigned to the user on that day, by start hour. With showNotDone,
        /// today's list also holds the late ones, first. limit 0 = all.
        /// </summary>
        public Task<List<Intervention>> GetInterventions(DateTime day, bool showNotDone, int limit)
        {
            var date = day.Date;
            var carryLate = showNotDone && date == DateTime.Today;
            var list = Assigned()
                .Where(i => Covers(i, date, date) || (carryLate && IsLate(i)))
                .OrderBy(i => IsLate(i) && !Covers(i, date, date) ? 0 : 1)
                .ThenBy(i => Start(i))
                .ThenBy(i => i.PlanningHourStart)
                .ToList();
            return Task.FromResult(Fill(Take(list, limit)));
        }

        /// <summary>
        /// The interventions assigned to the user whose day falls between start and end.
        /// </summary>
        public Task<List<Intervention>> GetInterventionsByWeek(DateTime start, DateTime end, bool showNotDone, int limit)
        {
            var list = Assigned()
                .Where(i => Covers(i, start.Date, end.Date))
                .OrderBy(i => Start(i))
                .ThenBy(i => i.PlanningHourStart)
                .ToList();
            return Task.FromResult(Fill(Take(list, limit)));
        }

        /// <summary>
        /// The user's interventions whose number, title, customer or address contains the key
        /// (case and accents ignored), latest first; nothing for a blank key.
        /// </summary>
        public Task<List<Intervention>> SearchInterventions(string searchKey, bool showNotDone, int limit)
        {
            if (string.IsNullOrWhiteSpace(searchKey))
            {
                return Task.FromResult(new List<Intervention>());
            }
            var key = searchKey.Trim();
            var list = Fill(Assigned())
                .Where(i => i.Code.ToString().Contains(key)
                    || (i.Nom?.UnSignContains(key) ?? false)
                    || (i.Client?.Title?.UnSignContains(key) ?? false)
                    || (i.Address?.FullAddress?.UnSignContains(key) ?? false))
                .OrderByDescending(i => Start(i))
                .ToList();
            return Task.FromResult(Take(list, limit));
        }

        /// <summary>
        /// One of the user's interventions (assigned or not) with its relations; null if none.
        /// </summary>
        public Task<Intervention> GetIntervention(Guid id)
        {
            var userId = CurrentUser.Id;
            var intervention = App.LocalDb.Table<Intervention>().FirstOrDefault(i => i.Id == id && i.UserId == userId);
            return Task.FromResult(intervention == null ? null : FillDetail(Fill(new List<Intervention> { intervention })[0]));
        }

        /// <summary>
        /// Sets the intervention's active custom field values (with their field, in field order),
        /// linked equipment and products; gives the same object.
        /// </summary>
        Intervention FillDetail(Intervention i)
        {
            var userId = CurrentUser.Id;
            var unites = App.LocalDb.Table<Unite>().Where(u => u.UserId == userId).ToList();
            i.UniteLinks = App.LocalDb.Table<UniteLink>().Where(l => l.UserId == userId && l.IsActif == 1 && l.LinkTableName == "intervention").ToList()
                .Where(l => (i.ServerId > 0 && l.FkLinkServerId == i.ServerId) || l.FkLinkAppliId == i.Id)
                .Select(l =>
                {
                    l.Unite = unites.FirstOrDefault(u => u.ServerId == l.FkUniteServerId);
                    return l;
                })
                .OrderBy(l => l.Unite?.Position ?? int.MaxValue)
                .ToList();
            var equipments = App.LocalDb.Table<Equipment>().Where(e => e.UserId == userId).ToList();
            i.LinkInterventionEquipments = App.LocalDb.Table<LinkInterventionEquipment>().Where(l => l.UserId == userId && l.IsActif == 1).ToList()
                .Where(l => (i.ServerId > 0 && l.FkInterventionServerId == i.ServerId) || l.FkInterventionAppliId == i.Id)
                .Select(l =>
                {
                    l.Equipment = equipments.FirstOrDefault(e => l.FkEquipmentServerId > 0 ? e.ServerId == l.FkEquipmentServerId : e.Id == l.FkEquipmentAppliId);
                    return l;
                })
                .ToList();
            i.LinkInterventionProducts = i.ServerId > 0
                ? App.LocalDb.Table<LinkInterventionProduct>().Where(l => l.UserId == userId && l.IsActif == 1 && l.FkInterventionServerId == i.ServerId).ToList()
                : new List<LinkInterventionProduct>();
            return i;
        }

        /// <summary>
        /// Fills the group's customer, address and files; gives the same object.
        /// </summary>
        public Category GetCategoryRelation(Category category)
        {
            if (category == null)
            {
                return null;
            }
            var userId = CurrentUser.Id;
            category.Client = category.ClientId > 0
                ? App.LocalDb.Table<Client>().FirstOrDefault(c => c.ServerId == category.ClientId && c.UserId == userId)
                : null;
            category.Address = category.AddressId > 0
                ? App.LocalDb.Table<Address>().FirstOrDefault(a => a.ServerId == category.AddressId && a.UserId == userId)
                : null;
            category.MediaLinks = MediaLinks(l => (l.LinkTable == "category" || l.LinkTable == "group")
                && ((category.ServerId > 0 && l.FkColumnServerId == category.ServerId) || l.FkColumnAppliId == category.Id)).ToObservableCollection();
            return category;
        }

        /// <summary>
        /// One page (from 1) of the group's interventions, from the server; null offline or on
        /// failure.
        /// </summary>
        public async Task<InterventionGroupResponse> GetInterventionByGroupId(int groupId, int page)
        {
            if (!ConnectivityHelper.IsNetworkAvailable(false))
            {
                return null;
            }
            try
            {
                return await restClient.GetStringAsync<InterventionGroupResponse>(ApiURI.URL_BASE(CurrentAccount) + ApiURI.URL_GET_INTERVENTION_GROUP(CurrentUserName, CurrentPassword, groupId, page));
            }
            catch (Exception ex)
            {
                StorageHelper.SaveLogToDevice("CRASH get-intervention-group:" + ex);
                return null;
            }
        }

        /// <summary>
        /// The interventions nobody is assigned to that have a customer (those the menu's badge
        /// counts), of that day only when one is given; by day (undated last), hour and number,
        /// from offset. limit 0 = all.
        /// </summary>
        public Task<List<Intervention>> GetInterventionsNotAssigned(DateTime? day, int offset, int limit)
        {
            var userId = CurrentUser.Id;
            var list = App.LocalDb.Table<Intervention>()
                .Where(i => i.UserId == userId && i.FkUserAppId.Equals(Guid.Empty) && i.FkUserServerlId == 0
                    && (!i.FkClientAppId.Equals(Guid.Empty) || i.FkClientServerId != 0) && i.IsActif == 1)
                .ToList()
                .Where(i => !day.HasValue || Covers(i, day.Value.Date, day.Value.Date))
                .OrderBy(i => Start(i) ?? DateTime.MaxValue)
                .ThenBy(i => i.PlanningHourStart)
                .ThenBy(i => i.Code)
                .Skip(offset)
                .ToList();
            return Task.FromResult(Fill(Take(list, limit)));
        }

        /// <summary>
        /// Asks the server to assign the intervention to the signed-in user: "OK", else the
        /// server's error ("already_assigned" once another user took it); null offline or on a
        /// fault.
        /// </summary>
        public async Task<string> SetInterventionAssignation(int interventionServerId)
        {
            if (!ConnectivityHelper.IsNetworkAvailable(false))
            {
                return null;
            }
            try
            {
                using (var response = await restClient.PostAsync(ApiURI.URL_BASE(CurrentAccount) + ApiURI.URL_SET_INTERVENTION_ASSIGNATION(CurrentUserName, CurrentPassword, interventionServerId), new JObject()))
                {
                    var content = await response.Content.ReadAsStringAsync();
                    StorageHelper.SaveLogToDevice("set-intervention-assignation response:" + content);
                    var reply = JsonConvert.DeserializeObject<JObject>(content);
                    return (string)reply?["success"] == "OK" ? "OK" : (string)reply?["error"];
                }
            }
            catch (Exception ex)
            {
                StorageHelper.SaveLogToDevice("CRASH set-intervention-assignation:" + ex);
                return null;
            }
        }

        /// <summary>
        /// The done interventions at the intervention's address, from the server; null offline or
        /// on failure.
        /// </summary>
        public async Task<InterventionHistoryRespone> GetInterventionHistory(int interventionServerId)
        {
            if (!ConnectivityHelper.IsNetworkAvailable(false))
            {
                return null;
            }
            try
            {
                return await restClient.GetStringAsync<InterventionHistoryRespone>(ApiURI.URL_BASE(CurrentAccount) + ApiURI.URL_GET_INTERVENTION_HISTORY(CurrentUserName, CurrentPassword, interventionServerId));
            }
            catch (Exception ex)
            {
                StorageHelper.SaveLogToDevice("CRASH get-intervention-history:" + ex);
                return null;
            }
        }

        /// <summary>
        /// The user's active interventions assigned to them.
        /// </summary>
        List<Intervention> Assigned()
        {
            var userId = CurrentUser.Id;
            var uuid = CurrentUser.Uuid;
            return App.LocalDb.Table<Intervention>()
                .Where(i => i.UserId == userId && i.IsActif == 1 && (i.FkUserServerlId == userId || i.FkUserAppId == uuid))
                .ToList();
        }

        static bool IsDone(Intervention i)
        {
            return i.IsDone == (int)TodoItemStatus.Done;
        }

        static DateTime? Start(Intervention i)
        {
            return (IsDone(i) ? i.DoneDateStart : null) ?? i.PlanningDateStart;
        }

        static DateTime? End(Intervention i)
        {
            return (IsDone(i) ? i.DoneDateEnd ?? i.DoneDateStart : null) ?? i.PlanningDateEnd ?? Start(i);
        }

        /// <summary>
        /// The intervention's days meet [from, to].
        /// </summary>
        static bool Covers(Intervention i, DateTime from, DateTime to)
        {
            var start = Start(i)?.Date;
            var end = End(i)?.Date;
            return start.HasValue && start.Value <= to && (end ?? start).Value >= from;
        }

        static bool IsLate(Intervention i)
        {
            var end = (i.PlanningDateEnd ?? i.PlanningDateStart)?.Date;
            return !IsDone(i) && end.HasValue && end.Value < DateTime.Today;
        }

        static List<Intervention> Take(List<Intervention> list, int limit)
        {
            return limit > 0 ? list.Take(limit).ToList() : list;
        }

        /// <summary>
        /// Sets Client, Address, Category and MediaLinks (with their Media) of each intervention;
        /// a relation is found by server id, or by Guid for rows made on the device.
        /// </summary>
        List<Intervention> Fill(List<Intervention> interventions)
        {
            if (interventions.Count == 0)
            {
                return interventions;
            }
            var userId = CurrentUser.Id;
            var clients = App.LocalDb.Table<Client>().Where(c => c.UserId == userId).ToList();
            var addresses = App.LocalDb.Table<Address>().Where(a => a.UserId == userId).ToList();
            var categories = App.LocalDb.Table<Category>().Where(c => c.UserId == userId).ToList();
            var links = MediaLinks(l => l.LinkTable == "intervention");
            foreach (var i in interventions)
            {
                i.Client = clients.FirstOrDefault(c => i.FkClientServerId > 0 ? c.ServerId == i.FkClientServerId : i.FkClientAppId != Guid.Empty && c.Id == i.FkClientAppId);
                i.Address = addresses.FirstOrDefault(a => i.FkAddressServerId > 0 ? a.ServerId == i.FkAddressServerId : i.FkAddressAppId != Guid.Empty && a.Id == i.FkAddressAppId);
                i.Category = i.FkCategoryServerId > 0 ? categories.FirstOrDefault(c => c.ServerId == i.FkCategoryServerId) : null;
                i.MediaLinks = links.Where(l => (i.ServerId > 0 && l.FkColumnServerId == i.ServerId) || l.FkColumnAppliId == i.Id).ToObservableCollection();
            }
            return interventions;
        }

        /// <summary>
        /// The user's active file links that match, each with its active Media; links whose
        /// media is missing are left out.
        /// </summary>
        List<MediaLink> MediaLinks(Func<MediaLink, bool> match)
        {
            var userId = CurrentUser.Id;
            var links = App.LocalDb.Table<MediaLink>().Where(l => l.UserId == userId && l.IsActif == 1 && !l.IsDelete).ToList().Where(match).ToList();
            if (links.Count == 0)
            {
                return links;
            }
            var medias = App.LocalDb.Table<Media>().Where(m => m.UserId == userId && m.IsActif == 1).ToList();
            foreach (var link in links)
            {
                link.Media = medias.FirstOrDefault(m => link.FkMediaServerId > 0 ? m.ServerId == link.FkMediaServerId : link.FkMediaAppliId != Guid.Empty && m.Id == link.FkMediaAppliId);
            }
            return links.Where(l => l.Media != null).ToList();
        }
    }
}
