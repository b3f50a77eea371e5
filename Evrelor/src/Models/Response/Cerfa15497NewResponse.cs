/*
 * Receives one wide server record as JSON, with Newtonsoft.Json binding numeric keys "1" through
 * "42" to properties; unlike most response models here it has no "k" key. Apart from the ids,
 * IsActif and the two dates, every field is a string, so the values arrive as raw text and no
 * conversion or validation takes place in this type. Keys are positional strings, so inserting a
 * property means giving it an unused key rather than shifting the existing numbers, or values
 * would land in the wrong properties.
 */
using Newtonsoft.Json;
using SQLite;
using System;
namespace Evrelor.Models.Response
{
    public class Cerfa15497NewResponse
    {
        #region Properties
        [JsonProperty("1")]
        public int ServerId { get; set; }

        /// <summary>
        /// Code_id, Code_intervention_id and Fk_intervention_id are ints; a payload lacking these
        /// keys leaves them at 0, which cannot be told apart from a real zero.
        /// </summary>
        [JsonProperty("2")]
        public int Code_id { get; set; }
        [JsonProperty("3")]
        public int Code_intervention_id { get; set; }

        /// <summary>
        /// Nature_r is a single string here, while Cerfa15497NatureRResponse carries KeyName and
        /// CerfaValue pairs in a separate structure.
        /// </summary>
        [JsonProperty("4")]
        public string Nature_r { get; set; }

        [JsonProperty("5")]
        public string Identification { get; set; }

        [JsonProperty("6")]
        public string Charge { get; set; }

        [JsonProperty("7")]
        public string Tonnage { get; set; }

        [JsonProperty("8")]
        public string Nature { get; set; }

        [JsonProperty("9")]
        public string Autre { get; set; }

        [JsonProperty("10")]
        public string Commentaire { get; set; }

        [JsonProperty("11")]
        public string Presence_systeme { get; set; }

        [JsonProperty("12")]
        public string Qte_fluide { get; set; }

        [JsonProperty("13")]
        public string Equipement { get; set; }

        [JsonProperty("14")]
        public string Fuite_yesno { get; set; }

        [JsonProperty("15")]
        public string Fuite1_localisation { get; set; }

        [JsonProperty("16")]
        public string Fuite2_localisation { get; set; }

        [JsonProperty("17")]
        public string Fuite3_localisation { get; set; }

        [JsonProperty("18")]
        public string Fuite1_reparation { get; set; }

        [JsonProperty("19")]
        public string Fuite2_reparation { get; set; }

        [JsonProperty("20")]
        public string Fuite3_reparation { get; set; }

        [JsonProperty("21")]
        public string Contenant { get; set; }

        /// <summary>
        /// The Qte_ quantity fields are strings, so decimal separators and units are kept exactly
        /// as sent; any arithmetic on them needs a parse with a chosen culture first.
        /// </summary>
        [JsonProperty("22")]
        public string Qte_chargee_totale { get; set; }

        [JsonProperty("23")]
        public string Qte_chargee_vierge { get; set; }

        [JsonProperty("24")]
        public string Qte_chargee_recycle { get; set; }

        [JsonProperty("25")]
        public string Qte_chargee_regeneree { get; set; }

        [JsonProperty("26")]
        public string Qte_recuperee_totale { get; set; }

        [JsonProperty("27")]
        public string Qte_recuperee_traitement { get; set; }

        [JsonProperty("28")]
        public string Qte_recuperee_reutilisation { get; set; }

        [JsonProperty("29")]
        public string Signature_name { get; set; }

        [JsonProperty("30")]
        public string Signature_qualite { get; set; }

        /// <summary>
        /// Added_date and Last_modif_date are nullable DateTime values, so missing dates read as
        /// null, unlike the string fields that read as null and the ints that read as 0.
        /// </summary>
        [JsonProperty("31")]
        public DateTime? Added_date { get; set; }

        [JsonProperty("32")]
        public DateTime? Last_modif_date { get; set; }

        [JsonProperty("33")]
        public int IsActif { get; set; }

        [JsonProperty("34")]
        public int Fk_intervention_id { get; set; }

        /// <summary>
        /// Key "35" follows "34" even though the name echoes Qte_chargee_totale at "22"; keys track
        /// payload order, not name grouping.
        /// </summary>
        [JsonProperty("35")]
        public string Qte_chargee_totale_Gwp { get; set; }

        [JsonProperty("36")]
        public string Denomination_si_changement { get; set; }

        [JsonProperty("37")]
        public string Bsff_numero { get; set; }

        [JsonProperty("38")]
        public string Adr_rid_140601_denomination { get; set; }

        [JsonProperty("39")]
        public string Adr_rid_140601_denomination_autre { get; set; }

        [JsonProperty("40")]
        public string Adr_rid_160504_denomination { get; set; }

        [JsonProperty("41")]
        public string Adr_rid_160504_denomination_autre { get; set; }
        [JsonProperty("42")]
        public string Installation_destination { get; set; }
        #endregion

    }
}
