using System;
using Evrelor.Models.Response;
using SQLite;

namespace Evrelor.Models
{
    /// <summary>
    /// An employee of the workspace (not the sign-in): ServerId is the server's user id, the one
    /// Absence.FkUserId, Expense.FkUserServerId and Intervention.FkUserServerlId hold.
    /// </summary>
    [Table("User")]
    public class User : BaseModel
    {
        /// <summary>
        /// The user's Uuid.
        /// </summary>
        [PrimaryKey]
        public Guid Id { get; set; }

        public int ServerId { get; set; }

        public int UserId { get; set; }

        public string FullName { get; set; }

        public string Email { get; set; }

        public string Phone { get; set; }

        public string Rang { get; set; }

        public int IsActif { get; set; } = 1;

        public DateTime? EditDate { get; set; }

        public User()
        {
        }

        public User(UserResponse response)
        {
            Id = Guid.TryParse(response.K ?? response.Uuid, out var guid) ? guid : Guid.NewGuid();
            UpdateFromResponse(response);
        }

        public void UpdateFromResponse(UserResponse response)
        {
            ServerId = response.ServerId;
            FullName = response.FullName;
            Email = response.Email;
            Phone = response.Phone;
            Rang = response.Rang;
            IsActif = response.IsActif;
            EditDate = response.EditDate;
        }
    }
}
