/*
 * Holds an equipment category as a SQLite row under a local Guid key, mapped to equc-prefixed JSON
 * names. The response constructor fixes the key from K once, and UpdateFromResponse then refreshes
 * only the copied fields, leaving Id, UserId and SynchronizationDate as they were.
 */
namespace Evrelor.Models
{
  using System;
  using SQLite;
  using Newtonsoft.Json;
  using Evrelor.Models.Response;

  [Table("EquipmentCategory")]
  public class EquipmentCategory
  {
    [JsonProperty("equcId")]
    // id mobile fixe
    [PrimaryKey]
    public Guid Id { get; set; }
    [JsonProperty("equcServer")]
    public int ServerId { get; set; }
    [JsonProperty("equcUserId")]
    public int UserId { get; set; }
    [JsonProperty("equcNonce")]
    public string Nonce { get; set; }
    [JsonProperty("equcNom")]
    public string Nom { get; set; }
    [JsonProperty("equcIsActif")]
    public int IsActif { get; set; }
    [JsonProperty("equcSynchronizationDate")]
    public DateTime? SynchronizationDate { get; set; }
    [JsonProperty("equcAddDate")]
    public DateTime? AddDate { get; set; }
    [JsonProperty("equcModifOn")]
    public DateTime? EditDate { get; set; }

    public bool IsToSync { get; set; } = false;

    public EquipmentCategory()
    {

    }

    public EquipmentCategory(EquipmentCategoryResponse response)
    {
      // A K that is blank or not a Guid yields a new random key.
      if (!String.IsNullOrWhiteSpace(response.K)
        && Guid.TryParse(response.K, out Guid k))
      {
        this.Id = k;
      }
      else
      {
        this.Id = Guid.NewGuid();
      }
      this.ServerId = response.ServerId;
      this.Nom = response.Nom;
      this.Nonce = response.Nonce;
      // AddDate is stamped with the current UTC time, not read from the response, while EditDate
      // falls back to local time when the response has none.
      this.AddDate = DateTime.UtcNow;
      this.IsActif = response.IsActif;
      this.EditDate = response.EditDate ?? DateTime.Now;

    }

    public void UpdateFromResponse(EquipmentCategoryResponse response)
    {
      this.ServerId = response.ServerId;
      this.Nom = response.Nom;
      this.Nonce = response.Nonce;
      // Each update stamps AddDate again with the current UTC time.
      this.AddDate = DateTime.UtcNow;
      this.IsActif = response.IsActif;
      this.EditDate = response.EditDate ?? DateTime.Now;


    }

  }
}
