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
        /// The user's late interventions (of earlier days, not done yet), by day and start hour.
        /// </summary>
        public Task<List<Intervention>> GetPostponeInterventions()
        {
            var list = Assigned().Where(IsLate).OrderBy(i => Start(i)).ThenBy(i => i.PlanningHourStart).ToList();
            return Task.FromResult(Fill(list));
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
        /// linked equipment, products, vehicles and issues, added technicians, its contract, its
        /// group's members and its Cerfa sheets; gives the same object.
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
            var products = App.LocalDb.Table<Product>().Where(p => p.UserId == userId).ToList();
            i.LinkInterventionProducts = App.LocalDb.Table<LinkInterventionProduct>().Where(l => l.UserId == userId && l.IsActif == 1).ToList()
                .Where(l => (i.ServerId > 0 && l.FkInterventionServerId == i.ServerId) || l.FkInterventionAppliId == i.Id)
                .Select(l =>
                {
                    l.FullInfo = products.FirstOrDefault(p => l.FkProductServerId > 0 ? p.ServerId == l.FkProductServerId : l.FkProductAppliId != Guid.Empty && p.Id == l.FkProductAppliId)?.Nom ?? l.MoreInfo;
                    return l;
                })
                .ToList();
            var vehicles = App.LocalDb.Table<Vehicle>().Where(v => v.UserId == userId).ToList();
            i.VehicleLinks = App.LocalDb.Table<LinkInterventionVehicle>().Where(l => l.UserId == userId && l.IsActif == 1).ToList()
                .Where(l => (i.ServerId > 0 && l.FkInterventionServerId == i.ServerId) || l.FkInterventionAppliId == i.Id)
                .Select(l =>
                {
                    l.Vehicle = vehicles.FirstOrDefault(v => v.ServerId == l.FkVehicleServerId);
                    return l;
                })
                .ToList();
            var issues = App.LocalDb.Table<Issue>().Where(s => s.UserId == userId).ToList();
            i.IssuesList = App.LocalDb.Table<LinkInterventionIssue>().Where(l => l.UserId == userId && l.IsActif == 1).ToList()
                .Where(l => i.ServerId > 0 && l.FkInterventionServerId == i.ServerId)
                .Select(l =>
                {
                    l.Issue = issues.FirstOrDefault(s => s.ServerId == l.FkIssueServerId);
                    return l;
                })
                .Where(l => l.Issue != null)
                .ToList();
            i.Contract = i.FkContractServerId > 0 ? App.LocalDb.Table<Contract>().FirstOrDefault(c => c.UserId == userId && c.ServerId == i.FkContractServerId) : null;
            var users = App.LocalDb.Table<User>().Where(u => u.UserId == userId).ToList();
            if (i.Category != null)
            {
                i.Category.Members = App.LocalDb.Table<GroupMember>().Where(m => m.UserId == userId && m.IsActif == 1 && m.FkCategoryServerId == i.Category.ServerId).ToList()
                    .Select(m =>
                    {
                        m.User = users.FirstOrDefault(u => u.ServerId == m.FkUserServerId);
                        return m;
                    })
                    .OrderByDescending(m => m.IsLeader)
                    .ToList();
            }
            i.ChildInterventions = App.LocalDb.Table<Intervention>().Where(c => c.UserId == userId && c.IsActif == 1).ToList()
                .Where(c => (i.ServerId > 0 && c.FkParentServerId == i.ServerId) || c.FkParentAppId == i.Id)
                .Select(c =>
                {
                    c.FullNameDisplay = users.FirstOrDefault(u => u.ServerId == c.FkUserServerlId)?.FullName;
                    return c;
                })
                .ToList();
            return FillCerfa(i);
        }

        /// <summary>
        /// The keys of the Cerfa 1301 rows, in the order of the form.
        /// </summary>
        public static readonly string[] Cerfa1301Keys =
        {
            "cerfa1301_nature_locaux_1", "cerfa1301_nature_locaux_autre", "cerfa1301_nature_locaux_2",
            "cerfa1301_nature_locaux_proportion", "cerfa1301_nature_locaux_adresse", "cerfa1301_nature_locaux_codepostal",
            "cerfa1301_nature_locaux_ville", "cerfa1301_nature_locaux_qualite", "cerfa1301_nature_locaux_qualite_autre"
        };

        /// <summary>
        /// The two check lists of the Cerfa 1301 (its CerfaValue holds the ticked ids, "1,3"):
        /// the nature of the works and the elements they affect, as the form words them.
        /// </summary>
        public const string Cerfa1301NatureTravauxKey = "cerfa1301_nature_travaux";

        public const string Cerfa1301ElementsKey = "cerfa1301_nature_travaux_elements_affectes";

        static readonly string[] NatureTravaux =
        {
            "n'affectent ni les fondations, ni les éléments hors fondations déterminant la résistance et la rigidité de l'ouvrage, ni la consolidation et l'étanchéité des charpentes, ni la façade (hors ravalement)",
            "n'affectent pas plus de cinq des six éléments de second œuvre suivants",
            "n'entraînent pas une augmentation de la surface de plancher de la construction existante supérieure à 10 %"
        };

        static readonly string[] ElementsAffectes =
        {
            "Planchers qui ne déterminent pas la résistance ou la rigidité de l'ouvrage",
            "Huisseries extérieures",
            "Cloisons intérieures",
            "Installations sanitaires et de plomberie",
            "Installations électriques",
            "Système de chauffage"
        };

        /// <summary>
        /// Sets the intervention's active Cerfa 15497 sheets (with their choices), its stored
        /// Cerfa 1301 rows and both 1301 check lists (a new unticked one when none is stored);
        /// gives the same object.
        /// </summary>
        public Intervention FillCerfa(Intervention i)
        {
            var userId = CurrentUser.Id;
            Func<Guid, int, bool> mine = (appId, serverId) => (i.ServerId > 0 && serverId == i.ServerId) || appId == i.Id;
            var sheets = App.LocalDb.Table<Cerfa15497New>().Where(c => c.UserId == userId && c.IsActif == 1).ToList()
                .Where(c => mine(c.FkInterventionAppId, c.FkInterventionServerId))
                .OrderBy(c => c.AddDate)
                .ToList();
            for (var n = 0; n < sheets.Count; n++)
            {
                sheets[n].TitleSection = "Cerfa 15497 n°" + (n + 1);
                FillCerfa15497(sheets[n]);
            }
            i.ListCerfa15497 = sheets.ToObservableCollection();
            var rows = App.LocalDb.Table<Cerfa15497>().Where(c => c.UserId == userId && c.IsActif == 1).ToList()
                .Where(c => mine(c.FkInterventionAppId, c.FkInterventionServerId))
                .ToList();
            i.Cerfa1301 = rows.Where(r => Cerfa1301Keys.Contains(r.KeyName)).OrderBy(r => Array.IndexOf(Cerfa1301Keys, r.KeyName)).ToList();
            i.Cerfa1301_nature_travaux = CheckList(i, rows, Cerfa1301NatureTravauxKey, NatureTravaux);
            i.Cerfa1301_nature_travaux_elements_affectes = CheckList(i, rows, Cerfa1301ElementsKey, ElementsAffectes);
            return i;
        }

        /// <summary>
        /// Gives the sheet its choices: the refrigerants (Cerfa15497NatureR), the natures of the
        /// operation (ids 0 to 7, without "Choix": Nature holds id + 1), the picker lists, and one
        /// bottle line per active bottle (its stored line, else a new unticked one).
        /// </summary>
        public Cerfa15497New FillCerfa15497(Cerfa15497New sheet)
        {
            var userId = CurrentUser.Id;
            var lists = new Cerfa15497();
            sheet.Nature = sheet.Nature ?? "";
            sheet.ListCerfa15497_NatureR = App.LocalDb.Table<Cerfa15497NatureR>().Where(c => c.UserId == userId).ToList().OrderBy(c => c.KeyName).ToList();
            sheet.ListCerfa15497_4_nature = lists.ListCerfa15497_4_nature.Skip(1).Select((nature, index) => new ViewModels.Issues.NewIssueViewModel.Status(index, nature.Name)).ToList();
            sheet.ListChoixOuiNon = lists.ListChoixOuiNon;
            sheet.ListChoixRA = lists.ListChoixRA;
            sheet.ListCerfa15497_7_qte_fluide = lists.ListCerfa15497_7_qte_fluide;
            sheet.ListCerfa15497_8_equipement = lists.ListCerfa15497_8_equipement;
            sheet.ListAdrRid140601Denomination = new List<ViewModels.Issues.NewIssueViewModel.Status> { new ViewModels.Issues.NewIssueViewModel.Status(0, "Choix") };
            sheet.ListAdrRid160504Denomination = new List<ViewModels.Issues.NewIssueViewModel.Status> { new ViewModels.Issues.NewIssueViewModel.Status(0, "Choix") };
            var stored = App.LocalDb.Table<CerfaBottle>().Where(b => b.UserId == userId).ToList()
                .Where(b => b.FkCerfa15497ServerUUID == sheet.Id || (sheet.ServerId > 0 && b.FkCerfa15497ServerId == sheet.ServerId))
                .ToList();
            sheet.ListCerfaBottles = App.LocalDb.Table<Bottle>().Where(b => b.UserId == userId && b.IsActif == 1).ToList()
                .OrderBy(b => b.Title)
                .Select(bottle =>
                {
                    var line = stored.FirstOrDefault(b => b.FkBottleServerId == bottle.ServerId)
                        ?? new CerfaBottle { Id = Guid.NewGuid(), UserId = userId, FkBottleServerId = bottle.ServerId, FkCerfa15497ServerUUID = sheet.Id, FkCerfa15497ServerId = sheet.ServerId };
                    line.BottleTitle = bottle.Title;
                    return line;
                })
                .ToList();
            return sheet;
        }

        /// <summary>
        /// The stored check list row of that key (a new one when there is none), with one box per
        /// name, ticked as its CerfaValue says.
        /// </summary>
        Cerfa15497 CheckList(Intervention i, List<Cerfa15497> rows, string key, string[] names)
        {
            var row = rows.FirstOrDefault(r => r.KeyName == key)
                ?? new Cerfa15497 { Id = Guid.NewGuid(), UserId = CurrentUser.Id, KeyName = key, FkInterventionAppId = i.Id, FkInterventionServerId = i.ServerId, IsActif = 1 };
            var ticked = (row.CerfaValue ?? "").Split(',');
            var boxes = names.Select((name, index) => new Cerfa15497.CheckboxObj((index + 1).ToString(), name, ticked.Contains((index + 1).ToString()))).ToObservableCollection();
            if (key == Cerfa1301NatureTravauxKey)
            {
                row.ListCerfa1301_nature_travaux = boxes;
            }
            else
            {
                row.ListCerfa1301_nature_travaux_elements_affectes = boxes;
            }
            return row;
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
        /// Sets Client, Address, Category, its intervention category and that category's colour
        /// (CategoryColor), and MediaLinks (with their Media) of each intervention; a relation is found by server id, or by Guid for rows made on the device.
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
            var interventionCategories = App.LocalDb.Table<InterventionCategory>().Where(c => c.UserId == userId).ToList();
            var links = MediaLinks(l => l.LinkTable == "intervention");
            foreach (var i in interventions)
            {
                i.Client = clients.FirstOrDefault(c => i.FkClientServerId > 0 ? c.ServerId == i.FkClientServerId : i.FkClientAppId != Guid.Empty && c.Id == i.FkClientAppId);
                i.Address = addresses.FirstOrDefault(a => i.FkAddressServerId > 0 ? a.ServerId == i.FkAddressServerId : i.FkAddressAppId != Guid.Empty && a.Id == i.FkAddressAppId);
                i.Category = i.FkCategoryServerId > 0 ? categories.FirstOrDefault(c => c.ServerId == i.FkCategoryServerId) : null;
                i.interventionCategory = i.FkInterventionCategoryServerId > 0 ? interventionCategories.FirstOrDefault(c => c.ServerId == i.FkInterventionCategoryServerId) : null;
                i.CategoryColor = string.IsNullOrEmpty(i.interventionCategory?.ColorHex) ? Xamarin.Forms.Color.Transparent : Xamarin.Forms.Color.FromHex(i.interventionCategory.ColorHex);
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
