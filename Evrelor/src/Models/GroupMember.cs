/*
 * Stores one team member of an intervention group as a local SQLite row built from a
 * GroupMemberResponse. It is keyed by K when K parses as a Guid and by a new Guid otherwise. The
 * ignored User relation is neither stored nor serialized.
 */
using System;
using Evrelor.Models.Response;
using Newtonsoft.Json;
using SQLite;

namespace Evrelor.Models
{
    /// <summary>
    /// A user of an intervention group's team (Category), one of them its leader.
    /// </summary>
    [Table("GroupMember")]
    public class GroupMember : BaseModel
    {
        [PrimaryKey]
        public Guid Id { get; set; }

        public int ServerId { get; set; }

        public int UserId { get; set; }

        public int FkCategoryServerId { get; set; }

        public int FkUserServerId { get; set; }

        public bool IsLeader { get; set; }

        public int IsActif { get; set; } = 1;

        public DateTime? EditDate { get; set; }

        [Ignore, JsonIgnore]
        public User User { get; set; }

        public GroupMember()
        {
        }

        public GroupMember(GroupMemberResponse response)
        {
            Id = Guid.TryParse(response.K, out var guid) ? guid : Guid.NewGuid();
            UpdateFromResponse(response);
        }

        public void UpdateFromResponse(GroupMemberResponse response)
        {
            ServerId = response.ServerId;
            FkCategoryServerId = response.FkCategoryServerId;
            FkUserServerId = response.FkUserServerId;
            // The response gives an integer flag. Only 1 marks the leader, so 0, 2 or any other
            // value reads as not the leader.
            IsLeader = response.IsLeader == 1;
            IsActif = response.IsActif;
            EditDate = response.EditDate;
        }
    }
}
