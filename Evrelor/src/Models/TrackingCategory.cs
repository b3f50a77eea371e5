using System;
using Evrelor.Models.Response;
using SQLite;

namespace Evrelor.Models
{
    /// <summary>
    /// A kind of clock-in ("trc", e.g. arrival on site); its Code is the text of its QR code.
    /// </summary>
    [Table("TrackingCategory")]
    public class TrackingCategory
    {
        [PrimaryKey]
        public int ServerId { get; set; }
        public int Code { get; set; }
        public string Title { get; set; }
        public int IsActif { get; set; }
        public int Sort { get; set; }
        public DateTime? AddDate { get; set; }

        public TrackingCategory() { }

        public TrackingCategory(CategoryTrackingResponse response)
        {
            ServerId = response.ServerId;
            Code = response.Code;
            Title = response.Title;
            IsActif = response.IsActif;
            Sort = response.Sort;
            AddDate = response.AddDate;
        }
    }
}
