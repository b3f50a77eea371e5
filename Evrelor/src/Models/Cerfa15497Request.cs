/*
 * Holds one string key/value pair with intervention and user references, mapped to cer-prefixed
 * JSON names.
 */
namespace Evrelor.Models
{
  using System;
  using Newtonsoft.Json;
  using SQLite;
  using System.Runtime.CompilerServices;

  public class Cerfa15497Request:BaseModel
  {

    [JsonProperty("cerFkInterId")]
    public int CerFkInterId { get; set; }

    [JsonProperty("cerFkInterAppliId")]
    public Guid CerFkInterAppliId { get; set; }

    [JsonProperty("cerFkUserId")]
    public int CerFkUserId { get; set; }
    /// <summary>
    /// No format is checked on key or value.
    /// </summary>
    [JsonProperty("cerKey")]
    public string CerKey { get; set; }
    [JsonProperty("cerValue")]
    public string CerValue { get; set; }
  }
}
