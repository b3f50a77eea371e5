/*
 * Supplies the display labels for each kind of business object, preferring wording sent by the
 * server and otherwise using built-in French or English text. TerminologyResponse is filled by
 * Newtonsoft.Json from an object whose keys, such as "client" or "intervention", each hold a
 * Terminology. Each Terminology carries label strings such as a plural name, a singular name and
 * titles for adding, editing, searching and listing. Every Get... property walks
 * Settings.Terminology, then one per-type entry, then one label field, and returns that label if
 * it is non-empty. If any step is null or the label is empty, it returns a hard-coded default
 * chosen by whether AppSettings.AppLanguage is exactly "fr_FR". No getter depends on another, so
 * they can be read in any order.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Evrelor.Models.Response
{
    /// <summary>
    /// Holds one Terminology entry per object type, bound to the JSON keys below. The Get...
    /// properties never read these instance properties. Each one reads
    /// Settings.Terminology instead, so every TerminologyResponse instance gives the same
    /// results, including one that was just deserialized and not yet stored.
    /// </summary>
    public class TerminologyResponse
    {
        /// <summary>
        /// Each JsonProperty attribute binds the lower-case JSON key to the property under it, and
        /// under Newtonsoft's defaults a key absent from the payload leaves that property null. If
        /// such an instance is the one held in Settings.Terminology, every getter for that object
        /// type falls back to its built-in default.
        /// </summary>
        [JsonProperty("client")]
        public Terminology TerClient { get; set; }
        [JsonProperty("address")]
        public Terminology TerAddress { get; set; }
        [JsonProperty("chemin")]
        public Terminology TerChemin { get; set; }
        [JsonProperty("equipment")]
        public Terminology TerEquipment { get; set; }
        [JsonProperty("contract")]
        public Terminology TerContract { get; set; }
        [JsonProperty("intervention")]
        public Terminology TerIntervention { get; set; }
        [JsonProperty("intervention_group")]
        public Terminology TerInterventionGroup { get; set; }
        [JsonProperty("issue")]
        public Terminology TerIssue { get; set; }
        [JsonProperty("user")]
        public Terminology TerUser { get; set; }
        [JsonProperty("media")]
        public Terminology TerMedia { get; set; }
        [JsonProperty("product")]
        public Terminology TerProduct { get; set; }
        [JsonProperty("vehicle")]
        public Terminology TerVehicle { get; set; }
        [JsonProperty("filiale")]
        public Terminology TerFiliale { get; set; }
        [JsonProperty("deal")]
        public Terminology TerDeal { get; set; }
        [JsonProperty("wiki")]
        public Terminology TerWiki { get; set; }

        /// <summary>
        /// Plural label for client records. The getters come in families, one per object type, and
        /// each member checks its own label field, so one family can mix server text with default
        /// text.
        /// </summary>
        public string GetClientName
        {
            // Computed on every read with no caching, so replacing Settings.Terminology
            // changes the result on the next access.
            get
            {
                // The && chain short-circuits left to right, so each null test guards the member
                // access after it; reordering the tests would throw NullReferenceException when
                // Settings.Terminology or its TerClient entry is null. IsNullOrEmpty sends an
                // empty "" name to the fallback, but a whitespace-only name such as " " passes and
                // is returned unchanged.
                if (Settings.Terminology != null && Settings.Terminology.TerClient != null && !string.IsNullOrEmpty(Settings.Terminology.TerClient.Name))
                    return Settings.Terminology.TerClient.Name;
                else
                {
                    // Equals on a string compares ordinally and case-sensitively, so only the
                    // literal "fr_FR" selects French; "fr_CA", "FR_fr" or "fr" all get the English
                    // text. AppLanguage must be non-null whenever this branch is reached, because
                    // Equals is called on it.
                    if (AppSettings.AppLanguage.Equals("fr_FR"))
                        return "Clients";
                    else
                        return "Customers";
                }
            }
        }

        /// <summary>
        /// Reads SingularName rather than Name, so the server may customise one of the two and
        /// leave the other to the default.
        /// </summary>
        public string GetClientSingularName
        {
            get
            {
                // Example: with TerClient = { Name = "Accounts", SingularName = "" },
                // GetClientName returns "Accounts", while this test fails on the empty string and
                // the getter returns "Client" or "Customer".
                if (Settings.Terminology != null && Settings.Terminology.TerClient != null && !string.IsNullOrEmpty(Settings.Terminology.TerClient.SingularName))
                    return Settings.Terminology.TerClient.SingularName;
                else
                {
                    if (AppSettings.AppLanguage.Equals("fr_FR"))
                        return "Client";
                    else
                        return "Customer";
                }
            }
        }

        public string GetTitleSearchClient
        {
            get
            {
                if (Settings.Terminology != null && Settings.Terminology.TerClient != null && !string.IsNullOrEmpty(Settings.Terminology.TerClient.SearchItems))
                    return Settings.Terminology.TerClient.SearchItems;
                else
                {
                    if (AppSettings.AppLanguage.Equals("fr_FR"))
                        return "Chercher\u00A0un\u00A0client";
                    else
                        return "Search Client";
                }
            }
        }

        /// <summary>
        /// Uses the EditItem field, and its French default is joined with non-breaking spaces in
        /// the same way as GetTitleSearchClient.
        /// </summary>
        public string GetTitleEditClient
        {
            get
            {
                if (Settings.Terminology != null && Settings.Terminology.TerClient != null && !string.IsNullOrEmpty(Settings.Terminology.TerClient.EditItem))
                    return Settings.Terminology.TerClient.EditItem;
                else
                {
                    if (AppSettings.AppLanguage.Equals("fr_FR"))
                        return "Éditer\u00A0un\u00A0client";
                    else
                        return "Edit Customer";
                }
            }
        }

        /// <summary>
        /// Plural label for addresses, read from TerAddress.Name. All four address getters share
        /// the TerAddress entry, so a null TerAddress sends all four to their defaults at once.
        /// </summary>
        public string GetAddressName
        {
            get
            {
                if (Settings.Terminology != null && Settings.Terminology.TerAddress != null && !string.IsNullOrEmpty(Settings.Terminology.TerAddress.Name))
                    return Settings.Terminology.TerAddress.Name;
                else
                {
                    if (AppSettings.AppLanguage.Equals("fr_FR"))
                        return "Adresses";
                    else
                        return "Addresses";
                }
            }
        }

        public string GetAddressSingularName
        {
            get
            {
                // Example: with Settings.Terminology non-null but TerAddress null, the chain stops
                // at the second test, so French users see "Adresse" and every other language sees
                // "address".
                if (Settings.Terminology != null && Settings.Terminology.TerAddress != null && !string.IsNullOrEmpty(Settings.Terminology.TerAddress.SingularName))
                    return Settings.Terminology.TerAddress.SingularName;
                else
                {
                    if (AppSettings.AppLanguage.Equals("fr_FR"))
                        return "Adresse";
                    else
                        return "address";
                }
            }
        }

        public string GetTitleSearchAddress
        {
            get
            {
                if (Settings.Terminology != null && Settings.Terminology.TerAddress != null && !string.IsNullOrEmpty(Settings.Terminology.TerAddress.SearchItems))
                    return Settings.Terminology.TerAddress.SearchItems;
                else
                {
                    if (AppSettings.AppLanguage.Equals("fr_FR"))
                        return "Chercher\u00A0une\u00A0adresse";
                    else
                        return "Search Address";
                }
            }
        }

        public string GetTitleAddNewAddress
        {
            get
            {
                if (Settings.Terminology != null && Settings.Terminology.TerAddress != null && !string.IsNullOrEmpty(Settings.Terminology.TerAddress.AddNew))
                    return Settings.Terminology.TerAddress.AddNew;
                else
                {
                    if (AppSettings.AppLanguage.Equals("fr_FR"))
                        return "Ajouter\u00A0une\u00A0adresse";
                    else
                        return "Add new address";
                }
            }
        }

        public string GetEquipmentName
        {
            get
            {
                if (Settings.Terminology != null && Settings.Terminology.TerEquipment != null && !string.IsNullOrEmpty(Settings.Terminology.TerEquipment.Name))
                    return Settings.Terminology.TerEquipment.Name;
                else
                {
                    if (AppSettings.AppLanguage.Equals("fr_FR"))
                        return "Équipements";
                    else
                        return "Equipments";
                }
            }
        }

        public string GetEquipmentSingularName
        {
            get
            {
                if (Settings.Terminology != null && Settings.Terminology.TerEquipment != null && !string.IsNullOrEmpty(Settings.Terminology.TerEquipment.SingularName))
                    return Settings.Terminology.TerEquipment.SingularName;
                else
                {
                    if (AppSettings.AppLanguage.Equals("fr_FR"))
                        return "Équipement";
                    else
                        return "Equipment";
                }
            }
        }

        public string GetTitleSearchEquipment
        {
            get
            {
                // An empty SearchItems from the server counts as missing: to change this title the
                // server has to send a non-empty string, because "" yields the default.
                if (Settings.Terminology != null && Settings.Terminology.TerEquipment != null && !string.IsNullOrEmpty(Settings.Terminology.TerEquipment.SearchItems))
                    return Settings.Terminology.TerEquipment.SearchItems;
                else
                {
                    if (AppSettings.AppLanguage.Equals("fr_FR"))
                        return "Chercher un équipement";
                    else
                        return "Search Equipment";
                }
            }
        }

        public string GetTitleAddNewEquipment
        {
            get
            {
                if (Settings.Terminology != null && Settings.Terminology.TerEquipment != null && !string.IsNullOrEmpty(Settings.Terminology.TerEquipment.AddNew))
                    return Settings.Terminology.TerEquipment.AddNew;
                else
                {
                    if (AppSettings.AppLanguage.Equals("fr_FR"))
                        return "Ajouter un équipement";
                    else
                        return "Add equipment";
                }
            }
        }

        /// <summary>
        /// Contract labels come from TerContract; for this type only the plural, singular and
        /// list-caption fields are consulted.
        /// </summary>
        public string GetContractName
        {
            get
            {
                if (Settings.Terminology != null && Settings.Terminology.TerContract != null && !string.IsNullOrEmpty(Settings.Terminology.TerContract.Name))
                    return Settings.Terminology.TerContract.Name;
                else
                {
                    if (AppSettings.AppLanguage.Equals("fr_FR"))
                        return "Contrats";
                    else
                        return "Contracts";
                }
            }
        }

        public string GetContractSingularName
        {
            get
            {
                if (Settings.Terminology != null && Settings.Terminology.TerContract != null && !string.IsNullOrEmpty(Settings.Terminology.TerContract.SingularName))
                    return Settings.Terminology.TerContract.SingularName;
                else
                {
                    if (AppSettings.AppLanguage.Equals("fr_FR"))
                        return "Contrat";
                    else
                        return "Contract";
                }
            }
        }

        /// <summary>
        /// Uses TableListCaption, a field separate from Name. The defaults are fixed strings, not
        /// built from GetContractName, so a server-renamed contract type still shows the default
        /// wording here when the caption itself is empty.
        /// </summary>
        public string GetTitleListContract
        {
            get
            {
                if (Settings.Terminology != null && Settings.Terminology.TerContract != null && !string.IsNullOrEmpty(Settings.Terminology.TerContract.TableListCaption))
                    return Settings.Terminology.TerContract.TableListCaption;
                else
                {
                    if (AppSettings.AppLanguage.Equals("fr_FR"))
                        return "Liste des contrats";
                    else
                        return "Search a contract";
                }
            }
        }

        /// <summary>
        /// Both branches return "Interventions", so without a server name the result does not
        /// depend on AppSettings.AppLanguage; the language check still runs and still needs a
        /// non-null value.
        /// </summary>
        public string GetInterventionName
        {
            get
            {
                if (Settings.Terminology != null && Settings.Terminology.TerIntervention != null && !string.IsNullOrEmpty(Settings.Terminology.TerIntervention.Name))
                    return Settings.Terminology.TerIntervention.Name;
                else
                {
                    if (AppSettings.AppLanguage.Equals("fr_FR"))
                        return "Interventions";
                    else
                        return "Interventions";
                }
            }
        }

        public string GetInterventionSingularName
        {
            get
            {
                if (Settings.Terminology != null && Settings.Terminology.TerIntervention != null && !string.IsNullOrEmpty(Settings.Terminology.TerIntervention.SingularName))
                    return Settings.Terminology.TerIntervention.SingularName;
                else
                {
                    if (AppSettings.AppLanguage.Equals("fr_FR"))
                        return "Intervention";
                    else
                        return "Intervention";
                }
            }
        }

        /// <summary>
        /// Intervention has the widest set of getters here, with add, edit and list titles, and
        /// each of them reads a different Terminology field.
        /// </summary>
        public string GetTitleAddNewIntervention
        {
            get
            {
                if (Settings.Terminology != null && Settings.Terminology.TerIntervention != null && !string.IsNullOrEmpty(Settings.Terminology.TerIntervention.AddNew))
                    return Settings.Terminology.TerIntervention.AddNew;
                else
                {
                    if (AppSettings.AppLanguage.Equals("fr_FR"))
                        return "Ajouter une intervention";
                    else
                        return "Add an intervention";
                }
            }
        }

        public string GetTitleEditIntervention
        {
            get
            {
                // Reads EditItem; the defaults are literal text and include neither the item's
                // name nor its number.
                if (Settings.Terminology != null && Settings.Terminology.TerIntervention != null && !string.IsNullOrEmpty(Settings.Terminology.TerIntervention.EditItem))
                    return Settings.Terminology.TerIntervention.EditItem;
                else
                {
                    if (AppSettings.AppLanguage.Equals("fr_FR"))
                        return "Éiter l'intervention";
                    else
                        return "Edit Intervention";
                }
            }
        }

        public string GetTitleListIntervention
        {
            get
            {
                // Reads TableListCaption, the same field GetTitleListContract uses on the contract
                // entry.
                if (Settings.Terminology != null && Settings.Terminology.TerIntervention != null && !string.IsNullOrEmpty(Settings.Terminology.TerIntervention.TableListCaption))
                    return Settings.Terminology.TerIntervention.TableListCaption;
                else
                {
                    if (AppSettings.AppLanguage.Equals("fr_FR"))
                        return "Liste d'interventions";
                    else
                        return "List of interventions";
                }
            }
        }

        /// <summary>
        /// Intervention groups have their own TerInterventionGroup entry, bound to the
        /// "intervention_group" key, and never fall back to the intervention labels.
        /// </summary>
        public string GetInterventionGroupName
        {
            get
            {
                if (Settings.Terminology != null && Settings.Terminology.TerInterventionGroup != null && !string.IsNullOrEmpty(Settings.Terminology.TerInterventionGroup.Name))
                    return Settings.Terminology.TerInterventionGroup.Name;
                else
                {
                    if (AppSettings.AppLanguage.Equals("fr_FR"))
                        return "Groupe d'interventions";
                    else
                        return "Intervention group";
                }
            }
        }

        /// <summary>
        /// The singular default equals the plural default in both languages, so the two group
        /// getters differ only when the server supplies separate Name and SingularName values.
        /// </summary>
        public string GetInterventionGroupSingularName
        {
            get
            {
                if (Settings.Terminology != null && Settings.Terminology.TerInterventionGroup != null && !string.IsNullOrEmpty(Settings.Terminology.TerInterventionGroup.SingularName))
                    return Settings.Terminology.TerInterventionGroup.SingularName;
                else
                {
                    if (AppSettings.AppLanguage.Equals("fr_FR"))
                        return "Groupe d'interventions";
                    else
                        return "Intervention group";
                }
            }
        }

        /// <summary>
        /// Issue labels come from TerIssue, bound to the "issue" key; name, singular name, add and
        /// edit titles are offered for this type.
        /// </summary>
        public string GetIssueName
        {
            get
            {
                if (Settings.Terminology != null && Settings.Terminology.TerIssue != null && !string.IsNullOrEmpty(Settings.Terminology.TerIssue.Name))
                    return Settings.Terminology.TerIssue.Name;
                else
                {
                    if (AppSettings.AppLanguage.Equals("fr_FR"))
                        return "Tickets";
                    else
                        return "Issues";
                }
            }
        }

        public string GetIssueSingularName
        {
            get
            {
                if (Settings.Terminology != null && Settings.Terminology.TerIssue != null && !string.IsNullOrEmpty(Settings.Terminology.TerIssue.SingularName))
                    return Settings.Terminology.TerIssue.SingularName;
                else
                {
                    if (AppSettings.AppLanguage.Equals("fr_FR"))
                        return "Ticket";
                    else
                        return "Issue";
                }
            }
        }

        public string GetTitleAddNewIssue
        {
            get
            {
                if (Settings.Terminology != null && Settings.Terminology.TerIssue != null && !string.IsNullOrEmpty(Settings.Terminology.TerIssue.AddNew))
                    return Settings.Terminology.TerIssue.AddNew;
                else
                {
                    // Reads AddNew; the French default is joined with non-breaking spaces like the
                    // client titles.
                    if (AppSettings.AppLanguage.Equals("fr_FR"))
                        return "Ajouter\u00A0un\u00A0ticket";
                    else
                        return "Add new issue";
                }
            }
        }

        public string GetTitleEditIssue
        {
            get
            {
                if (Settings.Terminology != null && Settings.Terminology.TerIssue != null && !string.IsNullOrEmpty(Settings.Terminology.TerIssue.EditItem))
                    return Settings.Terminology.TerIssue.EditItem;
                else
                {
                    if (AppSettings.AppLanguage.Equals("fr_FR"))
                        return "Éiter ticket";
                    else
                        return "Edit issue";
                }
            }
        }

        /// <summary>
        /// Returns the label for the user object type, read from TerUser.Name with the default
        /// "Utilisateurs" or "Users"; it is not the name of a signed-in user.
        /// </summary>
        public string GetUserName
        {
            get
            {
                if (Settings.Terminology != null && Settings.Terminology.TerUser != null && !string.IsNullOrEmpty(Settings.Terminology.TerUser.Name))
                    return Settings.Terminology.TerUser.Name;
                else
                {
                    if (AppSettings.AppLanguage.Equals("fr_FR"))
                        return "Utilisateurs";
                    else
                        return "Users";
                }
            }
        }

        public string GetUserSingularName
        {
            get
            {
                if (Settings.Terminology != null && Settings.Terminology.TerUser != null && !string.IsNullOrEmpty(Settings.Terminology.TerUser.SingularName))
                    return Settings.Terminology.TerUser.SingularName;
                else
                {
                    if (AppSettings.AppLanguage.Equals("fr_FR"))
                        return "Utilisateur";
                    else
                        return "User";
                }
            }
        }

        /// <summary>
        /// Reads SearchItems on TerUser; only the name, singular name and search title are offered
        /// for users.
        /// </summary>
        public string GetTitleSearchUser
        {
            get
            {
                if (Settings.Terminology != null && Settings.Terminology.TerUser != null && !string.IsNullOrEmpty(Settings.Terminology.TerUser.SearchItems))
                    return Settings.Terminology.TerUser.SearchItems;
                else
                {
                    if (AppSettings.AppLanguage.Equals("fr_FR"))
                        return "Rechercher un utilisateur";
                    else
                        return "Search User";
                }
            }
        }

        public string GetMediaName
        {
            get
            {
                if (Settings.Terminology != null && Settings.Terminology.TerMedia != null && !string.IsNullOrEmpty(Settings.Terminology.TerMedia.Name))
                    return Settings.Terminology.TerMedia.Name;
                else
                {
                    if (AppSettings.AppLanguage.Equals("fr_FR"))
                        return "Médias";
                    else
                        return "Media";
                }
            }
        }

        /// <summary>
        /// Falls back to the same strings as GetMediaName, so singular and plural agree unless the
        /// server sets SingularName.
        /// </summary>
        public string GetMediaSingularName
        {
            get
            {
                if (Settings.Terminology != null && Settings.Terminology.TerMedia != null && !string.IsNullOrEmpty(Settings.Terminology.TerMedia.SingularName))
                    return Settings.Terminology.TerMedia.SingularName;
                else
                {
                    if (AppSettings.AppLanguage.Equals("fr_FR"))
                        return "Médias";
                    else
                        return "Media";
                }
            }
        }

        /// <summary>
        /// Product getters read TerProduct, bound to the "product" key, and each of the four checks
        /// its own field.
        /// </summary>
        public string GetProductName
        {
            get
            {
                if (Settings.Terminology != null && Settings.Terminology.TerProduct != null && !string.IsNullOrEmpty(Settings.Terminology.TerProduct.Name))
                    return Settings.Terminology.TerProduct.Name;
                else
                {
                    if (AppSettings.AppLanguage.Equals("fr_FR"))
                        return "Produits";
                    else
                        return "Products";
                }
            }
        }

        public string GetProductSingularName
        {
            get
            {
                if (Settings.Terminology != null && Settings.Terminology.TerProduct != null && !string.IsNullOrEmpty(Settings.Terminology.TerProduct.SingularName))
                    return Settings.Terminology.TerProduct.SingularName;
                else
                {
                    if (AppSettings.AppLanguage.Equals("fr_FR"))
                        return "Produit";
                    else
                        return "Product";
                }
            }
        }

        public string GetTitleSearchProduct
        {
            get
            {
                if (Settings.Terminology != null && Settings.Terminology.TerProduct != null && !string.IsNullOrEmpty(Settings.Terminology.TerProduct.SearchItems))
                    return Settings.Terminology.TerProduct.SearchItems;
                else
                {
                    if (AppSettings.AppLanguage.Equals("fr_FR"))
                        return "Chercher un produit";
                    else
                        return "Search Product";
                }
            }
        }

        public string GetTitleAddNewProduct
        {
            get
            {
                if (Settings.Terminology != null && Settings.Terminology.TerProduct != null && !string.IsNullOrEmpty(Settings.Terminology.TerProduct.AddNew))
                    return Settings.Terminology.TerProduct.AddNew;
                else
                {
                    if (AppSettings.AppLanguage.Equals("fr_FR"))
                        return "Ajouter un produit";
                    else
                        return "Add product";
                }
            }
        }

        /// <summary>
        /// Both languages fall back to "Vehicles", so the French check has no effect on the result;
        /// only a non-empty TerVehicle.Name changes it.
        /// </summary>
        public string GetVehicleName
        {
            get
            {
                if (Settings.Terminology != null && Settings.Terminology.TerVehicle != null && !string.IsNullOrEmpty(Settings.Terminology.TerVehicle.Name))
                    return Settings.Terminology.TerVehicle.Name;
                else
                {
                    if (AppSettings.AppLanguage.Equals("fr_FR"))
                        return "Vehicles";
                    else
                        return "Vehicles";
                }
            }
        }

        /// <summary>
        /// Likewise both branches return "Vehicle" for the singular.
        /// </summary>
        public string GetVehicleSingularName
        {
            get
            {
                if (Settings.Terminology != null && Settings.Terminology.TerVehicle != null && !string.IsNullOrEmpty(Settings.Terminology.TerVehicle.SingularName))
                    return Settings.Terminology.TerVehicle.SingularName;
                else
                {
                    if (AppSettings.AppLanguage.Equals("fr_FR"))
                        return "Vehicle";
                    else
                        return "Vehicle";
                }
            }
        }

        /// <summary>
        /// Reads TerFiliale, bound to the "filiale" key. The French default is "Type d'activité"
        /// and every other language gets "Filiale"; the singular getter below returns the same
        /// pair.
        /// </summary>
        public string GetFilialeName
        {
            get
            {
                if (Settings.Terminology != null && Settings.Terminology.TerFiliale != null && !string.IsNullOrEmpty(Settings.Terminology.TerFiliale.Name))
                    return Settings.Terminology.TerFiliale.Name;
                else
                {
                    if (AppSettings.AppLanguage.Equals("fr_FR"))
                        return "Type d'activité";
                    else
                        return "Filiale";
                }
            }
        }

        public string GetFilialeSingularName
        {
            get
            {
                if (Settings.Terminology != null && Settings.Terminology.TerFiliale != null && !string.IsNullOrEmpty(Settings.Terminology.TerFiliale.SingularName))
                    return Settings.Terminology.TerFiliale.SingularName;
                else
                {
                    if (AppSettings.AppLanguage.Equals("fr_FR"))
                        return "Type d'activité";
                    else
                        return "Filiale";
                }
            }
        }
    }

    /// <summary>
    /// One set of labels for a single object type, filled from the snake_case keys of its JSON
    /// object. The TerminologyResponse getters read Name, SingularName, AddNew, EditItem,
    /// SearchItems and TableListCaption, and a null or empty value in any of those makes the
    /// matching getter return its built-in default. The other properties are filled from JSON in
    /// the same way.
    /// </summary>
    public class Terminology
    {
        [JsonProperty("name")]
        public string Name { get; set; }
        [JsonProperty("singular_name")]
        public string SingularName { get; set; }
        [JsonProperty("a_singular_name")]
        public string ASingularName { get; set; }
        [JsonProperty("add_new")]
        public string AddNew { get; set; }
        [JsonProperty("edit_item")]
        public string EditItem { get; set; }
        [JsonProperty("edit_item_num")]
        public string EditItemNum { get; set; }
        [JsonProperty("all_items")]
        public string AllItems { get; set; }
        [JsonProperty("table_list_caption")]
        public string TableListCaption { get; set; }
        [JsonProperty("stats")]
        public string Stats { get; set; }
        [JsonProperty("view_item")]
        public string ViewItem { get; set; }
        [JsonProperty("view_item_num")]
        public string ViewItemNum { get; set; }
        /// <summary>
        /// SearchItems feeds the GetTitleSearch... getters, which treat an empty string the same as
        /// null.
        /// </summary>
        [JsonProperty("search_items")]
        public string SearchItems { get; set; }
        [JsonProperty("count_items")]
        public string CountItems { get; set; }
        [JsonProperty("not_found")]
        public string NotFound { get; set; }
        [JsonProperty("not_found_in_trash")]
        public string NotFoundInTrash { get; set; }
        [JsonProperty("in_trash")]
        public string InTrash { get; set; }
    }
}
