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
    public class AppResources_en {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        /// <summary>
        ///   Retourne l'instance ResourceManager mise en cache utilisée par cette classe.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Evrelor.Strings.AppResources", typeof(AppResources_en).GetTypeInfo().Assembly);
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
        ///   Recherche une chaîne localisée semblable à Parameters.
        /// </summary>
        public static string accueil_parametres_title {
            get {
                return ResourceManager.GetString("accueil_parametres_title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Loading parameters.
        /// </summary>
        public static string accueil_paramètres_loading {
            get {
                return ResourceManager.GetString("accueil_paramètres_loading", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à {0} your {1} {2} would not be found on EvreLor.
        ///Please try again with a valid number.
        /// </summary>
        public static string caWS_choice_not_found {
            get {
                return ResourceManager.GetString("caWS_choice_not_found", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Selecting {0}.
        /// </summary>
        public static string caWS_Choix {
            get {
                return ResourceManager.GetString("caWS_Choix", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à No result.
        /// </summary>
        public static string caWS_NoResult {
            get {
                return ResourceManager.GetString("caWS_NoResult", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à URL of Evrelor web services (Server address).
        /// </summary>
        public static string connexion_Global_Server_Adresse_Placeholder {
            get {
                return ResourceManager.GetString("connexion_Global_Server_Adresse_Placeholder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Done.
        /// </summary>
        public static string generic_context_done {
            get {
                return ResourceManager.GetString("generic_context_done", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Delete.
        /// </summary>
        public static string generic_context_suppr {
            get {
                return ResourceManager.GetString("generic_context_suppr", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Cancel.
        /// </summary>
        public static string generic_annuler {
            get {
                return ResourceManager.GetString("generic_annuler", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Authorize.
        /// </summary>
        public static string generic_autoriser {
            get {
                return ResourceManager.GetString("generic_autoriser", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Do you really want to delete the item &quot;{0}&quot; ?.
        /// </summary>
        public static string generic_confirm_delete {
            get {
                return ResourceManager.GetString("generic_confirm_delete", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Error.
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
        ///   Recherche une chaîne localisée semblable à Connection.
        /// </summary>
        public static string generic_connexion {
            get {
                return ResourceManager.GetString("generic_connexion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Network does not seem available.
        ///
        ///The actions thereafter will be suspended until the network is available.
        /// </summary>
        public static string generic_network_unavailable {
            get {
                return ResourceManager.GetString("generic_network_unavailable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à your source of current news synchronized.
        ///The synchronization process runs in the background.
        /// </summary>
        public static string generic_no_media_sync {
            get {
                return ResourceManager.GetString("generic_no_media_sync", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à There is a problem with the server.
        ///
        ///EvreLor restore very soon.
        /// </summary>
        public static string generic_EvreLor_offline {
            get {
                return ResourceManager.GetString("generic_EvreLor_offline", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à For the Sysadmin logs , it is necessary to authorize access to read your storage device.
        ///Please authorize the application for convenience .
        ///Note : Read access request .
        /// </summary>
        public static string generic_permission_app_required {
            get {
                return ResourceManager.GetString("generic_permission_app_required", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à No data available for this item.
        ///
        ///If this situation persists, try to log out and again.
        /// </summary>
        public static string generic_search_nodata {
            get {
                return ResourceManager.GetString("generic_search_nodata", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Bedding.
        /// </summary>
        public static string generic_search_noresult {
            get {
                return ResourceManager.GetString("generic_search_noresult", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à You must do something before accessing this searching element. First select an item from what surrounds the serial number in the detail page.
        ///Then you can repeat this procedure to change your search criteria.
        /// </summary>
        public static string generic_search_noselected_relative {
            get {
                return ResourceManager.GetString("generic_search_noselected_relative", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à You need to select an item before accessing to the searching page. First choose an item in your research history to start.
        ///Then you can repeat this procedure to change your search criteria.
        /// </summary>
        public static string generic_search_noselected_root {
            get {
                return ResourceManager.GetString("generic_search_noselected_root", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Please wait while loading.
        /// </summary>
        public static string generic_wating_loading {
            get {
                return ResourceManager.GetString("generic_wating_loading", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Please wait until synchronization completed.
        /// </summary>
        public static string generic_wating_syncupdating {
            get {
                return ResourceManager.GetString("generic_wating_syncupdating", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Evrelor does not need additional authorization to access the camera.
        /// </summary>
        public static string generic_camera_permission_unauthorized_desc {
            get {
                return ResourceManager.GetString("generic_camera_permission_unauthorized_desc", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Disable authorization for Camera.
        /// </summary>
        public static string generic_camera_permission_unauthorized_title {
            get {
                return ResourceManager.GetString("generic_camera_permission_unauthorized_title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;EvreLor&quot; can record and play videos and photos.
        ///Your need permission.
        /// </summary>
        public static string generic_camera_permission_authorized_desc {
            get {
                return ResourceManager.GetString("generic_camera_permission_authorized_desc", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Permission required.
        /// </summary>
        public static string generic_camera_permission_authorized_title {
            get {
                return ResourceManager.GetString("generic_camera_permission_authorized_title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaine localisée semblable à Shooting.
        /// </summary>
        public static string generic_media_take {
            get {
                return ResourceManager.GetString("generic_media_take", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaine localisée semblable à Name of the attachment.
        /// </summary>
        public static string generic_media_name {
            get {
                return ResourceManager.GetString("generic_media_name", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaine localisée semblable à The action fails due to a problem with the server.
        ///
        ///EvreLor restore very soon.
        /// </summary>
        public static string generic_action_error {
            get {
                return ResourceManager.GetString("generic_action_error", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Size.
        /// </summary>
        public static string generic_media_size {
            get {
                return ResourceManager.GetString("generic_media_size", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaine localisée semblable à Confirm your new password.
        /// </summary>
        public static string settings_ComfirmPassword {
            get {
                return ResourceManager.GetString("settings_ComfirmPassword", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Change password.
        /// </summary>
        public static string settings_mdp_ChangePassword {
            get {
                return ResourceManager.GetString("settings_mdp_ChangePassword", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Please click here for change your password.
        /// </summary>
        public static string settings_mdp_ChangePassworddesc {
            get {
                return ResourceManager.GetString("settings_mdp_ChangePassworddesc", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaine localisée semblable à Confirm your password.
        /// </summary>
        public static string settings_mdp_ComfirmPassword {
            get {
                return ResourceManager.GetString("settings_mdp_ComfirmPassword", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaine localisée semblable à Propose a new password.
        /// </summary>
        public static string settings_mdp_NewPassword {
            get {
                return ResourceManager.GetString("settings_mdp_NewPassword", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaine localisée semblable à Please note your login and password.
        /// </summary>
        public static string settings_mdp_NotePassword {
            get {
                return ResourceManager.GetString("settings_mdp_NotePassword", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaine localisée semblable à Please visit the WEB site to learn more.
        /// </summary>
        public static string settings_mdp_SeeWWW {
            get {
                return ResourceManager.GetString("settings_mdp_SeeWWW", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaine localisée semblable à Password changed.
        /// </summary>
        public static string settings_mdp_titlenotification {
            get {
                return ResourceManager.GetString("settings_mdp_titlenotification", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Choice of synchronized data.
        /// </summary>
        public static string settings_sync_choiceTitle {
            get {
                return ResourceManager.GetString("settings_sync_choiceTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Enter your network address Evrelor server Web for example http://yourserver/.
        ///Ask your administrator if necessary..
        /// </summary>
        public static string connexion_Server2_Serveur_Adresse_Desc {
            get {
                return ResourceManager.GetString("connexion_Server2_Serveur_Adresse_Desc", resourceCulture);
            }
        }
    }
}
