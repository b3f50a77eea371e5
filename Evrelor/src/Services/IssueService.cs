/*
 * Reads issues and what hangs off them from the local database for the signed-in user, loading
 * each related table for that user into memory and matching in LINQ. A relation is followed by
 * server id when the row has one above zero, else by the Guid the device gave it. GetIssues fills
 * customer and site for a whole list; GetIssue fills the same two, then equipment links,
 * custom-field links, replies and files through its local Mine test. Both work synchronously and
 * return a completed task.
 */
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
    /// The signed-in user's issues from the local database, with their customer and site; the
    /// detail also with its replies, linked equipment, custom field values and files.
    /// </summary>
    public class IssueService : BaseService, IIssueService
    {
        /// <summary>
        /// The open (or closed) issues, latest first.
        /// </summary>
        public Task<List<Issue>> GetIssues(bool closed)
        {
            var userId = CurrentUser.Id;
            var isClosed = closed ? 1 : 0;
            // Flags are stored as 1/0 integers, so the bool becomes 1 or 0 before the query; rows
            // with IsActif 0 never show.
            var issues = App.LocalDb.Table<Issue>().Where(i => i.UserId == userId && i.IsActif == 1 && i.IsClosed == isClosed).ToList();
            // Customers and sites are read once for the whole list and matched in memory for each
            // issue.
            var clients = App.LocalDb.Table<Client>().Where(c => c.UserId == userId).ToList();
            var addresses = App.LocalDb.Table<Address>().Where(a => a.UserId == userId).ToList();
            foreach (var issue in issues)
            {
                // With FkClientServerId 0 the issue points by Guid at a customer made on the
                // device; Client is null when neither matches.
                issue.Client = clients.FirstOrDefault(c => issue.FkClientServerId > 0 ? c.ServerId == issue.FkClientServerId : c.Id == issue.FkClientAppliId);
                issue.Address = addresses.FirstOrDefault(a => issue.FkAddressServerId > 0 ? a.ServerId == issue.FkAddressServerId : a.Id == issue.FkAddressAppliId);
            }
            return Task.FromResult(issues.OrderByDescending(i => i.DateStart).ToList());
        }

        /// <summary>
        /// One of the user's issues with all it shows; null if none.
        /// </summary>
        public Task<Issue> GetIssue(Guid id)
        {
            var userId = CurrentUser.Id;
            // Filtering on UserId too means another user's issue with this Guid gives null.
            var issue = App.LocalDb.Table<Issue>().FirstOrDefault(i => i.Id == id && i.UserId == userId);
            if (issue == null)
            {
                return Task.FromResult<Issue>(null);
            }
            issue.Client = App.LocalDb.Table<Client>().Where(c => c.UserId == userId).ToList().FirstOrDefault(c => issue.FkClientServerId > 0 ? c.ServerId == issue.FkClientServerId : c.Id == issue.FkClientAppliId);
            issue.Address = App.LocalDb.Table<Address>().Where(a => a.UserId == userId).ToList()
                .FirstOrDefault(a => issue.FkAddressServerId > 0 ? a.ServerId == issue.FkAddressServerId : a.Id == issue.FkAddressAppliId);

            // Mine takes a row tied to this issue by server id (only when the issue has one) or by
            // its Guid, so rows written before and after the issue got its server id both count;
            // e.g. an issue with Id G and ServerId 57 matches a link with FkIssueServerId 57 and
            // one with FkIssueAppliId G.
            bool Mine(int serverId, Guid appId) => (issue.ServerId > 0 && serverId == issue.ServerId) || appId == issue.Id;
            var equipments = App.LocalDb.Table<Equipment>().Where(e => e.UserId == userId).ToList();
            issue.LinkIssueEquipments = App.LocalDb.Table<LinkIssueEquipment>().Where(l => l.UserId == userId && l.IsActif == 1).ToList()
                .Where(l => Mine(l.FkIssueServerId, l.FkIssueAppliId))
                .Select(l =>
                {
                    l.Equipment = equipments.FirstOrDefault(e => l.FkEquipmentServerId > 0 ? e.ServerId == l.FkEquipmentServerId : e.Id == l.FkEquipmentAppliId);
                    // The stored EquipmentName stays when the equipment is not on the device.
                    l.EquipmentName = l.Equipment?.Title ?? l.EquipmentName;
                    return l;
                })
                .ToObservableCollection();
            var unites = App.LocalDb.Table<Unite>().Where(u => u.UserId == userId).ToList();
            issue.UniteLinks = App.LocalDb.Table<UniteLink>().Where(l => l.UserId == userId && l.IsActif == 1 && l.LinkTableName == "issue").ToList()
                .Where(l => Mine(l.FkLinkServerId, l.FkLinkAppliId))
                .Select(l =>
                {
                    // Units are found by server id only; a link whose unit is not found sorts last
                    // through int.MaxValue.
                    l.Unite = unites.FirstOrDefault(u => u.ServerId == l.FkUniteServerId);
                    return l;
                })
                .OrderBy(l => l.Unite?.Position ?? int.MaxValue)
                .ToList();
            // Replies come oldest first.
            issue.Messages = App.LocalDb.Table<IssueReply>().Where(r => r.UserId == userId && r.IsActif == 1).ToList()
                .Where(r => Mine(r.FkIssueServerId, r.FkIssueAppliId))
                .OrderBy(r => r.AddDate)
                .ToObservableCollection();
            var medias = App.LocalDb.Table<Media>().Where(m => m.IsActif == 1).ToList();
            issue.MediaLinks = App.LocalDb.Table<MediaLink>().Where(l => l.UserId == userId && l.IsActif == 1 && !l.IsDelete && l.LinkTable == "issue").ToList()
                .Where(l => Mine(l.FkColumnServerId, l.FkColumnAppliId))
                .Select(l =>
                {
                    // A media matches by server id or by Guid; links whose media is not found
                    // among the active ones are dropped right after.
                    l.Media = medias.FirstOrDefault(m => (l.FkMediaServerId > 0 && m.ServerId == l.FkMediaServerId) || m.Id == l.FkMediaAppliId);
                    return l;
                })
                .Where(l => l.Media != null)
                .ToObservableCollection();
            return Task.FromResult(issue);
        }
    }
}
