/*
 * Stores a bottle link as a SQLite row under a local Guid key, mapped to the server's cb-prefixed
 * JSON names. The response constructor fixes that key once, and UpdateFromResponse later copies
 * only server-side fields, so the key stays stable. AmountFluid and IsActif are set through
 * BaseModel's SetProperty.
 */
namespace Evrelor.Models
{
  using System;
  using SQLite;
  using System.Runtime.CompilerServices;
  using Newtonsoft.Json;
  using Evrelor.Models.Response;
  [Table("CerfaBottle")]
  public class CerfaBottle:BaseModel
  {
    [JsonProperty("cbAppliId")]
    [PrimaryKey]
    public Guid Id { get; set; }
    [JsonProperty("cbUserId")]
    public int UserId { get; set; }
    [JsonProperty("cbId")]
    public int ServerId { get; set; }

    [JsonProperty("cbBottleId")]
    public int FkBottleServerId { get; set; } = 0;

    [JsonProperty("cbInterventionId")]
    public int FkInterventionServerId { get; set; } = 0;
    [JsonProperty("cbInterventionUuid")]
    public Guid FkInterventionServerUUID { get; set; } = new Guid();

    [JsonProperty("cbCerfa15497Id")]
    public int FkCerfa15497ServerId { get; set; } = 0;
    [JsonProperty("cbCerfa15497Uuid")]
    public Guid FkCerfa15497ServerUUID { get; set; } = new Guid();
    private double amountFluid = 0;
    [JsonProperty("cbAmount")]
    public double AmountFluid
    {
      get => amountFluid;
      set => SetProperty(ref amountFluid, value);
    }

    [Ignore]
    [JsonIgnore]
    public string BottleTitle { get; set; }

    private int isActif;

    [JsonProperty("cbIsActive")]
    public int IsActif
    {
      get => isActif;
      set => SetProperty(ref isActif, value);
    }

    /// <summary>
    /// Not marked Ignore, so SQLite stores it as a column; both constructors leave it false.
    /// </summary>
    public bool IsToSync { get; set; } = false;

    /// <summary>
    /// Joins a one-element array, so it always yields exactly "IsToSync".
    /// </summary>
    public string PropertyIgnore { get => string.Join(",", new String[] { nameof(IsToSync) }); }

    public CerfaBottle()
    {
    }

    public CerfaBottle(CerfaBottleResponse response)
    {
      // A blank or unparsable K, such as "abc", fails TryParse and gets a fresh random Guid
      // instead.
      if (!String.IsNullOrWhiteSpace(response.K)
          && Guid.TryParse(response.K, out Guid k))
      {
        this.Id = k;
      }
      else
      {
        this.Id = Guid.NewGuid();
      }

      // UserId and both UUID foreign keys are not copied and keep their initial values.
      this.ServerId = response.ServerId;
      this.FkInterventionServerId = response.FkInterventionServerId;
      this.FkBottleServerId = response.FkBottleServerId;
      this.FkCerfa15497ServerId = response.FkCerfa15497ServerId;
      this.AmountFluid = response.AmountFluid;
      this.IsActif = response.IsActif;
    }


    /// <summary>
    /// Unlike the constructor, this leaves Id, UserId, the UUID fields and IsToSync untouched.
    /// </summary>
    public void UpdateFromResponse(CerfaBottleResponse response)
    {

      this.ServerId = response.ServerId;
      this.FkInterventionServerId = response.FkInterventionServerId;
      this.FkBottleServerId = response.FkBottleServerId;
      this.FkCerfa15497ServerId = response.FkCerfa15497ServerId;
      this.AmountFluid = response.AmountFluid;
      this.IsActif = response.IsActif;

    }


  }
}
