/*
 * Represents one keyed field value tied to an intervention, stored as a row of the local SQLite
 * table Cerfa15497 and exchanged as JSON under short "c"-prefixed names. The response constructor
 * copies server fields, gives the row a fresh local Guid and derives a sort position from the key,
 * while UpdateFromResponse later refreshes that same row in place. For display, FieldType
 * classifies the key and DisplayValue turns the stored string into text, either by using it as an
 * index into one of the fixed choice lists or by looking it up in ListCerfa15497_NatureR, which
 * starts empty and must be filled before lookups can match.
 */
using Newtonsoft.Json;
using Evrelor.Models.Response;
using Evrelor.ViewModels.Issues;
using SQLite;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using TinyMvvm;
using Xamarin.Forms.Extensions;

namespace Evrelor.Models
{
    /// <summary>
    /// The choice lists below are instance initializers, so every row gets its own copies and
    /// replacing or editing one row's list leaves the others unchanged.
    /// </summary>
    [Table("Cerfa15497")]
    public class Cerfa15497 : BaseModel
    {
        #region Public properties
        /// <summary>
        /// Local key only: the response constructor assigns a new Guid on each call, so the
        /// server's identity for the row lives in ServerId.
        /// </summary>
        [SQLite.PrimaryKey]
        [JsonProperty("cId")]
        public Guid Id { get; set; }

        [JsonProperty("cIdServer")]
        public int ServerId { get; set; }

        [JsonProperty("cFkInterventionServerId")]
        public int FkInterventionServerId { get; set; }

        /// <summary>
        /// Neither constructor nor UpdateFromResponse sets this, so it stays Guid.Empty until
        /// assigned.
        /// </summary>
        [JsonProperty("cFkInterventionAppId")]
        public Guid FkInterventionAppId { get; set; }

        [JsonProperty("cKeyName")]
        public string KeyName { get; set; }

        /// <summary>
        /// Holds free text for most keys, but for list-backed keys it holds the decimal index of
        /// the chosen entry, and for cerfa15497_3_nature_r a key matched against
        /// ListCerfa15497_NatureR.
        /// </summary>
        [JsonProperty("cValue")]
        public string CerfaValue { get; set; }

        [JsonProperty("cIsActif")]
        public int IsActif { get; set; }

        [JsonProperty("cUserId")]
        public int UserId { get; set; }

        [JsonProperty("cAddDate")]
        public DateTime? AddDate { get; set; }

        [JsonProperty("cModifOn")]
        public DateTime? EditDate { get; set; }

        [JsonProperty("cSortOrderNumber")]
        public int SortOrderNumber { get; set; }

        /// <summary>
        /// Stored in the local table and, having neither JsonIgnore nor JsonProperty, also
        /// serialized under its own property name.
        /// </summary>
        public bool IsToSync { get; set; }

        /// <summary>
        /// Kept only in memory; its sole effect here is choosing the fallback text DisplayValue
        /// shows when no valid choice is stored.
        /// </summary>
        [JsonIgnore]
        [SQLite.Ignore]
        public bool IsEdit { get; set; }

        /// <summary>
        /// Classifies the key: 1 for keys whose value is an index into a choice list, 2 for the key
        /// resolved through ListCerfa15497_NatureR, 3 for the single gwp key, 0 for every other or
        /// empty key. The type-1 keys match the index-based cases in DisplayValue, so a new
        /// list-backed key has to be added to both switches.
        /// </summary>
        [JsonIgnore]
        [SQLite.Ignore]
        public int FieldType
        {
            get
            {
                if (string.IsNullOrEmpty(KeyName))
                    return 0;

                try
                {
                    switch (KeyName)
                    {
                        case "cerfa15497_4_nature":
                        case "cerfa15497_6_presence_systeme":
                        case "cerfa15497_7_qte_fluide":
                        case "cerfa15497_8_equipement":
                        case "cerfa15497_10_fuite_yesno":
                        case "cerfa1301_nature_locaux_1":
                        case "cerfa1301_nature_locaux_2":
                        case "cerfa15497_10_fuite1_reparation":
                        case "cerfa15497_10_fuite2_reparation":
                        case "cerfa15497_10_fuite3_reparation":
                        case "cerfa1301_nature_locaux_qualite":
                            return 1;

                        case "cerfa15497_3_nature_r":
                            return 2;

                        case "cerfa15497_11_qte_chargee_totale_gwp":
                            return 3;

                        default:
                            return 0;
                    }
                }
                catch { return 0; }
            }
        }

        /// <summary>
        /// An empty or null key yields an empty string without calling the GetValue extension.
        /// </summary>
        [JsonIgnore]
        [SQLite.Ignore]
        public string Title
        {
            get
            {
                if (string.IsNullOrEmpty(KeyName))
                    return "";
                return KeyName.GetValue();
            }
        }

        /// <summary>
        /// For list-backed keys, CerfaValue is parsed as an int and used as a position in the list;
        /// only positions from 1 to Count - 1 select a name, and position 0 or anything out of
        /// range falls back to entry 0 when IsEdit is set, otherwise to the literal "Choix".
        /// </summary>
        [JsonIgnore]
        [SQLite.Ignore]
        public string DisplayValue
        {
            get
            {
                if (string.IsNullOrEmpty(KeyName))
                    return "";

                // Any exception in the cases below, such as int.Parse failing on a null, empty or
                // non-numeric CerfaValue, makes the getter return an empty string instead of
                // "Choix".
                try
                {
                    switch (KeyName)
                    {
                        case "cerfa15497_4_nature":
                            // Example: CerfaValue "3" gives "Modification de l'équipement"; "0" or
                            // "9" fails the range test (the list has 9 entries) and gives "Choix";
                            // "-1" also gives "Choix".
                            return (int.Parse(CerfaValue) > 0 && int.Parse(CerfaValue) < ListCerfa15497_4_nature.Count) ? ListCerfa15497_4_nature[int.Parse(CerfaValue)].Name : ((IsEdit) ? ListCerfa15497_4_nature[0].Name : "Choix");

                        case "cerfa15497_6_presence_systeme":
                            // This key and cerfa15497_10_fuite_yesno share ListChoixOuiNon, so "1"
                            // shows "Oui" and "2" shows "Non".
                            return (int.Parse(CerfaValue) > 0 && int.Parse(CerfaValue) < ListChoixOuiNon.Count) ? ListChoixOuiNon[int.Parse(CerfaValue)].Name : ((IsEdit) ? ListChoixOuiNon[0].Name : "Choix");

                        case "cerfa15497_7_qte_fluide":
                            // This list has 10 entries, so valid stored values run from "1" to
                            // "9"; "9" shows "HFO: Q ≥ 100 kg" and "10" falls back.
                            return (int.Parse(CerfaValue) > 0 && int.Parse(CerfaValue) < ListCerfa15497_7_qte_fluide.Count) ? ListCerfa15497_7_qte_fluide[int.Parse(CerfaValue)].Name : ((IsEdit) ? ListCerfa15497_7_qte_fluide[0].Name : "Choix");

                        case "cerfa15497_8_equipement":
                            return (int.Parse(CerfaValue) > 0 && int.Parse(CerfaValue) < ListCerfa15497_8_equipement.Count) ? ListCerfa15497_8_equipement[int.Parse(CerfaValue)].Name : ((IsEdit) ? ListCerfa15497_8_equipement[0].Name : "Choix");

                        case "cerfa15497_10_fuite_yesno":
                            return (int.Parse(CerfaValue) > 0 && int.Parse(CerfaValue) < ListChoixOuiNon.Count) ? ListChoixOuiNon[int.Parse(CerfaValue)].Name : ((IsEdit) ? ListChoixOuiNon[0].Name : "Choix");

                        case "cerfa15497_10_fuite1_reparation":
                        case "cerfa15497_10_fuite2_reparation":
                        case "cerfa15497_10_fuite3_reparation":
                            // The three repair keys all read ListChoixRA: "1" shows "Réalisée "
                            // with its trailing space and "2" shows "A faire".
                            return (int.Parse(CerfaValue) > 0 && int.Parse(CerfaValue) < ListChoixRA.Count) ? ListChoixRA[int.Parse(CerfaValue)].Name : ((IsEdit) ? ListChoixRA[0].Name : "Choix");

                        case "cerfa1301_nature_locaux_1":
                            return (int.Parse(CerfaValue) > 0 && int.Parse(CerfaValue) < ListCerfa1301_nature_locaux_1.Count) ? ListCerfa1301_nature_locaux_1[int.Parse(CerfaValue)].Name : ((IsEdit) ? ListCerfa1301_nature_locaux_1[0].Name : "Choix");

                        case "cerfa1301_nature_locaux_2":
                            return (int.Parse(CerfaValue) > 0 && int.Parse(CerfaValue) < ListCerfa1301_nature_locaux_2.Count) ? ListCerfa1301_nature_locaux_2[int.Parse(CerfaValue)].Name : ((IsEdit) ? ListCerfa1301_nature_locaux_2[0].Name : "Choix");

                        case "cerfa1301_nature_locaux_qualite":
                            return (int.Parse(CerfaValue) > 0 && int.Parse(CerfaValue) < ListCerfa1301_nature_locaux_qualite.Count) ? ListCerfa1301_nature_locaux_qualite[int.Parse(CerfaValue)].Name : ((IsEdit) ? ListCerfa1301_nature_locaux_qualite[0].Name : "Choix");

                        case "cerfa15497_3_nature_r":
                            // Matches the stored value against each entry's KeyName, the first
                            // match wins, and the result is "key : description"; with no match,
                            // including while the list is still empty, the raw value is returned
                            // unchanged.
                            var nat = ListCerfa15497_NatureR.Find((cer) => cer.KeyName.Equals(CerfaValue));
                            if (nat != null)
                                return $"{CerfaValue} : {nat.CerfaValue}";
                            else return CerfaValue;

                        // Free-text keys and the gwp key of FieldType 3 land here and show the
                        // stored string as is.
                        default:
                            return CerfaValue;
                    }
                }
                catch { return ""; }
            }
        }

        /// <summary>
        /// Backing field for the property below; the property setter goes through the base class
        /// SetProperty rather than assigning directly.
        /// </summary>
        ObservableCollection<CheckboxObj> listCerfa1301_nature_travaux_elements_affectes;

        /// <summary>
        /// Not stored in SQLite, but with no JsonIgnore it is included when the row is serialized
        /// to JSON.
        /// </summary>
        [SQLite.Ignore]
        public ObservableCollection<CheckboxObj> ListCerfa1301_nature_travaux_elements_affectes
        {
            get => listCerfa1301_nature_travaux_elements_affectes;
            set => SetProperty(ref listCerfa1301_nature_travaux_elements_affectes, value);
        }

        ObservableCollection<CheckboxObj> listCerfa1301_nature_travaux;

        [SQLite.Ignore]
        public ObservableCollection<CheckboxObj> ListCerfa1301_nature_travaux
        {
            get => listCerfa1301_nature_travaux;
            set => SetProperty(ref listCerfa1301_nature_travaux, value);
        }

        /// <summary>
        /// Each list keeps entry i at position i with Id i, and DisplayValue indexes by position,
        /// so reordering or inserting entries changes the meaning of values already stored. Entry 0
        /// is the "Choix" placeholder that DisplayValue uses as its fallback.
        /// </summary>
        [SQLite.Ignore]
        [JsonIgnore]
        public List<NewIssueViewModel.Status> ListCerfa1301_nature_locaux_1 { get; set; } = new List<NewIssueViewModel.Status>()
        {
            new NewIssueViewModel.Status(0, "Choix", "", false),
            new NewIssueViewModel.Status(1, "Maison ou immeuble individuel", "", false),
            new NewIssueViewModel.Status(2, "Immeuble collectif", "", false),
            new NewIssueViewModel.Status(3, "Appartement individuel", "", false),
            new NewIssueViewModel.Status(4, "Maintenance de l'équipement", "", false),
            new NewIssueViewModel.Status(5, "Autre (précisez la nature du local à usage d'habitation)", "", false)
        };

        [SQLite.Ignore]
        [JsonIgnore]
        public List<NewIssueViewModel.Status> ListCerfa1301_nature_locaux_2 { get; set; } = new List<NewIssueViewModel.Status>()
        {
            new NewIssueViewModel.Status(0, "Choix", "", false),
            new NewIssueViewModel.Status(1, "Un local affecté exclusivement ou principalement à l'habitation", "", false),
            new NewIssueViewModel.Status(2, "Des pièces affectées exclusivement à l'habitation situées dans un local affecté pour moins de 50% à cet usage", "", false),
            new NewIssueViewModel.Status(3, "Des parties communes de locaux affectés exclusivement ou principalement à l'habitation dans une proportion de ... millièmes de l'immeuble", "", false),
            new NewIssueViewModel.Status(4, "Un local antérieurement affecté à un usage autre que d'habitation et transformé à cet usage", "", false)
        };

        [SQLite.Ignore]
        [JsonIgnore]
        public List<NewIssueViewModel.Status> ListCerfa1301_nature_locaux_qualite { get; set; } = new List<NewIssueViewModel.Status>()
        {
            new NewIssueViewModel.Status(0, "Choix", "", false),
            new NewIssueViewModel.Status(1, "Propriétaire", "", false),
            new NewIssueViewModel.Status(2, "Locataire", "", false),
            new NewIssueViewModel.Status(3, "Autre (précisez votre qualité)", "", false)
        };

        [SQLite.Ignore]
        [JsonIgnore]
        public List<NewIssueViewModel.Status> ListCerfa15497_4_nature { get; set; } = new List<NewIssueViewModel.Status>()
        {
            new NewIssueViewModel.Status(0, "Choix", "", false),
            new NewIssueViewModel.Status(1, "Assemblage de l'équipement", "", false),
            new NewIssueViewModel.Status(2, "Mise en service de l'équipement", "", false),
            new NewIssueViewModel.Status(3, "Modification de l'équipement", "", false),
            new NewIssueViewModel.Status(4, "Maintenance de l'équipement", "", false),
            new NewIssueViewModel.Status(5, "Contrôle d'étanchéité périodique", "", false),
            new NewIssueViewModel.Status(6, "Contrôle d'étanchéité non périodique", "", false),
            new NewIssueViewModel.Status(7, "Démantèlement", "", false),
            new NewIssueViewModel.Status(8, "Autre (préciser)", "", false)
        };

        /// <summary>
        /// Used for two keys: cerfa15497_6_presence_systeme and cerfa15497_10_fuite_yesno.
        /// </summary>
        [SQLite.Ignore]
        [JsonIgnore]
        public List<NewIssueViewModel.Status> ListChoixOuiNon { get; set; } = new List<NewIssueViewModel.Status>()
        {
            new NewIssueViewModel.Status(0, "Choix", "", false),
            new NewIssueViewModel.Status(1, "Oui", "", false),
            new NewIssueViewModel.Status(2, "Non", "", false)
        };

        [SQLite.Ignore]
        [JsonIgnore]
        public List<NewIssueViewModel.Status> ListChoixRA { get; set; } = new List<NewIssueViewModel.Status>()
        {
            new NewIssueViewModel.Status(0, "Choix", "", false),
            new NewIssueViewModel.Status(1, "Réalisée ", "", false),
            new NewIssueViewModel.Status(2, "A faire", "", false)
        };

        [SQLite.Ignore]
        [JsonIgnore]
        public List<NewIssueViewModel.Status> ListCerfa15497_7_qte_fluide { get; set; } = new List<NewIssueViewModel.Status>()
        {
            new NewIssueViewModel.Status(0, "Choix", "", false),
            new NewIssueViewModel.Status(1, "HCFC 2 kg ≤ Q < 30 kg", "", false),
            new NewIssueViewModel.Status(2, "HCFC: 30 kg ≤ Q < 300 kg", "", false),
            new NewIssueViewModel.Status(3, "HCFC: Q ≥ 300 kg", "", false),
            new NewIssueViewModel.Status(4, "HFC/PFC 5 t ≤ teqC02 < 50t", "", false),
            new NewIssueViewModel.Status(5, "HFC/PFC: 50t ≤ teqC02 < 500 t", "", false),
            new NewIssueViewModel.Status(6, "HFC/PFC: Q ≥ 500 t", "", false),
            new NewIssueViewModel.Status(7, "HFO: 1 kg ≤ Q < 10 kg", "", false),
            new NewIssueViewModel.Status(8, "HFO: 10 kg ≤ Q < 100 kg", "", false),
            new NewIssueViewModel.Status(9, "HFO: Q ≥ 100 kg", "", false)
        };

        [SQLite.Ignore]
        [JsonIgnore]
        public List<NewIssueViewModel.Status> ListCerfa15497_8_equipement { get; set; } = new List<NewIssueViewModel.Status>()
        {
            new NewIssueViewModel.Status(0, "Choix", "", false),
            new NewIssueViewModel.Status(1, "Sans système de détection : 12 mois", "", false),
            new NewIssueViewModel.Status(2, "Sans système de détection : 6 mois", "", false),
            new NewIssueViewModel.Status(3, "Sans système de détection : 3 mois", "", false),
            new NewIssueViewModel.Status(4, "Avec système de détection : 24 mois", "", false),
            new NewIssueViewModel.Status(5, "Avec système de détection : 12 mois ", "", false),
            new NewIssueViewModel.Status(6, "Avec système de détection : 6 mois ", "", false)
        };

        /// <summary>
        /// Starts empty; cerfa15497_3_nature_r values only gain a description in DisplayValue after
        /// entries are put here.
        /// </summary>
        [SQLite.Ignore]
        [JsonIgnore]
        public List<Cerfa15497NatureR> ListCerfa15497_NatureR { get; set; } = new List<Cerfa15497NatureR>();
        #endregion

        #region Class methods
        public Cerfa15497() { }

        /// <summary>
        /// Copies ServerId, FkInterventionServerId, KeyName, CerfaValue, IsActif and EditDate from
        /// the response. AddDate, UserId, FkInterventionAppId and IsToSync stay at their default
        /// values here.
        /// </summary>
        public Cerfa15497(Cerfa15497Response response)
        {
            Id = Guid.NewGuid();
            ServerId = response.ServerId;
            FkInterventionServerId = response.FkInterventionServerId;
            KeyName = response.KeyName;
            CerfaValue = response.CerfaValue;
            IsActif = response.IsActif;
            EditDate = response.LastModifDate;

            #region Sort Order Number
            // Places known keys in a fixed order from 1 to 27, for example
            // cerfa15497_10_fuite2_localisation gets 13, so they sort in that sequence.
            switch (KeyName)
            {
                case "cerfa15497_3_identification":
                    SortOrderNumber = 1;
                    break;

                case "cerfa15497_3_nature_r":
                    SortOrderNumber = 2;
                    break;

                case "cerfa15497_3_charge":
                    SortOrderNumber = 3;
                    break;

                case "cerfa15497_3_tonnage":
                    SortOrderNumber = 4;
                    break;

                case "cerfa15497_4_nature":
                    SortOrderNumber = 5;
                    break;

                case "cerfa15497_4_autre":
                    SortOrderNumber = 6;
                    break;

                case "cerfa15497_4_commentaire":
                    SortOrderNumber = 7;
                    break;

                case "cerfa15497_6_presence_systeme":
                    SortOrderNumber = 8;
                    break;

                case "cerfa15497_7_qte_fluide":
                    SortOrderNumber = 9;
                    break;

                case "cerfa15497_8_equipement":
                    SortOrderNumber = 10;
                    break;

                case "cerfa15497_10_fuite_yesno":
                    SortOrderNumber = 11;
                    break;

                case "cerfa15497_10_fuite1_localisation":
                    SortOrderNumber = 12;
                    break;

                case "cerfa15497_10_fuite2_localisation":
                    SortOrderNumber = 13;
                    break;

                case "cerfa15497_10_fuite3_localisation":
                    SortOrderNumber = 14;
                    break;

                case "cerfa15497_10_fuite1_reparation":
                    SortOrderNumber = 15;
                    break;

                case "cerfa15497_10_fuite2_reparation":
                    SortOrderNumber = 16;
                    break;

                case "cerfa15497_10_fuite3_reparation":
                    SortOrderNumber = 17;
                    break;

                case "cerfa15497_11_qte_chargee_totale":
                    SortOrderNumber = 18;
                    break;

                case "cerfa15497_11_qte_chargee_vierge":
                    SortOrderNumber = 19;
                    break;

                case "cerfa15497_11_qte_chargee_recycle":
                    SortOrderNumber = 20;
                    break;

                case "cerfa15497_11_qte_chargee_regeneree":
                    SortOrderNumber = 21;
                    break;

                case "cerfa15497_11_qte_recuperee_totale":
                    SortOrderNumber = 22;
                    break;

                case "cerfa15497_11_qte_recuperee_traitement":
                    SortOrderNumber = 23;
                    break;

                case "cerfa15497_11_qte_recuperee_reutilisation":
                    SortOrderNumber = 24;
                    break;

                case "cerfa15497_11_contenant":
                    SortOrderNumber = 25;
                    break;

                case "cerfa15497_signature_name":
                    SortOrderNumber = 26;
                    break;

                case "cerfa15497_signature_qualite":
                    SortOrderNumber = 27;
                    break;

                // Any key not listed, including cerfa15497_11_qte_chargee_totale_gwp and all
                // cerfa1301 keys, gets 99 and so sorts after every listed key.
                default:
                    SortOrderNumber = 99;
                    break;
            }
            #endregion
        }

        /// <summary>
        /// Refreshes an existing row in place: Id, ServerId and FkInterventionServerId are kept,
        /// and SortOrderNumber is not recomputed, so it keeps the value derived from the key at
        /// construction even if the key changes.
        /// </summary>
        public void UpdateFromResponse(Cerfa15497Response response)
        {
            KeyName = response.KeyName;
            CerfaValue = response.CerfaValue;
            IsActif = response.IsActif;
            EditDate = response.LastModifDate;
        }
        #endregion

        /// <summary>
        /// A checkbox entry with a string Id, display Name and IsChecked state that starts false
        /// unless a value is given.
        /// </summary>
        public class CheckboxObj
        {
            public string Id { get; set; }
            public string Name { get; set; }
            public bool IsChecked { get; set; }

            public CheckboxObj(string id, string name, bool value = false)
            {
                Id = id;
                Name = name;
                IsChecked = value;
            }
        }
    }
}
