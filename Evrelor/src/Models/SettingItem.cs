/*
 * Name and string value pair, one row of the SQLite SettingItem table keyed by Guid.
 */
using System;
using SQLite;

namespace Evrelor.Models
{
    [Table("SettingItem")]
    public class SettingItem
    {
        [PrimaryKey]
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }
    }
}
