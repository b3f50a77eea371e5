// Stand-in for the workspace's REST back end: the row types of its sync format (type code,
// numbered wire fields, owner, POST key rules). Program.cs documents the same table for readers.
using System.Text.Json.Nodes;

namespace Evrelor.Server
{
    /// <summary>
    /// One row type: its type code ("i"), its list name (group key in GET replies and POST bodies),
    /// its fields in wire order (index = JSON key "0", "1", …; "_" = no such key) and the rules
    /// used when the app posts rows of this type.
    /// </summary>
    public sealed class Schema
    {
        // code | list | fields | owner fields | parent "Field>code" ("*" = by LinkTable) | code field ("$" = text)
        //      | POST key prefix | POST aliases "key=Field;…" ("k" = app id) | links "postKey>Field>code;…" ("*" = by LinkTable)
        // Order matters for POST: parents come before the rows that point at them.
        private static readonly string[] Table =
        {
            "usr|users|_,ServerId,FullName,Email,Phone,Rang,IsActif,EditDate,Uuid||||||",
            "fil|filiales|_,ServerId,Nom,IsActif,EditDate||||||",
            "intc|intervention_categories|_,ServerId,Title,Comment,ColorHex,IsEnable,LastUpdate||||||",
            "cli|clients|_,ServerId,Code,Title,Societe,Nom,Prenom,Email,PhoneFixe,PhoneMobile,PhonePro,Fax,Comment,IsActif,AddDate,EditDate,IntervenantIds,ManagerIds|||Code$|||",
            "adr|addresses|_,ServerId,FkClientServerId,Code,Societe,Nom,Prenom,Email,Phone,Adresse,CodePostal,Ville,Instructions,Comment,Latitude,Longitude,IsActif,AddDate,EditDate|||Code$|||FkClientAppliId>FkClientServerId>cli",
            "cat|groups|_,ServerId,Title,ClientId,AddressId,IsClosed,StartDate,EndDate,ContactName,ContactPhone,ContactEmail,Comment,IsActif,EditDate||||||",
            "grm|group_members|_,ServerId,FkCategoryServerId,FkUserServerId,IsLeader,IsActif,EditDate||FkCategoryServerId>cat||||",
            "con|contracts|_,ServerId,CodeId,ConCode,Title,IsActif,EditDate||||||",
            "veh|vehicles|_,ServerId,Title,FkUserServerId,IsActif,EditDate||||||",
            "tsk|tasks|_,ServerId,Nom,Minute,IsActif,EditDate||||||",
            "set|settings|_,ServerId,Name,Value,UserId,EditDate|UserId|||||",
            "pro|products|_,ServerId,FkCategorieId,CodeId,FkSupplierId,FkFilialeId,Nom,Code,CodeAlt,Comment,PurchasePuHt,PurchasePuTtc,PurchaseTxTax,PurchaseCostPerc,SellPuHt,SellPuTtc,SellTxTax,Quantity,ModifDate,AddDate,IsActif,Supplier|||CodeId|pro|proAppliId=k;proServerId=ServerId;proOn=IsActif;proModifOn=ModifDate|",
            "equc|equipment_categories|AddDate,ServerId,Nom,IsActif,EditDate,Nonce||||||",
            "equ|equipements|_,ServerId,CodeId,Code,Title,FkCategoryServerId,FkClientServerId,FkAddressServerId,DateInstall,Comment,IsActif,EditDate,DateBuy|||CodeId|||FkClientAppliId>FkClientServerId>cli;FkAddressAppliId>FkAddressServerId>adr",
            "ga|gammes|_,ServerId,CodeId,Title,Code,Hour,Minute,RecurrencePeriodicite,RecurrenceRepeat,Comment,AddedDate,LastModifDate||||||",
            "leg|link_equipment_gammes|_,FkEquipmentId,FkGammeId,AddedDate,LastModifDate||||||",
            "int|interventions|_,ServerId,Code,Nom,FkClientServerId,FkAddressServerId,FkUserServerId,FkCategoryServerId,FkInterventionCategoryServerId,FkFilialeServerId,Priority,IsDone,IntLock,PlanningDateStart,PlanningDateEnd,PlanningHourStart,PlanningHourEnd,PlanningComment,DoneDateStart,DoneDateEnd,DoneHourStart,DoneHourEnd,DoneComment,TotalTTC,TotalAmountOfTax,IsActif,AddDate,EditDate,FkParentServerId,FkContractServerId|FkUserServerId||Code||FkUserServerlId=FkUserServerId|FkClientAppId>FkClientServerId>cli;FkAddressAppId>FkAddressServerId>adr;FkParentAppId>FkParentServerId>int",
            "lie|link_intervention_equipments|_,ServerId,FkInterventionServerId,FkEquipmentServerId,IsActif,AddDate,EditDate||FkInterventionServerId>int||||FkInterventionAppliId>FkInterventionServerId>int;FkEquipmentAppliId>FkEquipmentServerId>equ",
            "lip|link_intervention_products|_,ServerId,FkInterventionServerId,FkProductServerId,Quantity,MoreInfo,PriceUnit,RateOfTax,IsActif,EditDate||FkInterventionServerId>int||||FkInterventionAppliId>FkInterventionServerId>int;FkProductAppliId>FkProductServerId>pro",
            "liv|link_intervention_vehicles|_,ServerId,FkInterventionServerId,FkVehicleServerId,IsActif,EditDate||FkInterventionServerId>int||||FkInterventionAppliId>FkInterventionServerId>int",
            "lit|link_intervention_tasks|_,ServerId,FkInterventionServerId,FkTaskServerId,IsDone,Minute,IsActif,EditDate||FkInterventionServerId>int||||FkInterventionAppliId>FkInterventionServerId>int",
            "lii|link_intervention_issues|_,ServerId,FkInterventionServerId,FkIssueServerId,IsActif,EditDate||FkInterventionServerId>int||||",
            "bo|bottles|_,ServerId,CodeNumber,Title,Code,BoType,Supplier,Fluid,Quantity,Tare,DeliveryDate,ReturnDate,Comment,LastModif,IsActif||||||",
            "cnr|cerfa_natures_r|_,ServerId,KeyName,CerfaValue,AddDate,LastModifDate||||||",
            "c15497n|cerfa15497_sheets|_,ServerId,Code_id,Code_intervention_id,Nature_r,Identification,Charge,Tonnage,Nature,Autre,Commentaire,Presence_systeme,Qte_fluide,Equipement,Fuite_yesno,Fuite1_localisation,Fuite2_localisation,Fuite3_localisation,Fuite1_reparation,Fuite2_reparation,Fuite3_reparation,Contenant,Qte_chargee_totale,Qte_chargee_vierge,Qte_chargee_recycle,Qte_chargee_regeneree,Qte_recuperee_totale,Qte_recuperee_traitement,Qte_recuperee_reutilisation,Signature_name,Signature_qualite,Added_date,Last_modif_date,IsActif,Fk_intervention_id,Qte_chargee_totale_Gwp,Denomination_si_changement,Bsff_numero,Adr_rid_140601_denomination,Adr_rid_140601_denomination_autre,Adr_rid_160504_denomination,Adr_rid_160504_denomination_autre,Installation_destination||Fk_intervention_id>int|Code_id||cId=k;c15497Id=ServerId;c15497FkInterventionId=Fk_intervention_id;c154973NatureR=Nature_r;c154973Identification=Identification;c154973Charge=Charge;c154973Tonnage=Tonnage;c154974Nature=Nature;c154974Autre=Autre;c154974Commentaire=Commentaire;c154976PresenceSysteme=Presence_systeme;c154977QteFluide=Qte_fluide;c154978Equipement=Equipement;c1549710FuiteYesNo=Fuite_yesno;c1549710Fuite1Localisation=Fuite1_localisation;c1549710Fuite2Localisation=Fuite2_localisation;c1549710Fuite3Localisation=Fuite3_localisation;c1549710Fuite1Reparation=Fuite1_reparation;c1549710Fuite2Reparation=Fuite2_reparation;c1549710Fuite3Reparation=Fuite3_reparation;c1549711Contenant=Contenant;c1549711QteChargeeTotale=Qte_chargee_totale;c1549711QteChargeeTotaleGwp=Qte_chargee_totale_Gwp;c15497QteChargeeVierge=Qte_chargee_vierge;c1549711QteChargeeRecyclee=Qte_chargee_recycle;c1549711QteChargeeRegeneree=Qte_chargee_regeneree;c1549711QteRecupereeTotale=Qte_recuperee_totale;c1549711QteRecupereeTraitement=Qte_recuperee_traitement;c1549711QteRecupereeReutilisation=Qte_recuperee_reutilisation;c15497SignatureName=Signature_name;c15497SignatureQualite=Signature_qualite;c1549711DenominationSiChangement=Denomination_si_changement;c1549711BsffNumero=Bsff_numero;c1549712AdrRid140601Denomination=Adr_rid_140601_denomination;c1549712AdrRid140601DenominationAutre=Adr_rid_140601_denomination_autre;c1549712AdrRid160504Denomination=Adr_rid_160504_denomination;c1549712AdrRid160504DenominationAutre=Adr_rid_160504_denomination_autre;c1549713InstallationDestination=Installation_destination;c15497IsActif=IsActif;c15497AddDate=Added_date;c15497ModifOn=Last_modif_date|c15497FkInterventionAppId>Fk_intervention_id>int",
            "c15497|cerfa15497_values|_,ServerId,FkInterventionServerId,KeyName,CerfaValue,IsActif,LastModifDate||FkInterventionServerId>int||c|cId=k;cIdServer=ServerId;cValue=CerfaValue;cModifOn=LastModifDate|cFkInterventionAppId>FkInterventionServerId>int",
            "cb|cerfa_bottles|_,ServerId,FkInterventionServerId,FkBottleServerId,FkCerfa15497ServerId,AmountFluid,LastModif,IsActif||FkInterventionServerId>int||cb|cbAppliId=k;cbId=ServerId;cbBottleId=FkBottleServerId;cbInterventionId=FkInterventionServerId;cbCerfa15497Id=FkCerfa15497ServerId;cbAmount=AmountFluid;cbIsActive=IsActif|cbInterventionUuid>FkInterventionServerId>int;cbCerfa15497Uuid>FkCerfa15497ServerId>c15497n",
            "is|ratings|_,ServerId,FkInterventionId,Rating,Comment,Nonce,CodeId,ModifOn,IsActif||FkInterventionId>int|CodeId|is|isId=k;isIdServer=ServerId;isOn=IsActif;isModifOn=ModifOn|isFkInterventionAppliId>FkInterventionId>int",
            "abt|absence_types|_,ServerId,Name,TypeOfAbsenceType,Comment,IsActif,EditDate||||||",
            "abs|absences|_,ServerId,FkUserId,FkTypeId,Code,Status,InHour,DateStartType,DateStart,HourStart,DateEndType,DateEnd,HourEnd,Comment,IsActif,EditDate,FromRequest|FkUserId||Code|abs|absAppliId=k;absId=ServerId;absOn=IsActif;absModifOn=EditDate|",
            "exc|expense_categories|_,ServerId,Name,EditDate,IsActif||||||",
            "ex|expenses|_,ServerId,Code,FkUserId,FkCategoryServerId,StatusIndex,ExDate,CachePrice,CacheAmountOfTax,CachePriceWithTax,Comment,EditDate,IsActif|FkUserId||Code$|ex|exId=k;exIdServer=ServerId;exFkUserServerId=FkUserId;exDate=ExDate;exType=StatusIndex;exOn=IsActif;exModifOn=EditDate|",
            "exp|expenses_lines|_,ServerId,FkExpenseId,Name,PriceUnit,PriceUnitWithTax,TotalPrice,TotalPriceWithTax,RateOfTax,AmountOfTax,Qty,Position,EditDate,IsActif||FkExpenseId>ex||exp|expId=k;expIdServer=ServerId;expLabel=Name;expOn=IsActif;expModifOn=EditDate|expFkExpenseUUID>FkExpenseId>ex",
            "inv|invoices|_,ServerId,CodeId,InvoiceNumber,IsQuote,FkClientServerId,FkAddressServerId,FkInterventionAddressServerId,FkInterventionServerId,FkUserServerId,IDate,StatusNumber,CachePtHt,CacheAmountOfTax,CacheTotalToPay,Comment,IsActif,EditDate|FkUserServerId||CodeId|||FkClientAppliId>FkClientServerId>cli;FkAddressAppliId>FkAddressServerId>adr;FkInterventionAppliId>FkInterventionServerId>int",
            "invl|invoice_lines|_,ServerId,FkInvoiceServerId,FkProductServerId,Label,LineType,Quantity,PriceUnit,RateOfTax,PercentDiscount,TotalPrice,AmountOfTax,TotalDiscount,TotalPriceWithTax,Position,IsActif,EditDate||FkInvoiceServerId>inv||||FkInvoiceAppliId>FkInvoiceServerId>inv;FkProductAppliId>FkProductServerId>pro",
            "iss|issues|_,ServerId,CodeId,Title,Description,FkClientServerId,FkAddressServerId,FkUserServerId,FkFilialeServerId,Priority,DateStart,IsClosed,IsActif,EditDate|FkUserServerId||CodeId|||FkClientAppliId>FkClientServerId>cli;FkAddressAppliId>FkAddressServerId>adr",
            "isr|issue_replies|_,ServerId,FkIssueServerId,FkUserServerId,OwnerName,Message,IsInternalUser,AddDate,IsActif,EditDate||FkIssueServerId>iss||||FkIssueAppliId>FkIssueServerId>iss",
            "lise|link_issue_equipments|_,ServerId,FkEquipementServerId,FkIssueServerId,IsActif,AddDate,EditDate||FkIssueServerId>iss||lise|liseId=k;liseIdServer=ServerId;liseEquipmentId=FkEquipementServerId;liseIssId=FkIssueServerId;liseLinkIsActive=IsActif|liseEquipmentUuid>FkEquipementServerId>equ;liseIssUuid>FkIssueServerId>iss",
            "msg|messages|_,ServerId,FkUserFromServerId,FkUserToServerId,Content,AddDate,IsRead,IsActif,EditDate,Title|FkUserFromServerId,FkUserToServerId|||||",
            "trc|tracking_categories|AddDate,ServerId,Code,Title,IsActif,SynchronizationDate,Sort||||||",
            "tra|trackings|_,ServerId,Nonce,Date,FkUserServerId,FkCategoryServerId,Comment,IsActif,EditDate|FkUserServerId|||||",
            "mg|universal_modules|_,ServerId,CodeId,Title,HasUser,HasClient,HasPortailClient,HasDate,HasPeriod,HasLocation,HasPublicPage,HasRss,HasICal,OnPlanning,OnMap,Comment,IsFavorite,LastModifDate,IsActif||||||",
            "mi|universal_items|_,ServerId,FkModuleId,FkUserId,FkClientId,FkAdresseId,FkFilialeId,CodeId,Title,Comment,Date,DateStart,DateEnd,HourStart,HourEnd,Code,Amount,Longtitude,Latitude,IsFavorite,IsActif,LastModifDate|FkUserId|||||",
            "un|unites|_,ServerId,Title,FieldType,LinkTableName,Position,IsActif,FkParentServerId||||||",
            "uli|unite_items|_,ServerId,UniteServerId,Value,Position,IsActif||||||",
            "med|medias|_,ServerId,FileName,FilePath,FileMime,Legend,Type,Year,Month,AddDate,EditDate,IsActif||||||",
            "medl|media_links|_,ServerId,FkMediaServerId,FkColumnServerId,LinkTable,IsActif,AddDate,EditDate||FkColumnServerId>*||||FkMediaAppliId>FkMediaServerId>med;FkColumnAppliId>FkColumnServerId>*",
            "unl|unite_links|_,ServerId,FkUniteServerId,LinkTableName,FkLinkServerId,UniteValue,UniteDisplay,IsActif,EditDate||FkLinkServerId>*||||FkLinkAppliId>FkLinkServerId>*",
        };

        /// <summary>
        /// Type code of the rows a MediaLink.LinkTable / UniteLink.LinkTableName points at.
        /// </summary>
        public static readonly Dictionary<string, string> LinkTables = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            ["intervention"] = "int", ["equipement"] = "equ", ["org_equipement"] = "equ", ["equipment"] = "equ",
            ["expense"] = "ex", ["issue"] = "iss", ["issue_reply"] = "isr", ["invoice"] = "inv", ["quote"] = "inv",
            ["message"] = "msg", ["client"] = "cli", ["address"] = "adr", ["category"] = "cat", ["group"] = "cat",
            ["product"] = "pro", ["absence"] = "abs",
        };

        /// <summary>
        /// Type code of the row a media link or custom-field value is attached to.
        /// </summary>
        public static string TableCode(JsonObject row) =>
            LinkTables.GetValueOrDefault((row["LinkTable"] ?? row["LinkTableName"])?.ToString() ?? "");

        public static readonly List<Schema> All = Table.Select(Parse).ToList();
        public static readonly Dictionary<string, Schema> ByCode = All.ToDictionary(s => s.Code);
        public static readonly Dictionary<string, Schema> ByList = All.ToDictionary(s => s.List);

        public string Code { get; private set; }
        public string List { get; private set; }
        public string[] Fields { get; private set; }
        public string[] Owners { get; private set; }
        public string ParentField { get; private set; }
        public string ParentCode { get; private set; }
        public string CodeField { get; private set; }
        public bool CodeIsText { get; private set; }
        public string Prefix { get; private set; }
        public Dictionary<string, string> Aliases { get; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public List<(string Key, string Field, string Code)> Links { get; } = new List<(string, string, string)>();

        private static Schema Parse(string line)
        {
            string[] p = line.Split('|');
            var s = new Schema
            {
                Code = p[0],
                List = p[1],
                Fields = p[2].Split(','),
                Owners = p[3].Split(',', StringSplitOptions.RemoveEmptyEntries),
                CodeField = p[5].TrimEnd('$'),
                CodeIsText = p[5].EndsWith("$"),
                Prefix = p[6],
            };
            if (p[4].Length > 0)
            {
                s.ParentField = p[4].Split('>')[0];
                s.ParentCode = p[4].Split('>')[1];
            }
            if (s.CodeField.Length == 0)
            {
                s.CodeField = null;
            }
            foreach (string alias in p[7].Split(';', StringSplitOptions.RemoveEmptyEntries))
            {
                s.Aliases[alias.Split('=')[0]] = alias.Split('=')[1];
            }
            foreach (string link in p[8].Split(';', StringSplitOptions.RemoveEmptyEntries))
            {
                string[] l = link.Split('>');
                s.Links.Add((l[0], l[1], l[2]));
            }
            return s;
        }

        public bool Has(string field) => field != "_" && Array.IndexOf(Fields, field) >= 0;

        /// <summary>
        /// Where a POSTed key goes: a field name, "k" (the app's id of the row), "_data" (base64
        /// file content of a media) or null (ignored).
        /// </summary>
        public string MapKey(string key)
        {
            if (Aliases.TryGetValue(key, out string alias))
            {
                return alias;
            }
            string name = Prefix.Length > 0 && key.StartsWith(Prefix, StringComparison.Ordinal) ? key.Substring(Prefix.Length) : key;
            string field = Fields.FirstOrDefault(f => f != "_" && string.Equals(f, name, StringComparison.OrdinalIgnoreCase));
            if (field != null)
            {
                return field;
            }
            if (string.Equals(key, "Id", StringComparison.OrdinalIgnoreCase) || key == "k")
            {
                return "k";
            }
            return Code == "med" && string.Equals(key, "FileData", StringComparison.OrdinalIgnoreCase) ? "_data" : null;
        }

        /// <summary>
        /// The wire object of a stored row: numbered keys for the fields it has, "k" = app id
        /// (except for exc and intc, whose existing DTOs have no K).
        /// Missing values are left out (never null), so the app's int fields keep their default.
        /// </summary>
        public JsonObject Wire(JsonObject row)
        {
            var v = new JsonObject();
            for (int i = 0; i < Fields.Length; i++)
            {
                if (Fields[i] != "_" && row[Fields[i]] is JsonNode value)
                {
                    v[i.ToString()] = value.DeepClone();
                }
            }
            if (row["_k"] is JsonNode k && Code != "exc" && Code != "intc")
            {
                v["k"] = k.DeepClone();
            }
            return v;
        }
    }
}
