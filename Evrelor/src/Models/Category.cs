/*
 * Holds an intervention group as a local SQLite row and fills it from the server's
 * CategoryResponse. The response constructor picks the row's Guid key. Both that constructor and
 * later refreshes then go through UpdateFromResponse, which overwrites only the server fields. The
 * [Ignore, JsonIgnore] relations are neither stored in the table nor serialized, so they stay
 * empty until they are loaded separately.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Evrelor.Models.Response;
using Newtonsoft.Json;
using SQLite;

namespace Evrelor.Models
{
    /// <summary>
    /// An intervention group (contract). ClientId and AddressId are server ids; the relations
    /// are filled by InterventionService.GetCategoryRelation.
    /// </summary>
    [Table("Category")]
    public class Category : BaseModel
    {
        /// <summary>
        /// Local key. UpdateFromResponse never touches it, so a refreshed row keeps its identity.
        /// </summary>
        [PrimaryKey]
        public Guid Id { get; set; }

        public int ServerId { get; set; }

        public int UserId { get; set; }

        public string Title { get; set; }

        public int ClientId { get; set; }

        public int AddressId { get; set; }

        public int IsClosed { get; set; }

        public DateTime? StartDate { get; set; }

        public DateTime? EndDate { get; set; }

        public string ContactName { get; set; }

        public string ContactPhone { get; set; }

        public string ContactEmail { get; set; }

        public string Comment { get; set; }

        /// <summary>
        /// Defaults to 1, the value EnumActiveState.Actf names, until a response overwrites it.
        /// </summary>
        public int IsActif { get; set; } = 1;

        public DateTime? EditDate { get; set; }

        [Ignore, JsonIgnore]
        public Client Client { get; set; }

        [Ignore, JsonIgnore]
        public Address Address { get; set; }

        /// <summary>
        /// Starts as an empty collection, so a new Category has non-null MediaLinks before any are
        /// loaded.
        /// </summary>
        [Ignore, JsonIgnore]
        public ObservableCollection<MediaLink> MediaLinks { get; set; } = new ObservableCollection<MediaLink>();

        /// <summary>
        /// The group's team, its leader first; filled by InterventionService.GetIntervention.
        /// </summary>
        [Ignore, JsonIgnore]
        public List<GroupMember> Members { get; set; }

        public Category()
        {
        }

        public Category(CategoryResponse response)
        {
            // A K holding a valid Guid string becomes the key, so the same server row maps to the
            // same local key. Any other K, null included, gives a fresh Guid.
            Id = Guid.TryParse(response.K, out var guid) ? guid : Guid.NewGuid();
            UpdateFromResponse(response);
        }

        /// <summary>
        /// Copies the server fields only. Id, UserId and the relations keep their values, so this
        /// can refresh an existing row in place.
        /// </summary>
        public void UpdateFromResponse(CategoryResponse response)
        {
            ServerId = response.ServerId;
            Title = response.Title;
            ClientId = response.ClientId;
            AddressId = response.AddressId;
            IsClosed = response.IsClosed;
            StartDate = response.StartDate;
            EndDate = response.EndDate;
            ContactName = response.ContactName;
            ContactPhone = response.ContactPhone;
            ContactEmail = response.ContactEmail;
            Comment = response.Comment;
            IsActif = response.IsActif;
            EditDate = response.EditDate;
        }
    }
}
