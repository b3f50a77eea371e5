using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Evrelor.IServices;
using Evrelor.Models;
using Xamarin.Forms.Extensions;

namespace Evrelor.Services
{
    /// <summary>
    /// The signed-in user's equipment from the local database: the list and its search a page at
    /// a time, one equipment with its customer, address and custom field values, and its ranges
    /// (gammes), files and interventions. A relation is found by server id, or by Guid for rows
    /// made on the device.
    /// </summary>
    public class EquipmentService : BaseService, IEquipmentService
    {
        /// <summary>
        /// The custom field values and files of an equipment are stored under these table names.
        /// </summary>
        static readonly string[] LinkTables = { "equipement", "org_equipement" };

        public EquipmentService()
        {
        }

        /// <summary>
        /// The user's active equipment whose number (server id or code number, as a scanned QR
        /// code gives it) is the key, or whose code, title, customer or address contains it (case
        /// and accents ignored; a blank key gives them all), only the customer's and the address's
        /// when their server ids are given; the one numbered so first, then by title, from offset,
        /// each with its customer and address. limit 0 = all.
        /// </summary>
        public Task<List<Equipment>> SearchEquipments(string searchKey, int clientId = 0, int adresseId = 0, int offset = 0, int limit = 0)
        {
            var userId = CurrentUser.Id;
            var key = searchKey?.Trim();
            var list = Fill(App.LocalDb.Table<Equipment>()
                .Where(e => e.UserId == userId && e.IsActif == 1)
                .ToList()
                .Where(e => clientId <= 0 || e.FkClientServerId == clientId)
                .Where(e => adresseId <= 0 || e.FkAddressServerId == adresseId)
                .ToList())
                .Where(e => string.IsNullOrEmpty(key) || IsNumber(e, key) || Matches(key, e.Code, e.Title, e.Client?.Title, e.Address?.FullAddress))
                .OrderBy(e => !string.IsNullOrEmpty(key) && IsNumber(e, key) ? 0 : 1)
                .ThenBy(e => e.Title, StringComparer.CurrentCultureIgnoreCase)
                .ThenBy(e => e.Code, StringComparer.CurrentCultureIgnoreCase)
                .Skip(offset);
            return Task.FromResult((limit > 0 ? list.Take(limit) : list).ToList());
        }

        /// <summary>
        /// One of the user's equipment with its customer, address and active custom field values
        /// (each with its field, in field order); null if none.
        /// </summary>
        public Task<Equipment> GetEquipmentDetail(Guid id)
        {
            var userId = CurrentUser.Id;
            var equipment = App.LocalDb.Table<Equipment>().FirstOrDefault(e => e.Id == id && e.UserId == userId);
            if (equipment == null)
            {
                return Task.FromResult<Equipment>(null);
            }
            Fill(new List<Equipment> { equipment });
            var unites = App.LocalDb.Table<Unite>().Where(u => u.UserId == userId).ToList();
            equipment.UniteLinks = App.LocalDb.Table<UniteLink>().Where(l => l.UserId == userId && l.IsActif == 1).ToList()
                .Where(l => LinkTables.Contains(l.LinkTableName)
                    && ((equipment.ServerId > 0 && l.FkLinkServerId == equipment.ServerId) || l.FkLinkAppliId == equipment.Id))
                .Select(l =>
                {
                    l.Unite = unites.FirstOrDefault(u => u.ServerId == l.FkUniteServerId);
                    return l;
                })
                .OrderBy(l => l.Unite?.Position ?? int.MaxValue)
                .ToList();
            return Task.FromResult(equipment);
        }

        /// <summary>
        /// The ranges linked to the equipment (the link names the range by its server id, as
        /// text), by code number.
        /// </summary>
        public Task<List<Gamme>> GetGammes(Equipment equipment)
        {
            var userId = CurrentUser.Id;
            if (equipment.ServerId <= 0)
            {
                return Task.FromResult(new List<Gamme>());
            }
            var gammeIds = App.LocalDb.Table<LinkEquipmentGamme>()
                .Where(l => l.UserId == userId && l.FkEquipmentId == equipment.ServerId)
                .ToList()
                .Select(l => int.TryParse(l.FKGammeId, out var gammeId) ? gammeId : 0)
                .Where(gammeId => gammeId > 0)
                .ToList();
            var gammes = App.LocalDb.Table<Gamme>().Where(g => g.UserId == userId).ToList()
                .Where(g => gammeIds.Contains(g.ServerId))
                .GroupBy(g => g.ServerId)
                .Select(g => g.First())
                .OrderBy(g => g.CodeId)
                .ToList();
            return Task.FromResult(gammes);
        }

        /// <summary>
        /// The equipment's active file links, each with its active Media; links whose media is
        /// missing are left out.
        /// </summary>
        public Task<List<MediaLink>> GetMediaLinks(Equipment equipment)
        {
            var userId = CurrentUser.Id;
            var links = App.LocalDb.Table<MediaLink>().Where(l => l.UserId == userId && l.IsActif == 1 && !l.IsDelete).ToList()
                .Where(l => LinkTables.Contains(l.LinkTable)
                    && ((equipment.ServerId > 0 && l.FkColumnServerId == equipment.ServerId) || l.FkColumnAppliId == equipment.Id))
                .ToList();
            if (links.Count == 0)
            {
                return Task.FromResult(links);
            }
            var medias = App.LocalDb.Table<Media>().Where(m => m.UserId == userId && m.IsActif == 1).ToList();
            foreach (var link in links)
            {
                link.Media = medias.FirstOrDefault(m => link.FkMediaServerId > 0 ? m.ServerId == link.FkMediaServerId : link.FkMediaAppliId != Guid.Empty && m.Id == link.FkMediaAppliId);
            }
            return Task.FromResult(links.Where(l => l.Media != null).ToList());
        }

        /// <summary>
        /// The user's active interventions the equipment is linked to, latest planned first.
        /// </summary>
        public Task<List<Intervention>> GetInterventions(Equipment equipment)
        {
            var userId = CurrentUser.Id;
            var links = App.LocalDb.Table<LinkInterventionEquipment>().Where(l => l.UserId == userId && l.IsActif == 1).ToList()
                .Where(l => (equipment.ServerId > 0 && l.FkEquipmentServerId == equipment.ServerId) || l.FkEquipmentAppliId == equipment.Id)
                .ToList();
            var list = App.LocalDb.Table<Intervention>().Where(i => i.UserId == userId && i.IsActif == 1).ToList()
                .Where(i => links.Any(l => l.FkInterventionServerId > 0 ? l.FkInterventionServerId == i.ServerId : l.FkInterventionAppliId != Guid.Empty && l.FkInterventionAppliId == i.Id))
                .OrderByDescending(i => i.PlanningDateStart ?? DateTime.MinValue)
                .ThenByDescending(i => i.Code)
                .ToList();
            return Task.FromResult(list);
        }

        /// <summary>
        /// Sets Client and Address of each equipment; gives the same list.
        /// </summary>
        List<Equipment> Fill(List<Equipment> equipments)
        {
            if (equipments.Count == 0)
            {
                return equipments;
            }
            var userId = CurrentUser.Id;
            var clients = App.LocalDb.Table<Client>().Where(c => c.UserId == userId).ToList();
            var addresses = App.LocalDb.Table<Address>().Where(a => a.UserId == userId).ToList();
            foreach (var e in equipments)
            {
                e.Client = clients.FirstOrDefault(c => e.FkClientServerId > 0 ? c.ServerId == e.FkClientServerId : e.FkClientAppliId != Guid.Empty && c.Id == e.FkClientAppliId);
                e.Address = addresses.FirstOrDefault(a => e.FkAddressServerId > 0 ? a.ServerId == e.FkAddressServerId : e.FkAddressAppliId != Guid.Empty && a.Id == e.FkAddressAppliId);
            }
            return equipments;
        }

        static bool IsNumber(Equipment equipment, string key)
        {
            return (equipment.ServerId > 0 && equipment.ServerId.ToString() == key) || (equipment.CodeId > 0 && equipment.CodeId.ToString() == key);
        }

        static bool Matches(string key, params string[] values)
        {
            return values.Any(v => v?.UnSignContains(key) ?? false);
        }
    }
}
