using System;
using SQLite;

namespace Evrelor.Models
{
    /// <summary>
    /// An invoice or quote of the signed-in user; only its keys so far, no sync fills it yet.
    /// </summary>
    [Table("Invoice")]
    public class Invoice : BaseModel
    {
        [PrimaryKey]
        public Guid Id { get; set; }

        public int ServerId { get; set; }

        public int UserId { get; set; }

        public int IsActif { get; set; } = 1;
    }
}
