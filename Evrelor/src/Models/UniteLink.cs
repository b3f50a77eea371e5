using System;
using Evrelor.Models.Response;
using Newtonsoft.Json;
using SQLite;
using Xamarin.Forms;

namespace Evrelor.Models
{
    /// <summary>
    /// The value of the custom field FkUniteServerId on the row FkLinkServerId of LinkTableName.
    /// UniteValue holds ";"-separated values (choice ids or text); UniteDisplay the text shown
    /// (for a table, JSON rows of cells).
    /// </summary>
    [Table("UniteLink")]
    public class UniteLink : BaseModel
    {
        [PrimaryKey]
        public Guid Id { get; set; }

        public int ServerId { get; set; }

        public int UserId { get; set; }

        public int FkUniteServerId { get; set; }

        public string LinkTableName { get; set; }

        public int FkLinkServerId { get; set; }

        public Guid FkLinkAppliId { get; set; }

        public string UniteValue { get; set; }

        public string UniteDisplay { get; set; }

        public int IsActif { get; set; } = 1;

        public DateTime? EditDate { get; set; }

        public bool IsToSync { get; set; }

        [Ignore, JsonIgnore]
        public Unite Unite { get; set; }

        private bool isVisible = true;

        /// <summary>
        /// Whether the intervention form shows the field yet (its "load more" shows the others).
        /// </summary>
        [Ignore, JsonIgnore]
        public bool IsVisible
        {
            get => isVisible;
            set => SetProperty(ref isVisible, value);
        }

        [Ignore, JsonIgnore]
        public string UniteTitle => Unite?.Title;

        [Ignore, JsonIgnore]
        public bool UniteHasParent => Unite != null && Unite.FkParentServerId > 0;

        /// <summary>
        /// Sub-fields are indented.
        /// </summary>
        [Ignore, JsonIgnore]
        public Thickness MarginChil => UniteHasParent ? new Thickness(20, 0, 0, 0) : new Thickness(0);

        public UniteLink()
        {
        }

        public UniteLink(UniteLinkResponse response)
        {
            Id = Guid.TryParse(response.K, out var guid) ? guid : Guid.NewGuid();
            UpdateFromResponse(response);
        }

        public void UpdateFromResponse(UniteLinkResponse response)
        {
            ServerId = response.ServerId;
            FkUniteServerId = response.FkUniteServerId;
            LinkTableName = response.LinkTableName;
            FkLinkServerId = response.FkLinkServerId;
            UniteValue = response.UniteValue;
            UniteDisplay = response.UniteDisplay;
            IsActif = response.IsActif;
            EditDate = response.EditDate;
        }
    }
}
