/*
 * Holds one form record both as a SQLite row and as the JSON object exchanged with the server,
 * with JsonProperty names giving the wire keys. Several text fields store a number that indexes an
 * option list. Those lists and the NatureR table are assigned from outside, are neither stored nor
 * serialized, and must be set before the DisplayValue getters are read. Title properties fetch
 * translated labels, and DisplayValue properties turn stored values into display text, falling
 * back to an empty string, "0" or a default entry instead of throwing. UpdateFromResponse copies a
 * server response onto an existing record and keeps its local keys.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using SQLite;
using Evrelor.Models.Response;
using Xamarin.Forms.Extensions;

namespace Evrelor.Models
{
    /// <summary>
    /// The table name is given explicitly, so renaming the class does not rename the SQLite table.
    /// </summary>
    [Table("Cerfa15497New")]
    public class Cerfa15497New : BaseModel
    {
        /// <summary>
        /// Backing field for IsExpanded, written only through SetProperty.
        /// </summary>
        private bool isExpanded;

        /// <summary>
        /// Local primary key, separate from ServerId; UpdateFromResponse never overwrites it, so a
        /// row keeps its local identity after a server response is applied.
        /// </summary>
        [JsonProperty("cId")]
        [PrimaryKey]
        public Guid Id { get; set; }

        /// <summary>
        /// Integer id from the server; it is 0 until set, for example by UpdateFromResponse.
        /// </summary>
        [JsonProperty("c15497Id")]
        public int ServerId { get; set; }

        /// <summary>
        /// Parent intervention as known to the server. FkInterventionAppId below is the Guid link
        /// to the local intervention row, and only this server id is refreshed by
        /// UpdateFromResponse.
        /// </summary>
        [JsonProperty("c15497FkInterventionId")]
        public int FkInterventionServerId { get; set; }

        [JsonProperty("c15497FkInterventionAppId")]
        public Guid FkInterventionAppId { get; set; }

        /// <summary>
        /// Key looked up in ListCerfa15497_NatureR by KeyName; DisplayValueNatureR and
        /// DisplayValueTeChargeeTotaleGwp both depend on this match.
        /// </summary>
        [JsonProperty("c154973NatureR")]
        public string NatureR { get; set; }

        [JsonProperty("c154973Identification")]
        public string Identification { get; set; }

        [JsonProperty("c154973Charge")]
        public string Charge { get; set; }

        [JsonProperty("c154973Tonnage")]
        public string Tonnage { get; set; }

        /// <summary>
        /// Comma-separated list of 1-based option numbers, for example "1,3", decoded by
        /// DisplayValueNature against ListCerfa15497_4_nature.
        /// </summary>
        [JsonProperty("c154974Nature")]
        public string Nature { get; set; }

        [JsonProperty("c154974Autre")]
        public string Autre { get; set; }

        [JsonProperty("c154974Commentaire")]
        public string Commentaire { get; set; }

        /// <summary>
        /// PresenceSysteme, QteFluide, Equipement and FuiteYesNo each store an index as text. They
        /// point into ListChoixOuiNon, ListCerfa15497_7_qte_fluide, ListCerfa15497_8_equipement and
        /// ListChoixOuiNon respectively.
        /// </summary>
        [JsonProperty("c154976PresenceSysteme")]
        public string PresenceSysteme { get; set; }

        [JsonProperty("c154977QteFluide")]
        public string QteFluide { get; set; }

        [JsonProperty("c154978Equipement")]
        public string Equipement { get; set; }

        [JsonProperty("c1549710FuiteYesNo")]
        public string FuiteYesNo { get; set; }

        [JsonProperty("c1549710Fuite1Localisation")]
        public string Fuite1Localisation { get; set; }

        [JsonProperty("c1549710Fuite2Localisation")]
        public string Fuite2Localisation { get; set; }

        [JsonProperty("c1549710Fuite3Localisation")]
        public string Fuite3Localisation { get; set; }

        /// <summary>
        /// Fuite1Reparation to Fuite3Reparation each store an index as text into ListChoixRA. The
        /// localisation fields above are free text.
        /// </summary>
        [JsonProperty("c1549710Fuite1Reparation")]
        public string Fuite1Reparation { get; set; }

        [JsonProperty("c1549710Fuite2Reparation")]
        public string Fuite2Reparation { get; set; }

        [JsonProperty("c1549710Fuite3Reparation")]
        public string Fuite3Reparation { get; set; }

        [JsonProperty("c1549711Contenant")]
        public string Contenant { get; set; }

        /// <summary>
        /// Total charged quantity as text. DisplayValueTeChargeeTotaleGwp parses it as a whole
        /// number, so a decimal such as "2.5" gives a displayed GWP of "0".
        /// </summary>
        [JsonProperty("c1549711QteChargeeTotale")]
        public string TeChargeeTotale { get; set; }

        /// <summary>
        /// Stored and synchronized value, filled from the server in UpdateFromResponse. The
        /// displayed GWP is recomputed from NatureR and TeChargeeTotale, not read from here.
        /// </summary>
        [JsonProperty("c1549711QteChargeeTotaleGwp")]
        public string TeChargeeTotaleGwp { get; set; }

        [JsonProperty("c15497QteChargeeVierge")]
        public string QteChargeeVierge { get; set; }

        [JsonProperty("c1549711QteChargeeRecyclee")]
        public string QteChargeeRecyclee { get; set; }

        [JsonProperty("c1549711QteChargeeRegeneree")]
        public string QteChargeeRegeneree { get; set; }

        [JsonProperty("c1549711QteRecupereeTotale")]
        public string QteRecupereeTotale { get; set; }

        [JsonProperty("c1549711QteRecupereeTraitement")]
        public string QteRecupereeTraitement { get; set; }

        [JsonProperty("c1549711QteRecupereeReutilisation")]
        public string QteRecupereeReutilisation { get; set; }

        [JsonProperty("c15497SignatureName")]
        public string SignatureName { get; set; }

        [JsonProperty("c15497SignatureQualite")]
        public string SignatureQualite { get; set; }

        [JsonProperty("c1549711DenominationSiChangement")]
        public string DenominationSiChangement { get; set; }

        [JsonProperty("c1549711BsffNumero")]
        public string BsffNumero { get; set; }

        /// <summary>
        /// The two Denomination fields store indexes as text into their matching lists; the Autre
        /// variants are free text shown as entered.
        /// </summary>
        [JsonProperty("c1549712AdrRid140601Denomination")]
        public string AdrRid140601Denomination { get; set; }

        [JsonProperty("c1549712AdrRid140601DenominationAutre")]
        public string AdrRid140601DenominationAutre { get; set; }

        [JsonProperty("c1549712AdrRid160504Denomination")]
        public string AdrRid160504Denomination { get; set; }

        [JsonProperty("c1549712AdrRid160504DenominationAutre")]
        public string AdrRid160504DenominationAutre { get; set; }

        [JsonProperty("c1549713InstallationDestination")]
        public string InstallationDestination { get; set; }

        /// <summary>
        /// Integer flag exchanged with the server and refreshed by UpdateFromResponse.
        /// </summary>
        [JsonProperty("c15497IsActif")]
        public int IsActif { get; set; }

        /// <summary>
        /// UpdateFromResponse does not change this, so it keeps whatever value local code set.
        /// </summary>
        [JsonProperty("cUserId")]
        public int UserId { get; set; }

        /// <summary>
        /// Nullable, so it stays null when the JSON omits the value or sends null;
        /// UpdateFromResponse replaces both dates with the server's.
        /// </summary>
        [JsonProperty("c15497AddDate")]
        public DateTime? AddDate { get; set; }

        [JsonProperty("c15497ModifOn")]
        public DateTime? EditDate { get; set; }

        /// <summary>
        /// Local flag with no JsonProperty name, so Json.NET writes it under its property name.
        /// UpdateFromResponse does not reset it and leaves that to the caller.
        /// </summary>
        public bool IsToSync { get; set; }

        /// <summary>
        /// Expansion state that goes through BaseModel's SetProperty. Because it has no Ignore
        /// attribute, sqlite-net also maps it as a column.
        /// </summary>
        public bool IsExpanded
        {
            get => isExpanded;
            set => SetProperty(ref isExpanded, value);
        }

        /// <summary>
        /// Carries no attributes, so it is both stored and serialized under its own name.
        /// </summary>
        public string TitleSection { get; set; }

        /// <summary>
        /// Lookup table for NatureR, matched by KeyName. Its CerfaValue gives both the text after
        /// the colon in DisplayValueNatureR and the integer factor in the GWP product.
        /// </summary>
        [Ignore]
        [JsonIgnore]
        public List<Cerfa15497NatureR> ListCerfa15497_NatureR { get; set; }

        /// <summary>
        /// Neither stored nor serialized, and not read by any member of this class.
        /// </summary>
        [Ignore]
        [JsonIgnore]
        public List<CerfaBottle> ListCerfaBottles { get; set; }

        /// <summary>
        /// Options for Nature, indexed by each 1-based number in Nature minus one.
        /// </summary>
        [Ignore]
        [JsonIgnore]
        public List<Evrelor.ViewModels.Issues.NewIssueViewModel.Status> ListCerfa15497_4_nature { get; set; }

        /// <summary>
        /// Shared by PresenceSysteme and FuiteYesNo; entry 0 is also the fallback text for both.
        /// </summary>
        [Ignore]
        [JsonIgnore]
        public List<Evrelor.ViewModels.Issues.NewIssueViewModel.Status> ListChoixOuiNon { get; set; }

        /// <summary>
        /// Shared by the three Fuite*Reparation fields.
        /// </summary>
        [Ignore]
        [JsonIgnore]
        public List<Evrelor.ViewModels.Issues.NewIssueViewModel.Status> ListChoixRA { get; set; }

        [Ignore]
        [JsonIgnore]
        public List<Evrelor.ViewModels.Issues.NewIssueViewModel.Status> ListCerfa15497_7_qte_fluide { get; set; }

        [Ignore]
        [JsonIgnore]
        public List<Evrelor.ViewModels.Issues.NewIssueViewModel.Status> ListCerfa15497_8_equipement { get; set; }

        /// <summary>
        /// As with the other option lists, entry 0 is shown when the stored index is null, zero,
        /// negative or too large.
        /// </summary>
        [Ignore]
        [JsonIgnore]
        public List<Evrelor.ViewModels.Issues.NewIssueViewModel.Status> ListAdrRid140601Denomination { get; set; }

        [Ignore]
        [JsonIgnore]
        public List<Evrelor.ViewModels.Issues.NewIssueViewModel.Status> ListAdrRid160504Denomination { get; set; }

        /// <summary>
        /// Each Title property looks up a fixed translation key through TranslateExtension.GetValue
        /// every time it is read; the model caches nothing.
        /// </summary>
        [JsonIgnore]
        [Ignore]
        public string TitleNature => TranslateExtension.GetValue("cerfa15497_4_nature", null);

        [JsonIgnore]
        [Ignore]
        public string TitlePresenceSysteme => TranslateExtension.GetValue("cerfa15497_6_presence_systeme", null);

        [JsonIgnore]
        [Ignore]
        public string TitleQteFluide => TranslateExtension.GetValue("cerfa15497_7_qte_fluide", null);

        [JsonIgnore]
        [Ignore]
        public string TitleEquipement => TranslateExtension.GetValue("cerfa15497_8_equipement", null);

        [JsonIgnore]
        [Ignore]
        public string TitleFuiteYesNo => TranslateExtension.GetValue("cerfa15497_10_fuite_yesno", null);

        [JsonIgnore]
        [Ignore]
        public string TitleFuite1Reparation => TranslateExtension.GetValue("cerfa15497_10_fuite1_reparation", null);

        [JsonIgnore]
        [Ignore]
        public string TitleFuite2Reparation => TranslateExtension.GetValue("cerfa15497_10_fuite2_reparation", null);

        [JsonIgnore]
        [Ignore]
        public string TitleFuite3Reparation => TranslateExtension.GetValue("cerfa15497_10_fuite3_reparation", null);

        [JsonIgnore]
        [Ignore]
        public string TitleNatureR => TranslateExtension.GetValue("cerfa15497_3_nature_r", null);

        [JsonIgnore]
        [Ignore]
        public string TitleIdentification => TranslateExtension.GetValue("cerfa15497_3_identification", null);

        [JsonIgnore]
        [Ignore]
        public string TitleCharge => TranslateExtension.GetValue("cerfa15497_3_charge", null);

        [JsonIgnore]
        [Ignore]
        public string TitleTonnage => TranslateExtension.GetValue("cerfa15497_3_tonnage", null);

        [JsonIgnore]
        [Ignore]
        public string TitleAutre => TranslateExtension.GetValue("cerfa15497_4_autre", null);

        [JsonIgnore]
        [Ignore]
        public string TitleCommentaire => TranslateExtension.GetValue("cerfa15497_4_commentaire", null);

        [JsonIgnore]
        [Ignore]
        public string TitleFuite1Localisation => TranslateExtension.GetValue("cerfa15497_10_fuite1_localisation", null);

        [JsonIgnore]
        [Ignore]
        public string TitleFuite2Localisation => TranslateExtension.GetValue("cerfa15497_10_fuite2_localisation", null);

        [JsonIgnore]
        [Ignore]
        public string TitleFuite3Localisation => TranslateExtension.GetValue("cerfa15497_10_fuite3_localisation", null);

        [JsonIgnore]
        [Ignore]
        public string TitleTeChargeeTotale => TranslateExtension.GetValue("cerfa15497_11_qte_chargee_totale", null);

        /// <summary>
        /// Carries only [Ignore], so it stays out of the table, but as a public getter Json.NET
        /// includes it when the object is serialized.
        /// </summary>
        [Ignore]
        public string TitleTeChargeeTotaleGwp => TranslateExtension.GetValue("cerfa15497_11_qte_chargee_totale_gwp", null);

        [JsonIgnore]
        [Ignore]
        public string TitleQteChargeeVierge => TranslateExtension.GetValue("cerfa15497_11_qte_chargee_vierge", null);

        [JsonIgnore]
        [Ignore]
        public string TitleQteChargeeRecyclee => TranslateExtension.GetValue("cerfa15497_11_qte_chargee_recycle", null);

        [JsonIgnore]
        [Ignore]
        public string TitleQteChargeeRegeneree => TranslateExtension.GetValue("cerfa15497_11_qte_chargee_regeneree", null);

        [JsonIgnore]
        [Ignore]
        public string TitleQteRecupereeTotale => TranslateExtension.GetValue("cerfa15497_11_qte_recuperee_totale", null);

        [JsonIgnore]
        [Ignore]
        public string TitleQteRecupereeTraitement => TranslateExtension.GetValue("cerfa15497_11_qte_recuperee_traitement", null);

        [JsonIgnore]
        [Ignore]
        public string TitleQteRecupereeReutilisation => TranslateExtension.GetValue("cerfa15497_11_qte_recuperee_reutilisation", null);

        [JsonIgnore]
        [Ignore]
        public string TitleContenant => TranslateExtension.GetValue("cerfa15497_11_contenant", null);

        [JsonIgnore]
        [Ignore]
        public string TitleSignatureName => TranslateExtension.GetValue("cerfa15497_signature_name", null);

        [JsonIgnore]
        [Ignore]
        public string TitleSignatureQualite => TranslateExtension.GetValue("cerfa15497_signature_qualite", null);

        [JsonIgnore]
        [Ignore]
        public string TitleDenominationSiChangement => TranslateExtension.GetValue("cerfa15497_11_denomination_si_changement", null);

        [JsonIgnore]
        [Ignore]
        public string TitleBsffNumero => TranslateExtension.GetValue("cerfa15497_11_bsff_numero", null);

        [JsonIgnore]
        [Ignore]
        public string TitleAdrRid140601Denomination => TranslateExtension.GetValue("cerfa15497_12_adr_rid_140601_denomination", null);

        [JsonIgnore]
        [Ignore]
        public string TitleAdrRid140601DenominationAutre => TranslateExtension.GetValue("cerfa15497_12_adr_rid_140601_denomination_autre", null);

        [JsonIgnore]
        [Ignore]
        public string TitleAdrRid160504Denomination => TranslateExtension.GetValue("cerfa15497_12_adr_rid_160504_denomination", null);

        [JsonIgnore]
        [Ignore]
        public string TitleAdrRid160504DenominationAutre => TranslateExtension.GetValue("cerfa15497_12_adr_rid_160504_denomination_autre", null);

        [JsonIgnore]
        [Ignore]
        public string TitleInstallationDestination => TranslateExtension.GetValue("cerfa15497_13_installation_destination", null);

        /// <summary>
        /// Turns the stored 1-based list into option names. With Nature "1,3" and four options, the
        /// result is entry 0's name, then ",\n", then entry 2's name.
        /// </summary>
        [JsonIgnore]
        [Ignore]
        public string DisplayValueNature
        {
            get
            {
                try
                {
                    var listMenu = Nature.Split(',');
                    List<string> lstnNature = new List<string>();
                    foreach (var menuId in listMenu)
                    {
                        // Ids start at 1, so 3 becomes index 2. An id of 0 gives -1, which passes
                        // the Count check, makes the indexer throw, and sends the whole property
                        // to the catch.
                        var idNature = int.Parse(menuId) - 1;
                        // An id past the end, such as 7 with a five-entry list, adds an empty
                        // piece at that position instead of failing.
                        var nature = idNature < ListCerfa15497_4_nature.Count ? ListCerfa15497_4_nature[idNature].Name : "";
                        lstnNature.Add(nature);
                    }
                    // Joining with a comma and a newline puts each option on its own line.
                    return string.Join(",\n", lstnNature);
                }
                catch
                {
                    // Reached when Nature is null or holds a non-number, when the list is
                    // unassigned, or for an id of 0.
                    return "";
                }
            }
        }

        /// <summary>
        /// Index getters share one pattern: a value parsing to 1 through Count-1 selects that
        /// entry, while null, 0, negatives and too-large numbers all show entry 0. With three
        /// options, "2" shows entry 2 and "5" shows entry 0. Non-integer text, an empty list or an
        /// unassigned list reach the catch and give an empty string.
        /// </summary>
        [JsonIgnore]
        [Ignore]
        public string DisplayValuePresenceSysteme
        {
            get
            {
                try
                {
                    // The && chain stops at the first false test, so a null value never reaches
                    // int.Parse. The same text is then parsed up to three times.
                    return (PresenceSysteme != null && int.Parse(PresenceSysteme) > 0 && int.Parse(PresenceSysteme) < ListChoixOuiNon.Count)
                        ? ListChoixOuiNon[int.Parse(PresenceSysteme)].Name
                        : ListChoixOuiNon[0].Name;
                }
                catch
                {
                    return "";
                }
            }
        }

        /// <summary>
        /// An empty string is not null, so it reaches int.Parse and gives an empty result rather
        /// than entry 0.
        /// </summary>
        [JsonIgnore]
        [Ignore]
        public string DisplayValueQteFluide
        {
            get
            {
                try
                {
                    return (QteFluide != null && int.Parse(QteFluide) > 0 && int.Parse(QteFluide) < ListCerfa15497_7_qte_fluide.Count)
                        ? ListCerfa15497_7_qte_fluide[int.Parse(QteFluide)].Name
                        : ListCerfa15497_7_qte_fluide[0].Name;
                }
                catch
                {
                    return "";
                }
            }
        }

        /// <summary>
        /// Text such as "-1" fails the &gt; 0 test and shows entry 0 of
        /// ListCerfa15497_8_equipement.
        /// </summary>
        [JsonIgnore]
        [Ignore]
        public string DisplayValueEquipement
        {
            get
            {
                try
                {
                    return (Equipement != null && int.Parse(Equipement) > 0 && int.Parse(Equipement) < ListCerfa15497_8_equipement.Count)
                        ? ListCerfa15497_8_equipement[int.Parse(Equipement)].Name
                        : ListCerfa15497_8_equipement[0].Name;
                }
                catch
                {
                    return "";
                }
            }
        }

        /// <summary>
        /// Reads the same ListChoixOuiNon as DisplayValuePresenceSysteme, so both show the same
        /// wording for the same index.
        /// </summary>
        [JsonIgnore]
        [Ignore]
        public string DisplayValueFuiteYesNo
        {
            get
            {
                try
                {
                    return (FuiteYesNo != null && int.Parse(FuiteYesNo) > 0 && int.Parse(FuiteYesNo) < ListChoixOuiNon.Count)
                        ? ListChoixOuiNon[int.Parse(FuiteYesNo)].Name
                        : ListChoixOuiNon[0].Name;
                }
                catch
                {
                    return "";
                }
            }
        }

        /// <summary>
        /// The three reparation getters differ only in the field they read; all index into
        /// ListChoixRA.
        /// </summary>
        [JsonIgnore]
        [Ignore]
        public string DisplayValueFuite1Reparation
        {
            get
            {
                try
                {
                    return (Fuite1Reparation != null && int.Parse(Fuite1Reparation) > 0 && int.Parse(Fuite1Reparation) < ListChoixRA.Count)
                        ? ListChoixRA[int.Parse(Fuite1Reparation)].Name
                        : ListChoixRA[0].Name;
                }
                catch
                {
                    return "";
                }
            }
        }

        [JsonIgnore]
        [Ignore]
        public string DisplayValueFuite2Reparation
        {
            get
            {
                try
                {
                    return (Fuite2Reparation != null && int.Parse(Fuite2Reparation) > 0 && int.Parse(Fuite2Reparation) < ListChoixRA.Count)
                        ? ListChoixRA[int.Parse(Fuite2Reparation)].Name
                        : ListChoixRA[0].Name;
                }
                catch
                {
                    return "";
                }
            }
        }

        [JsonIgnore]
        [Ignore]
        public string DisplayValueFuite3Reparation
        {
            get
            {
                try
                {
                    return (Fuite3Reparation != null && int.Parse(Fuite3Reparation) > 0 && int.Parse(Fuite3Reparation) < ListChoixRA.Count)
                        ? ListChoixRA[int.Parse(Fuite3Reparation)].Name
                        : ListChoixRA[0].Name;
                }
                catch
                {
                    return "";
                }
            }
        }

        /// <summary>
        /// Shows the matching option's key and value, so NatureR "A" with CerfaValue "100" gives "A
        /// : 100".
        /// </summary>
        [JsonIgnore]
        [Ignore]
        public string DisplayValueNatureR
        {
            get
            {
                try
                {
                    // Find calls KeyName.Equals on each option in turn. An option with a null
                    // KeyName before the match throws, and the catch returns "". A null NatureR
                    // matches nothing.
                    var natureValue = ListCerfa15497_NatureR.Find(cer => cer.KeyName.Equals(NatureR));
                    if (natureValue != null)
                    {
                        return NatureR + " : " + natureValue.CerfaValue;
                    }
                }
                catch
                {
                    return "";
                }
                // No matching option also gives an empty string.
                return "";
            }
        }

        /// <summary>
        /// Free-text fields are shown as stored, with null turned into an empty string.
        /// </summary>
        [JsonIgnore]
        [Ignore]
        public string DisplayValueIdentification => Identification ?? "";

        [JsonIgnore]
        [Ignore]
        public string DisplayValueCharge => Charge ?? "";

        [JsonIgnore]
        [Ignore]
        public string DisplayValueTonnage => Tonnage ?? "";

        [JsonIgnore]
        [Ignore]
        public string DisplayValueAutre => Autre ?? "";

        [JsonIgnore]
        [Ignore]
        public string DisplayValueCommentaire => Commentaire ?? "";

        [JsonIgnore]
        [Ignore]
        public string DisplayValueFuite1Localisation => Fuite1Localisation ?? "";

        [JsonIgnore]
        [Ignore]
        public string DisplayValueFuite2Localisation => Fuite2Localisation ?? "";

        [JsonIgnore]
        [Ignore]
        public string DisplayValueFuite3Localisation => Fuite3Localisation ?? "";

        [JsonIgnore]
        [Ignore]
        public string DisplayValueTeChargeeTotale => TeChargeeTotale ?? "";

        /// <summary>
        /// Multiplies the matching option's CerfaValue by TeChargeeTotale, both parsed as integers:
        /// "100" and "3" give "300". No match, a non-integer in either value, or an unassigned list
        /// give "0".
        /// </summary>
        [JsonIgnore]
        [Ignore]
        public string DisplayValueTeChargeeTotaleGwp
        {
            get
            {
                try
                {
                    // gwp is assigned only after a match, so its starting 0 never enters the
                    // product.
                    int gwp = 0;
                    var natureValue = ListCerfa15497_NatureR.Find(cer => cer.KeyName.Equals(NatureR));
                    if (natureValue != null)
                    {
                        gwp = int.Parse(natureValue.CerfaValue);
                        var qte = int.Parse(TeChargeeTotale);
                        return (qte * gwp).ToString();
                    }
                    // Unlike the other lookups, missing data here shows as "0", not as an empty
                    // string.
                    return 0.ToString();
                }
                catch (Exception)
                {
                    return 0.ToString();
                }
            }
        }

        [JsonIgnore]
        [Ignore]
        public string DisplayValueQteChargeeVierge => QteChargeeVierge ?? "";

        [JsonIgnore]
        [Ignore]
        public string DisplayValueQteChargeeRecyclee => QteChargeeRecyclee ?? "";

        [JsonIgnore]
        [Ignore]
        public string DisplayValueQteChargeeRegeneree => QteChargeeRegeneree ?? "";

        [JsonIgnore]
        [Ignore]
        public string DisplayValueQteRecupereeTotale => QteRecupereeTotale ?? "";

        [JsonIgnore]
        [Ignore]
        public string DisplayValueQteRecupereeTraitement => QteRecupereeTraitement ?? "";

        [JsonIgnore]
        [Ignore]
        public string DisplayValueQteRecupereeReutilisation => QteRecupereeReutilisation ?? "";

        [JsonIgnore]
        [Ignore]
        public string DisplayValueContenant => Contenant ?? "";

        [JsonIgnore]
        [Ignore]
        public string DisplayValueSignatureName => SignatureName ?? "";

        [JsonIgnore]
        [Ignore]
        public string DisplayValueSignatureQualite => SignatureQualite ?? "";

        /// <summary>
        /// Same index pattern over ListAdrRid140601Denomination; the free-text Autre field has its
        /// own plain getter below.
        /// </summary>
        [JsonIgnore]
        [Ignore]
        public string DisplayValueAdrRid140601Denomination
        {
            get
            {
                try
                {
                    return (AdrRid140601Denomination != null && int.Parse(AdrRid140601Denomination) > 0 && int.Parse(AdrRid140601Denomination) < ListAdrRid140601Denomination.Count)
                        ? ListAdrRid140601Denomination[int.Parse(AdrRid140601Denomination)].Name
                        : ListAdrRid140601Denomination[0].Name;
                }
                catch
                {
                    return "";
                }
            }
        }

        /// <summary>
        /// Mirrors DisplayValueAdrRid140601Denomination, using the 160504 field and list.
        /// </summary>
        [JsonIgnore]
        [Ignore]
        public string DisplayValueAdrRid160504Denomination
        {
            get
            {
                try
                {
                    return (AdrRid160504Denomination != null && int.Parse(AdrRid160504Denomination) > 0 && int.Parse(AdrRid160504Denomination) < ListAdrRid160504Denomination.Count)
                        ? ListAdrRid160504Denomination[int.Parse(AdrRid160504Denomination)].Name
                        : ListAdrRid160504Denomination[0].Name;
                }
                catch
                {
                    return "";
                }
            }
        }

        [JsonIgnore]
        [Ignore]
        public string DisplayValueDenominationSiChangement => DenominationSiChangement ?? "";

        [JsonIgnore]
        [Ignore]
        public string DisplayValueBsffNumero => BsffNumero ?? "";

        [JsonIgnore]
        [Ignore]
        public string DisplayValueAdrRid140601DenominationAutre => AdrRid140601DenominationAutre ?? "";

        [JsonIgnore]
        [Ignore]
        public string DisplayValueAdrRid160504DenominationAutre => AdrRid160504DenominationAutre ?? "";

        [JsonIgnore]
        [Ignore]
        public string DisplayValueInstallationDestination => InstallationDestination ?? "";

        /// <summary>
        /// Overwrites the server-side fields with the response's values, nulls included, so a field
        /// the response leaves null clears the local one. Id, FkInterventionAppId, UserId,
        /// IsToSync, IsExpanded, TitleSection and the runtime lists keep their values. A null
        /// response throws at the first read.
        /// </summary>
        public void UpdateFromResponse(Cerfa15497NewResponse response)
        {
            ServerId = response.ServerId;
            FkInterventionServerId = response.Fk_intervention_id;
            NatureR = response.Nature_r;
            Identification = response.Identification;
            Charge = response.Charge;
            Tonnage = response.Tonnage;
            Nature = response.Nature;
            Autre = response.Autre;
            Commentaire = response.Commentaire;
            PresenceSysteme = response.Presence_systeme;
            QteFluide = response.Qte_fluide;
            Equipement = response.Equipement;
            FuiteYesNo = response.Fuite_yesno;
            Fuite1Localisation = response.Fuite1_localisation;
            Fuite2Localisation = response.Fuite2_localisation;
            Fuite3Localisation = response.Fuite3_localisation;
            Fuite1Reparation = response.Fuite1_reparation;
            Fuite2Reparation = response.Fuite2_reparation;
            Fuite3Reparation = response.Fuite3_reparation;
            Contenant = response.Contenant;
            // The response's Qte_chargee_totale goes into TeChargeeTotale, the quantity that
            // DisplayValueTeChargeeTotaleGwp multiplies.
            TeChargeeTotale = response.Qte_chargee_totale;
            QteChargeeVierge = response.Qte_chargee_vierge;
            QteChargeeRecyclee = response.Qte_chargee_recycle;
            QteChargeeRegeneree = response.Qte_chargee_regeneree;
            QteRecupereeTotale = response.Qte_recuperee_totale;
            // The stored GWP total is taken from the server as is and is not recomputed from
            // NatureR here.
            TeChargeeTotaleGwp = response.Qte_chargee_totale_Gwp;
            QteRecupereeTraitement = response.Qte_recuperee_traitement;
            QteRecupereeReutilisation = response.Qte_recuperee_reutilisation;
            SignatureName = response.Signature_name;
            SignatureQualite = response.Signature_qualite;
            DenominationSiChangement = response.Denomination_si_changement;
            BsffNumero = response.Bsff_numero;
            AdrRid140601Denomination = response.Adr_rid_140601_denomination;
            AdrRid140601DenominationAutre = response.Adr_rid_140601_denomination_autre;
            AdrRid160504Denomination = response.Adr_rid_160504_denomination;
            AdrRid160504DenominationAutre = response.Adr_rid_160504_denomination_autre;
            InstallationDestination = response.Installation_destination;
            IsActif = response.IsActif;
            // The server's Added_date and Last_modif_date replace the local dates, even when they
            // are null.
            AddDate = response.Added_date;
            EditDate = response.Last_modif_date;
        }
    }
}
