/*
 * String keys naming the Cerfa 15497 and Cerfa 1301 fields, each value spelled exactly as its
 * constant, so code can compare or look up a stored KeyName or a title key through the constant.
 * They belong to the sheets and rows the intervention form offers when MobileShowCerfa15497 or
 * MobileShowCerfa1301 is on.
 */
namespace Evrelor.Constants
{
    /// <summary>
    /// The key names of the Cerfa fields (Cerfa15497.KeyName), which are also their title keys.
    /// </summary>
    public static class CerfaKey
    {
        /// <summary>
        /// Each value is also stored as the KeyName of saved rows, so changing a value leaves rows
        /// saved under the old text unmatched by the new constant.
        /// </summary>
        public const string cerfa15497_3_nature_r = "cerfa15497_3_nature_r";
        public const string cerfa15497_4_nature = "cerfa15497_4_nature";
        public const string cerfa15497_6_presence_systeme = "cerfa15497_6_presence_systeme";
        public const string cerfa15497_7_qte_fluide = "cerfa15497_7_qte_fluide";
        public const string cerfa15497_8_equipement = "cerfa15497_8_equipement";
        /// <summary>
        /// Keys that share the number after the cerfa15497_ prefix form one group: here a yes/no
        /// key and three numbered repair keys, then two groups that each begin with a total key.
        /// </summary>
        public const string cerfa15497_10_fuite_yesno = "cerfa15497_10_fuite_yesno";
        public const string cerfa15497_10_fuite1_reparation = "cerfa15497_10_fuite1_reparation";
        public const string cerfa15497_10_fuite2_reparation = "cerfa15497_10_fuite2_reparation";
        public const string cerfa15497_10_fuite3_reparation = "cerfa15497_10_fuite3_reparation";
        public const string cerfa15497_11_qte_chargee_totale = "cerfa15497_11_qte_chargee_totale";
        public const string cerfa15497_11_qte_chargee_vierge = "cerfa15497_11_qte_chargee_vierge";
        public const string cerfa15497_11_qte_chargee_recycle = "cerfa15497_11_qte_chargee_recycle";
        public const string cerfa15497_11_qte_chargee_regeneree = "cerfa15497_11_qte_chargee_regeneree";
        public const string cerfa15497_11_qte_recuperee_totale = "cerfa15497_11_qte_recuperee_totale";
        public const string cerfa15497_11_qte_recuperee_traitement = "cerfa15497_11_qte_recuperee_traitement";
        public const string cerfa15497_11_qte_recuperee_reutilisation = "cerfa15497_11_qte_recuperee_reutilisation";
        /// <summary>
        /// The Cerfa 1301 keys, for the reduced-VAT-rate rows shown when MobileShowCerfa1301 is on.
        /// </summary>
        public const string cerfa1301_nature_locaux_1 = "cerfa1301_nature_locaux_1";
        public const string cerfa1301_nature_locaux_2 = "cerfa1301_nature_locaux_2";
        public const string cerfa1301_nature_locaux_qualite = "cerfa1301_nature_locaux_qualite";
    }
}
