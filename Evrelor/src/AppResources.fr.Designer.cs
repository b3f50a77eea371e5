namespace Evrelor {
    using System.Reflection;
    
    
    /// <summary>
    ///   Une classe de ressource fortement typée destinée, entre autres, à la consultation des chaînes localisées.
    /// </summary>
    // Cette classe a été générée automatiquement par la classe StronglyTypedResourceBuilder
    // à l'aide d'un outil, tel que ResGen ou Visual Studio.
    // Pour ajouter ou supprimer un membre, modifiez votre fichier .ResX, puis réexécutez ResGen
    // avec l'option /str ou régénérez votre projet VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class AppResources_fr {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        /// <summary>
        ///   Retourne l'instance ResourceManager mise en cache utilisée par cette classe.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Evrelor.Strings.AppResources.fr", typeof(AppResources_fr).GetTypeInfo().Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Remplace la propriété CurrentUICulture du thread actuel pour toutes
        ///   les recherches de ressources à l'aide de cette classe de ressource fortement typée.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Paramètres.
        /// </summary>
        public static string accueil_parametres_title {
            get {
                return ResourceManager.GetString("accueil_parametres_title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Chargement des paramètres.
        /// </summary>
        public static string accueil_paramètres_loading {
            get {
                return ResourceManager.GetString("accueil_paramètres_loading", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à {0} votre {1} {2} n&apos;a pas été trouverait sur EvreLor.
        ///Veuillez réessayer avec un numéro valide.
        /// </summary>
        public static string caWS_choice_not_found {
            get {
                return ResourceManager.GetString("caWS_choice_not_found", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Sélection du {0} .
        /// </summary>
        public static string caWS_Choix {
            get {
                return ResourceManager.GetString("caWS_Choix", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Aucun résultat.
        /// </summary>
        public static string caWS_NoResult {
            get {
                return ResourceManager.GetString("caWS_NoResult", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à URL of Evrelor web services (Server adresse).
        /// </summary>
        public static string connexion_Global_Server_Adresse_Placeholder {
            get {
                return ResourceManager.GetString("connexion_Global_Server_Adresse_Placeholder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à C&apos;est fait.
        /// </summary>
        public static string generic_context_done {
            get {
                return ResourceManager.GetString("generic_context_done", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Supprimez.
        /// </summary>
        public static string generic_context_suppr {
            get {
                return ResourceManager.GetString("generic_context_suppr", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Annuler.
        /// </summary>
        public static string generic_annuler {
            get {
                return ResourceManager.GetString("generic_annuler", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Autoriser.
        /// </summary>
        public static string generic_autoriser {
            get {
                return ResourceManager.GetString("generic_autoriser", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Voulez-vous réellement supprimer l&apos;élément &quot;{0}&quot; ?.
        /// </summary>
        public static string generic_confirm_delete {
            get {
                return ResourceManager.GetString("generic_confirm_delete", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Erreur.
        /// </summary>
        public static string generic_erreur {
            get {
                return ResourceManager.GetString("generic_erreur", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Ok.
        /// </summary>
        public static string generic_ok {
            get {
                return ResourceManager.GetString("generic_ok", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Connexion.
        /// </summary>
        public static string generic_connexion {
            get {
                return ResourceManager.GetString("generic_connexion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Le réseau ne semble pas disponible.
        ///
        ///Les actions effectuées par la suite seront mis en attente jusqu&apos;à ce que le réseau soit disponible.
        /// </summary>
        public static string generic_network_unavailable {
            get {
                return ResourceManager.GetString("generic_network_unavailable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à votre source d’actualité synchronisé.
        ///Le processus de synchronisation s’exécute en arrière-plan.
        /// </summary>
        public static string generic_no_media_sync {
            get {
                return ResourceManager.GetString("generic_no_media_sync", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Il y &apos;a un problème avec le serveur.
        ///
        ///EvreLor revenir très bientôt.
        /// </summary>
        public static string generic_EvreLor_offline {
            get {
                return ResourceManager.GetString("generic_EvreLor_offline", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Pour les journaux de Sysadmin , il est nécessaire d&apos;autoriser l&apos;accès en lecture à votre appareil de stockage .
        ///Veuillez autoriser l&apos;application pour commodité .
        ///Remarque : Demande d&apos;accès en lecture .
        /// </summary>
        public static string generic_permission_app_required {
            get {
                return ResourceManager.GetString("generic_permission_app_required", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Aucune donnée disponible pour cet élément.
        ///
        ///Si cette situation persiste, essayez de se déconnecter et à nouveau.
        /// </summary>
        public static string generic_search_nodata {
            get {
                return ResourceManager.GetString("generic_search_nodata", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Litterie.
        /// </summary>
        public static string generic_search_noresult {
            get {
                return ResourceManager.GetString("generic_search_noresult", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Vous devez faire quelque chose avant de choisir cet élément. Premier choix un élément de ce qui entoure le n° de série dans la page de détail.
        ///Ensuite, vous pouvez répéter cette procédure pour modifier vos critères de recherche.
        /// </summary>
        public static string generic_search_noselected_relative {
            get {
                return ResourceManager.GetString("generic_search_noselected_relative", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Vous devez sélectionner un élément pour accéder à cette page. Premier choix un élément dans votre historique de recherche pour commencer.
        ///Ensuite, vous pouvez répéter cette procédure pour modifier vos critères de recherche.
        /// </summary>
        public static string generic_search_noselected_root {
            get {
                return ResourceManager.GetString("generic_search_noselected_root", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Veuillez patienter, en cours de chargement.
        /// </summary>
        public static string generic_wating_loading {
            get {
                return ResourceManager.GetString("generic_wating_loading", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Veuillez attendre pendant synchronisation terminée.
        /// </summary>
        public static string generic_wating_syncupdating {
            get {
                return ResourceManager.GetString("generic_wating_syncupdating", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Evrelor n&apos;a pas besoin d&apos;autorisation supplémentaire pour accéder au caméra.
        /// </summary>
        public static string generic_camera_permission_unauthorized_desc {
            get {
                return ResourceManager.GetString("generic_camera_permission_unauthorized_desc", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Désactiver l&apos;autorisation pour Camera.
        /// </summary>
        public static string generic_camera_permission_unauthorized_title {
            get {
                return ResourceManager.GetString("generic_camera_permission_unauthorized_title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;EvreLor&quot; peut enregistrer et lire des vidéos et des photos. 
        ///Votre permission nécessaire.
        /// </summary>
        public static string generic_camera_permission_authorized_desc {
            get {
                return ResourceManager.GetString("generic_camera_permission_authorized_desc", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Autorisation requise.
        /// </summary>
        public static string generic_camera_permission_authorized_title {
            get {
                return ResourceManager.GetString("generic_camera_permission_authorized_title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaine localisée semblable à Prise de vue.
        /// </summary>
        public static string generic_media_take {
            get {
                return ResourceManager.GetString("generic_media_take", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaine localisée semblable à Nom de la pièce jointe.
        /// </summary>
        public static string generic_media_name {
            get {
                return ResourceManager.GetString("generic_media_name", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaine localisée semblable à L&apos;action a échouée à cause d&apos;un problème avec le serveur.
        ///
        ///EvreLor revenir très bientôt.
        /// </summary>
        public static string generic_action_error {
            get {
                return ResourceManager.GetString("generic_action_error", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Taille.
        /// </summary>
        public static string generic_media_size {
            get {
                return ResourceManager.GetString("generic_media_size", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaine localisée semblable à Comfirmez votre mot de passe.
        /// </summary>
        public static string settings_ComfirmPassword {
            get {
                return ResourceManager.GetString("settings_ComfirmPassword", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Changer le mot de passe.
        /// </summary>
        public static string settings_mdp_ChangePassword {
            get {
                return ResourceManager.GetString("settings_mdp_ChangePassword", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Cliquez ici pour changer votre mot de passe.
        /// </summary>
        public static string settings_mdp_ChangePassworddesc {
            get {
                return ResourceManager.GetString("settings_mdp_ChangePassworddesc", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaine localisée semblable à Confirmez votre mot de passe.
        /// </summary>
        public static string settings_mdp_ComfirmPassword {
            get {
                return ResourceManager.GetString("settings_mdp_ComfirmPassword", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaine localisée semblable à Proposez-nous un nouveau mot de passe.
        /// </summary>
        public static string settings_mdp_NewPassword {
            get {
                return ResourceManager.GetString("settings_mdp_NewPassword", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaine localisée semblable à Notez votre identifiant de connexion et le mot de passe.
        /// </summary>
        public static string settings_mdp_NotePassword {
            get {
                return ResourceManager.GetString("settings_mdp_NotePassword", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaine localisée semblable à Veuillez visiter le site WEB pour en savoir plus.
        /// </summary>
        public static string settings_mdp_SeeWWW {
            get {
                return ResourceManager.GetString("settings_mdp_SeeWWW", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaine localisée semblable à Mot de passe changé.
        /// </summary>
        public static string settings_mdp_titlenotification {
            get {
                return ResourceManager.GetString("settings_mdp_titlenotification", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Choix des données synchronisées.
        /// </summary>
        public static string settings_sync_choiceTitle {
            get {
                return ResourceManager.GetString("settings_sync_choiceTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Entrez votre adresse réseau Web serveur d&apos;Evrelor par exemple http://votreserveur/.
        ///Demandez-lui à votre administrateur si nécessaire..
        /// </summary>
        public static string connexion_Server2_Serveur_Adresse_Desc {
            get {
                return ResourceManager.GetString("connexion_Server2_Serveur_Adresse_Desc", resourceCulture);
            }
        }
    }
}
