using System;
using Evrelor.Models.Response;
using SQLite;

namespace Evrelor.Models
{
    /// <summary>
    /// A named value of the signed-in user: the workspace's settings (ServerId &gt; 0) and the
    /// app's own APP_LAST_SYNCHRO_* markers (ServerId 0).
    /// </summary>
    [Table("Setting")]
    public class Setting : BaseModel
    {
        [PrimaryKey]
        public Guid Id { get; set; }

        public int ServerId { get; set; }

        public int UserId { get; set; }

        public string Name { get; set; }

        public string Value { get; set; }

        public DateTime? EditDate { get; set; }

        public Setting()
        {
        }

        public Setting(SettingResponse response)
        {
            Id = Guid.TryParse(response.K, out var guid) ? guid : Guid.NewGuid();
            UpdateFromResponse(response);
        }

        public void UpdateFromResponse(SettingResponse response)
        {
            ServerId = response.ServerId;
            Name = response.Name;
            Value = response.Value;
            EditDate = response.EditDate;
        }
    }
}
