using System;
using Evrelor.Models.Response;
using Newtonsoft.Json;
using SQLite;

namespace Evrelor.Models
{
    /// <summary>
    /// A task planned for an intervention (IsDone 0) or done during it (IsDone 1), with its
    /// minutes; the intervention may be known only by the Guid of a row made on the device. The
    /// form lists one per task of the workspace, ticked (Selected) when active.
    /// </summary>
    [Table("LinkInterventionTask")]
    public class LinkInterventionTask : BaseModel
    {
        [PrimaryKey]
        public Guid Id { get; set; }

        public int ServerId { get; set; }

        public int UserId { get; set; }

        public Guid FkInterventionAppliId { get; set; }

        public int FkInterventionServerId { get; set; }

        public int FkTaskServerId { get; set; }

        public int IsDone { get; set; }

        public int Minute { get; set; }

        public int IsActif { get; set; } = 1;

        public DateTime? EditDate { get; set; }

        public bool IsToSync { get; set; }

        [Ignore, JsonIgnore]
        public InterventionTask Task { get; set; }

        [Ignore, JsonIgnore]
        public string Nom => Task?.Nom ?? "";

        [Ignore, JsonIgnore]
        public bool Selected
        {
            get => IsActif == 1;
            set
            {
                IsActif = value ? 1 : 0;
                OnPropertyChanged(nameof(Selected), nameof(CanEditPlannedHours), nameof(CanEditHours));
            }
        }

        /// <summary>
        /// A ticked task's minutes may be changed, in the planned tab and in the done tab.
        /// </summary>
        [Ignore, JsonIgnore]
        public bool CanEditPlannedHours => Selected;

        [Ignore, JsonIgnore]
        public bool CanEditHours => Selected;

        public LinkInterventionTask()
        {
        }

        public LinkInterventionTask(LinkInterventionTaskResponse response)
        {
            Id = Guid.TryParse(response.K, out var guid) ? guid : Guid.NewGuid();
            UpdateFromResponse(response);
        }

        public void UpdateFromResponse(LinkInterventionTaskResponse response)
        {
            ServerId = response.ServerId;
            FkInterventionServerId = response.FkInterventionServerId;
            FkTaskServerId = response.FkTaskServerId;
            IsDone = response.IsDone;
            Minute = response.Minute;
            IsActif = response.IsActif;
            EditDate = response.EditDate;
        }
    }
}
