/*
 * Edits one intervention in memory and writes it, with all its links, to the local database on
 * save. InitAsync builds the working Intervention (read again from the database for Edit, built by
 * NewIntervention otherwise) and the bound lists beside it: branches, categories, custom-field
 * values, planned and done task rows, Cerfa 1301 rows and the hours. Look-up, product-line, media
 * and user pages answer through MessagingCenter messages, subscribed only while the form is
 * pushed, and their handlers change Intervention and re-raise its properties. storedIds,
 * storedValues and newMediaLinks are filled during init and editing and tell SaveLinks which rows
 * to write. SaveIntervention copies the picker values back, computes the totals and writes
 * everything in one transaction.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Evrelor.Constants;
using Evrelor.Helpers;
using Evrelor.IServices;
using Evrelor.Models;
using Evrelor.Services;
using Evrelor.ViewModels.Quotes;
using Evrelor.ViewModels.Shared;
using NativeMedia;
using TinyMVVM;
using Xamarin.Forms;
using Xamarin.Forms.Extensions;

namespace Evrelor.ViewModels.Interventions
{
    /// <summary>
    /// The intervention form, in sections: title, customer and site (look-ups), the assigned
    /// technician and those added (user look-up), the planned and done day, hours and tasks, the
    /// Cerfa 15497 sheets and Cerfa 1301 rows, the group, the category, the contract (look-up),
    /// the vehicles, the custom fields, the equipment (look-up), the products (the line form) and
    /// the files (camera, gallery, signature). It opens on a new intervention (from the list, a
    /// customer, a site or an equipment), or on the given one (SELECTED_INTERVENTION) to edit,
    /// duplicate or start a quick new one at the same place (INTERVENTION_MODE). Save needs a
    /// customer; it stores the intervention and its links flagged for the next sync, tells the
    /// screens (INTERVENTION_CHANGED) and goes back.
    /// </summary>
    public class NewInterventionViewModel : BaseViewModel
    {
        /// <summary>
        /// What the form opened for (ContentKey.INTERVENTION_MODE); New when none is given.
        /// </summary>
        public enum FormMode
        {
            New,
            /// <summary>
            /// Edit is the only mode that works on the given intervention itself. The other modes,
            /// or Edit with no intervention given, build a new one and set isNew.
            /// </summary>
            Edit,
            Duplicate,
            QuickNew
        }

        /// <summary>
        /// The table name of the intervention's custom fields and files.
        /// </summary>
        private const string LinkTable = "intervention";

        /// <summary>
        /// The custom fields the form shows at first, and at each "load more".
        /// </summary>
        private const int CustomFieldsShown = 5;

        /// <summary>
        /// Colour of the chosen planning or Cerfa tab; the tab not chosen is transparent.
        /// </summary>
        private static readonly Color SelectedTabColor = Color.FromHex("#233E77");

        private readonly IInterventionService interventionService;

        /// <summary>
        /// Chooses between Insert and Update on save, and whether tasks and custom fields come from
        /// stored rows. SaveIntervention clears it after the first write, so a later save updates
        /// the same row.
        /// </summary>
        private bool isNew;

        /// <summary>
        /// The links read from the database: only these are stored again once removed.
        /// </summary>
        private readonly HashSet<Guid> storedIds = new HashSet<Guid>();

        /// <summary>
        /// The custom fields' values as read, by link id: only a changed one is stored.
        /// </summary>
        private readonly Dictionary<Guid, string> storedValues = new Dictionary<Guid, string>();

        /// <summary>
        /// Files added here (gallery, signature), stored with the intervention.
        /// </summary>
        private readonly List<MediaLink> newMediaLinks = new List<MediaLink>();

        /// <summary>
        /// The product line being edited in the line form; null for a new line.
        /// </summary>
        private LinkInterventionProduct editedProduct;

        private Intervention intervention;
        public Intervention Intervention
        {
            get => intervention;
            set => SetProperty(ref intervention, value);
        }

        /// <summary>
        /// Chips of the section bar, built by Sections once InitAsync has filled the lists they
        /// depend on.
        /// </summary>
        private ObservableCollection<CustomSection> listSection = new ObservableCollection<CustomSection>();
        public ObservableCollection<CustomSection> ListSection
        {
            get => listSection;
            set => SetProperty(ref listSection, value);
        }

        // Sections shown by the workspace's settings and the user's rights

        public bool IsShowClientAddress => true;

        public bool CanEditClient => true;

        public bool CanEditAddress => true;

        /// <summary>
        /// The branch (filiale) picker.
        /// </summary>
        public bool IsShowTypeOfActivity => ListFiliale.Count > 1;

        public bool IsCanEditTypeOfActivity => true;

        public bool IsShowCerfa15497Tab => AppSettings.MobileShowCerfa15497;

        public bool IsShowCerfa1301Tab => AppSettings.MobileShowCerfa1301;

        /// <summary>
        /// The Cerfa section shows when either form is enabled; ViewCerfa then picks which tab
        /// opens first.
        /// </summary>
        public bool IsShowCerfa => IsShowCerfa15497Tab || IsShowCerfa1301Tab;

        public bool IsShowInterventionGroup => AppSettings.MobileDisplayInterventionGroup;

        public bool AllowChangGroupOrFiliale => true;

        /// <summary>
        /// Depends on ListCategory, so InitAsync raises it again after loading the categories.
        /// </summary>
        public bool IsShowInterventionCategory => ListCategory.Count > 0;

        public bool IsShowContract => Settings.HasPermission(MODULE_ROLE.Contract, USER_PERMISSION.Read_All);

        /// <summary>
        /// The vehicles used, read only: a new intervention's are those the technician drives.
        /// </summary>
        public bool IsShowVehicle => Intervention?.VehicleLinks?.Count > 0;

        /// <summary>
        /// The planned and done tasks, when the workspace has tasks.
        /// </summary>
        public bool IsShowAction => PlanListTask.Count > 0;

        public bool IsShowCustomFields => ListUnite.Count > 0;

        /// <summary>
        /// True while some custom field is still hidden; LoadMoreCustomField raises it again after
        /// revealing the next ones.
        /// </summary>
        public bool IsVisibleLoadMoreCustomFieldButton => ListUnite.Any(l => !l.IsVisible);

        public bool IsShowEquipment => AppSettings.EquipementIsActive;

        public bool CanEditProduct => AppSettings.ProductIsActive;

        public bool IsShowCommentary => true;

        /// <summary>
        /// The technician the intervention is assigned to and those added besides
        /// (ChildInterventions): the user adds some when he may edit all interventions, removes
        /// them when he may delete interventions, and takes himself off one assigned to him when
        /// he may edit those.
        /// </summary>
        public bool IsAssignHimself => Intervention != null && (Intervention.FkUserServerlId > 0 || Intervention.FkUserAppId != Guid.Empty);

        /// <summary>
        /// The current user counts as the assignee by server id or by app Guid, and he also needs
        /// the Edit_Assigned permission.
        /// </summary>
        public bool AllowUserToUnassignHimself => Intervention != null && (Intervention.FkUserServerlId == CurrentUser.Id || Intervention.FkUserAppId == CurrentUser.Uuid)
            && Settings.HasPermission(MODULE_ROLE.Intervention, USER_PERMISSION.Edit_Assigned);

        public bool CanEditUser => Settings.HasPermission(MODULE_ROLE.Intervention, USER_PERMISSION.Edit_All);

        public bool CanEditDeleteUser => Settings.HasPermission(MODULE_ROLE.Intervention, USER_PERMISSION.Delete);

        public bool IsShowCameraButton => true;

        public bool IsShowGalleryButton => true;

        public bool IsShowSignatureButton => true;

        // Texts

        public string LabelClient => Settings.Terminology.GetClientSingularName;

        public string TextFiliale => Settings.Terminology.GetFilialeSingularName;

        public string LabelTextInterventionGroup => Settings.Terminology.GetInterventionGroupSingularName;

        public string TextContract => Settings.Terminology.GetContractSingularName;

        public string EntryHintContract => Settings.Terminology.GetContractSingularName;

        public string TextEquipment => Settings.Terminology.GetEquipmentName;

        public string LabelTextAddEquipment => "label_text_add_equipment".GetValue();

        public string TextProducts => Settings.Terminology.GetProductName;

        public string TextAddProduct => Settings.Terminology.GetTitleAddNewProduct;

        public string TextMedia => Settings.Terminology.GetMediaName;

        // Branch, custom fields and Cerfa 1301 rows

        private List<Filiale> listFiliale = new List<Filiale>();
        /// <summary>
        /// The current user's active branches, sorted by name; the picker shows only when there are
        /// two or more.
        /// </summary>
        public List<Filiale> ListFiliale
        {
            get => listFiliale;
            set => SetProperty(ref listFiliale, value);
        }

        /// <summary>
        /// Index into ListFiliale of the intervention's branch. -1 selects nothing, which is also
        /// what FindIndex returns when the branch is not in the list.
        /// </summary>
        private int selectedFiliale = -1;
        public int SelectedFiliale
        {
            get => selectedFiliale;
            set => SetProperty(ref selectedFiliale, value);
        }

        private List<InterventionCategory> listCategory = new List<InterventionCategory>();
        public List<InterventionCategory> ListCategory
        {
            get => listCategory;
            set => SetProperty(ref listCategory, value);
        }

        /// <summary>
        /// Index into ListCategory; -1 when the intervention's category is not among the enabled
        /// ones.
        /// </summary>
        private int selectedCategory = -1;
        public int SelectedCategory
        {
            get => selectedCategory;
            set => SetProperty(ref selectedCategory, value);
        }

        /// <summary>
        /// One value per custom field of the intervention (photo and table fields are not edited
        /// here).
        /// </summary>
        private ObservableCollection<UniteLink> listUnite = new ObservableCollection<UniteLink>();
        public ObservableCollection<UniteLink> ListUnite
        {
            get => listUnite;
            set => SetProperty(ref listUnite, value);
        }

        /// <summary>
        /// Every Cerfa 1301 row of the form: the stored ones and an empty one for each other key.
        /// </summary>
        private List<Cerfa15497> listCerfa1301 = new List<Cerfa15497>();
        /// <summary>
        /// Rows match InterventionService.Cerfa1301Keys by KeyName, one row per key, in the keys'
        /// order.
        /// </summary>
        public List<Cerfa15497> ListCerfa1301
        {
            get => listCerfa1301;
            set => SetProperty(ref listCerfa1301, value);
        }

        // Planning and execution

        /// <summary>
        /// One row per task of the workspace, ticked when planned (PlanListTask) or done
        /// (ListTask), with its minutes.
        /// </summary>
        private List<LinkInterventionTask> planListTask = new List<LinkInterventionTask>();
        /// <summary>
        /// The planned rows (IsDone 0); ListTask holds the done rows (IsDone 1) for the same tasks.
        /// SaveLinks writes both lists.
        /// </summary>
        public List<LinkInterventionTask> PlanListTask
        {
            get => planListTask;
            set => SetProperty(ref planListTask, value);
        }

        private List<LinkInterventionTask> listTask = new List<LinkInterventionTask>();
        public List<LinkInterventionTask> ListTask
        {
            get => listTask;
            set => SetProperty(ref listTask, value);
        }

        /// <summary>
        /// The planned tab is the one open first.
        /// </summary>
        private bool isVisiblePlanV = true;
        public bool IsVisiblePlanV
        {
            get => isVisiblePlanV;
            set => SetProperty(ref isVisiblePlanV, value);
        }

        private bool isVisibleDoneV;
        public bool IsVisibleDoneV
        {
            get => isVisibleDoneV;
            set => SetProperty(ref isVisibleDoneV, value);
        }

        /// <summary>
        /// Computed from the tab flags, so ViewPlan and ViewDone raise it again after changing
        /// them.
        /// </summary>
        public Color PlanTabColor => IsVisiblePlanV ? SelectedTabColor : Color.Transparent;

        public Color DoneTabColor => IsVisibleDoneV ? SelectedTabColor : Color.Transparent;

        private DateTime planningDate = DateTime.Today;
        public DateTime PlanningDate
        {
            get => planningDate;
            set => SetProperty(ref planningDate, value);
        }

        /// <summary>
        /// The start and end setters both raise PlanningDuration, which is computed from the two of
        /// them.
        /// </summary>
        private TimeSpan planningStartTime;
        public TimeSpan PlanningStartTime
        {
            get => planningStartTime;
            set => SetProperty(ref planningStartTime, value, onChanged: () => OnPropertyChanged(nameof(PlanningDuration)));
        }

        private TimeSpan planningEndTime;
        public TimeSpan PlanningEndTime
        {
            get => planningEndTime;
            set => SetProperty(ref planningEndTime, value, onChanged: () => OnPropertyChanged(nameof(PlanningDuration)));
        }

        public string PlanningDuration => Duration(PlanningStartTime, PlanningEndTime);

        /// <summary>
        /// When ticked, save writes the done date and hours. When unticked on an intervention
        /// stored as done, save sets it back to not done and clears them.
        /// </summary>
        private bool isDoneIntervention;
        public bool IsDoneIntervention
        {
            get => isDoneIntervention;
            set => SetProperty(ref isDoneIntervention, value);
        }

        /// <summary>
        /// Starts as today; ReadTimes replaces it with the stored done date or the planning date.
        /// </summary>
        private DateTime doneDate = DateTime.Today;
        public DateTime DoneDate
        {
            get => doneDate;
            set => SetProperty(ref doneDate, value);
        }

        private TimeSpan doneStartTime;
        public TimeSpan DoneStartTime
        {
            get => doneStartTime;
            set => SetProperty(ref doneStartTime, value, onChanged: () => OnPropertyChanged(nameof(DoneDuration)));
        }

        private TimeSpan doneEndTime;
        public TimeSpan DoneEndTime
        {
            get => doneEndTime;
            set => SetProperty(ref doneEndTime, value, onChanged: () => OnPropertyChanged(nameof(DoneDuration)));
        }

        /// <summary>
        /// Example: done from 08:00 to 09:45 gives the duration text with 01:45.
        /// </summary>
        public string DoneDuration => Duration(DoneStartTime, DoneEndTime);

        // Cerfa tabs

        private bool isVisibleCerfaV;
        /// <summary>
        /// Only one Cerfa tab is visible at a time; ViewCerfa and ViewCerfa1301 set both flags
        /// together.
        /// </summary>
        public bool IsVisibleCerfaV
        {
            get => isVisibleCerfaV;
            set => SetProperty(ref isVisibleCerfaV, value);
        }

        private bool isVisibleCerfa1301V;
        public bool IsVisibleCerfa1301V
        {
            get => isVisibleCerfa1301V;
            set => SetProperty(ref isVisibleCerfa1301V, value);
        }

        public Color CerfaTabColor => IsVisibleCerfaV ? SelectedTabColor : Color.Transparent;

        public Color Cerfa1301TabColor => IsVisibleCerfa1301V ? SelectedTabColor : Color.Transparent;

        public ICommand SaveInterventionCommand { get; }
        public ICommand OnClientFocusedCommand { get; }
        public ICommand OnAddresseFocusedCommand { get; }
        public ICommand OnGroupFocusedCommand { get; }
        public ICommand OnContractFocusedCommand { get; }
        public ICommand SelectPlanTaskCommand { get; }
        public ICommand SelectTaskCommand { get; }
        public ICommand TaskClickedCommand { get; }
        public ICommand FilialeSelectedCommand { get; }
        public ICommand CategorySelectedCommand { get; }
        public ICommand LoadMoreCustomfieldCommand { get; }
        public ICommand AddSpeakerCommand { get; }
        public ICommand DeleteSpeakerCommand { get; }
        public ICommand UnassignCommand { get; }
        public ICommand ViewPlanCommand { get; }
        public ICommand ViewDoneCommand { get; }
        public ICommand ViewCerfaCommand { get; }
        public ICommand ViewCerfa1301Command { get; }
        public ICommand AddCerfa15497Command { get; }
        public ICommand AddEquipmentCommand { get; }
        public ICommand DeleteEquipmentCommand { get; }
        public ICommand AddProductCommand { get; }
        public ICommand EditProductCommand { get; }
        public ICommand DeleteProductCommand { get; }
        public ICommand TakePhotoCommand { get; }
        public ICommand PickPhotoCommand { get; }
        public ICommand SignatureCommand { get; }
        public ICommand ViewMediaCommand { get; }

        public NewInterventionViewModel(IInterventionService interventionService)
        {
            this.interventionService = interventionService;
            // Each AwaitCommand handler receives a TaskCompletionSource and sets its result once
            // its work ends.
            SaveInterventionCommand = new AwaitCommand(SaveIntervention);
            OnClientFocusedCommand = new AwaitCommand(OnClientFocused);
            OnAddresseFocusedCommand = new AwaitCommand(OnAddressFocused);
            OnGroupFocusedCommand = new AwaitCommand(OnGroupFocused);
            OnContractFocusedCommand = new AwaitCommand(OnContractFocused);
            // The planned and the done lists share SelectTask, which fills in the minutes of a row
            // just ticked.
            SelectPlanTaskCommand = new Command<LinkInterventionTask>(SelectTask);
            SelectTaskCommand = new Command<LinkInterventionTask>(SelectTask);
            // A tap on the row toggles the tick itself, then runs the same minute fill.
            TaskClickedCommand = new Command<LinkInterventionTask>(task =>
            {
                task.Selected = !task.Selected;
                SelectTask(task);
            });
            // The picked branch's server id goes straight onto the intervention.
            FilialeSelectedCommand = new Command<Filiale>(filiale => Intervention.FkFilialeServerId = filiale.ServerId);
            CategorySelectedCommand = new Command<InterventionCategory>(category => Intervention.FkInterventionCategoryServerId = category.ServerId);
            LoadMoreCustomfieldCommand = new Command(LoadMoreCustomField);
            AddSpeakerCommand = new AwaitCommand(AddSpeaker);
            DeleteSpeakerCommand = new Command<Intervention>(DeleteSpeaker);
            UnassignCommand = new Command(Unassign);
            // The tab methods keep an (object, EventArgs) signature; the commands pass nulls
            // because neither argument is read.
            ViewPlanCommand = new Command(() => ViewPlan(null, null));
            ViewDoneCommand = new Command(() => ViewDone(null, null));
            ViewCerfaCommand = new Command(() => ViewCerfa(null, null));
            ViewCerfa1301Command = new Command(() => ViewCerfa1301(null, null));
            AddCerfa15497Command = new Command(AddCerfa15497);
            AddEquipmentCommand = new AwaitCommand(AddEquipment);
            DeleteEquipmentCommand = new Command<LinkInterventionEquipment>(DeleteEquipment);
            AddProductCommand = new AwaitCommand(AddProduct);
            EditProductCommand = new AwaitCommand<LinkInterventionProduct>(EditProduct);
            DeleteProductCommand = new Command<LinkInterventionProduct>(DeleteProduct);
            TakePhotoCommand = new AwaitCommand(TakePhoto);
            PickPhotoCommand = new AwaitCommand(PickPhoto);
            SignatureCommand = new AwaitCommand(Signature);
            ViewMediaCommand = new AwaitCommand<MediaLink>(ViewMedia);
        }

        public override void InitAsync(NavigationParameters parameters)
        {
            base.InitAsync(parameters);
            // parameters may be null, hence the ?. and the fallback; New is the enum's first
            // member, so it is also its default value.
            var mode = parameters?.GetValue<FormMode>(ContentKey.INTERVENTION_MODE) ?? FormMode.New;
            var source = parameters?.GetValue<Intervention>(ContentKey.SELECTED_INTERVENTION);
            // The given intervention is read again by Id, waiting for the result, to get its
            // relations. When it is not in the database, the passed object is used as it is.
            source = source == null ? null : interventionService.GetIntervention(source.Id).Result ?? source;
            // Example: Edit with an intervention gives false; Edit with none gives true; Duplicate
            // or QuickNew give true even with one.
            isNew = mode != FormMode.Edit || source == null;
            // Filtered in the table query, then sorted by name in memory after ToList; the
            // category list below is built the same way, sorted by title.
            ListFiliale = App.LocalDb.Table<Filiale>().Where(f => f.UserId == CurrentUser.Id && f.IsActif == 1).ToList().OrderBy(f => f.Nom).ToList();
            ListCategory = App.LocalDb.Table<InterventionCategory>().Where(c => c.UserId == CurrentUser.Id && c.IsEnable == 1).ToList().OrderBy(c => c.Title).ToList();

            if (!isNew)
            {
                Intervention = source;
                Title = Settings.Terminology.GetTitleEditIntervention;
                // Every link read from the database is remembered, so that if it is removed in the
                // form, SaveLinks still writes it as inactive.
                MarkStored(Intervention.LinkInterventionEquipments.Select(l => l.Id));
                MarkStored(Intervention.LinkInterventionProducts.Select(l => l.Id));
                MarkStored(Intervention.VehicleLinks.Select(l => l.Id));
                MarkStored(Intervention.ChildInterventions.Select(c => c.Id));
                MarkStored(Intervention.ListCerfa15497.Select(c => c.Id));
                // Only bottle lines that Find locates in the database are remembered; a line
                // present only in memory is written just while it is active.
                MarkStored(Intervention.ListCerfa15497.SelectMany(c => c.ListCerfaBottles).Where(b => App.LocalDb.Find<CerfaBottle>(b.Id) != null).Select(b => b.Id));
            }
            else
            {
                // A new intervention is built from the mode, the source and the parameters, then
                // passed through FillCerfa before the form uses it.
                Intervention = interventionService.FillCerfa(NewIntervention(mode, source, parameters));
                Title = Settings.Terminology.GetTitleAddNewIntervention;
            }
            // The assignee's name is looked up by server id among the current user's users. When
            // none is found, the current user's name is shown if someone is assigned by either id,
            // otherwise an empty string. Example: FkUserServerlId 0 with an app Guid set gives
            // CurrentUser.FullName.
            Intervention.FullNameDisplay = App.LocalDb.Table<User>().Where(u => u.UserId == CurrentUser.Id).ToList()
                .FirstOrDefault(u => u.ServerId == Intervention.FkUserServerlId)?.FullName ?? (IsAssignHimself ? CurrentUser.FullName : "");
            // Both indexes are -1 when nothing matches, including when the list is empty.
            SelectedFiliale = ListFiliale.FindIndex(f => f.ServerId == Intervention.FkFilialeServerId);
            SelectedCategory = ListCategory.FindIndex(c => c.ServerId == Intervention.FkInterventionCategoryServerId);
            // Custom-field values come from the intervention itself when editing and from the
            // source when duplicating; in every other case the fields start empty.
            ListUnite = ReadUniteLinks(!isNew ? Intervention : mode == FormMode.Duplicate ? source : null);
            // Runs after Intervention and isNew are set, because ReadTasks matches stored rows by
            // the intervention's ids.
            PlanListTask = ReadTasks(0);
            ListTask = ReadTasks(1);
            // One row per Cerfa 1301 key: the intervention's stored row with that KeyName, or a
            // new empty one marked IsEdit, which SaveLinks writes only once it holds a value.
            ListCerfa1301 = InterventionService.Cerfa1301Keys
                .Select(key => Intervention.Cerfa1301.FirstOrDefault(c => c.KeyName == key) ?? new Cerfa15497 { Id = Guid.NewGuid(), UserId = CurrentUser.Id, KeyName = key, IsActif = 1, IsEdit = true })
                .ToList();
            // Runs after Intervention is set, because the hours are read from it.
            ReadTimes();
            ViewCerfa(null, null);
            // Built after the lists and Intervention are set, because several chips depend on
            // IsShowInterventionCategory, IsShowVehicle and IsShowCustomFields.
            ListSection = Sections();
            // These computed properties read lists replaced above, so raising them lets the bound
            // views pick up the new values.
            OnPropertyChanged(nameof(IsShowTypeOfActivity), nameof(IsShowInterventionCategory), nameof(IsShowCustomFields), nameof(IsVisibleLoadMoreCustomFieldButton),
                nameof(IsAssignHimself), nameof(AllowUserToUnassignHimself), nameof(IsShowVehicle), nameof(IsShowAction));
        }

        /// <summary>
        /// Each subscription names the look-up's sender type and the payload type, and its handler
        /// runs when that page sends its choice.
        /// </summary>
        public override void OnPushed(NavigationParameters parameters)
        {
            base.OnPushed(parameters);
            // Subscribed on push and removed on pop so only this form reacts to its look-ups.
            MessagingCenter.Subscribe<ClientLookUpViewModel, Client>(this, MessageKey.CLIENT_SELECTED, OnClientSelected);
            MessagingCenter.Subscribe<AddressLookUpViewModel, Address>(this, MessageKey.ADDRESS_SELECTED, OnAddressSelected);
            MessagingCenter.Subscribe<GroupLookUpViewModel, Category>(this, MessageKey.GROUP_SELECTED, OnGroupSelected);
            MessagingCenter.Subscribe<ContractLookUpViewModel, Contract>(this, MessageKey.CONTRACT_SELECTED, OnContractSelected);
            MessagingCenter.Subscribe<EquipmentLookUpViewModel, Equipment>(this, MessageKey.EQUIPMENT_SELECTED, OnEquipmentSelected);
            MessagingCenter.Subscribe<AddProductViewModel, InvoiceLine>(this, MessageKey.PRODUCT_LINE_SAVED, OnProductLineSaved);
            MessagingCenter.Subscribe<MediaDetailViewModel, MediaLink>(this, MessageKey.MEDIA_SAVED, OnMediaSaved);
            MessagingCenter.Subscribe<UserLookUpViewModel, User>(this, MessageKey.USER_SELECTED, OnUserSelected);
        }

        /// <summary>
        /// Each Unsubscribe repeats the exact sender and payload types of its Subscribe; with other
        /// types the subscription would stay active.
        /// </summary>
        public override void OnPopped()
        {
            base.OnPopped();
            MessagingCenter.Unsubscribe<ClientLookUpViewModel, Client>(this, MessageKey.CLIENT_SELECTED);
            MessagingCenter.Unsubscribe<AddressLookUpViewModel, Address>(this, MessageKey.ADDRESS_SELECTED);
            MessagingCenter.Unsubscribe<GroupLookUpViewModel, Category>(this, MessageKey.GROUP_SELECTED);
            MessagingCenter.Unsubscribe<ContractLookUpViewModel, Contract>(this, MessageKey.CONTRACT_SELECTED);
            MessagingCenter.Unsubscribe<EquipmentLookUpViewModel, Equipment>(this, MessageKey.EQUIPMENT_SELECTED);
            MessagingCenter.Unsubscribe<AddProductViewModel, InvoiceLine>(this, MessageKey.PRODUCT_LINE_SAVED);
            MessagingCenter.Unsubscribe<MediaDetailViewModel, MediaLink>(this, MessageKey.MEDIA_SAVED);
            MessagingCenter.Unsubscribe<UserLookUpViewModel, User>(this, MessageKey.USER_SELECTED);
        }

        /// <summary>
        /// A new intervention assigned to the user, planned today, with the vehicles the user
        /// drives: for the customer, site or equipment given, or at the given intervention's place
        /// and contract (quick new), or a copy of it with its equipment, products and custom field
        /// values (duplicate).
        /// </summary>
        private Intervention NewIntervention(FormMode mode, Intervention source, NavigationParameters parameters)
        {
            // Assigned to the current user by both server id and app Guid. The equipment and
            // product lists start empty so the AddRange calls below have a list to add to.
            var item = new Intervention
            {
                Id = Guid.NewGuid(),
                UserId = CurrentUser.Id,
                FkUserServerlId = CurrentUser.Id,
                FkUserAppId = CurrentUser.Uuid,
                PlanningDateStart = DateTime.Today,
                LinkInterventionEquipments = new List<LinkInterventionEquipment>(),
                LinkInterventionProducts = new List<LinkInterventionProduct>(),
            };
            // The vehicles are the current user's active ones whose driver is the current user,
            // each given a new link to this intervention's Guid.
            item.VehicleLinks = App.LocalDb.Table<Vehicle>().Where(v => v.UserId == CurrentUser.Id && v.IsActif == 1 && v.FkUserServerId == CurrentUser.Id).ToList()
                .Select(v => new LinkInterventionVehicle { Id = Guid.NewGuid(), UserId = CurrentUser.Id, FkInterventionAppliId = item.Id, FkVehicleServerId = v.ServerId, Vehicle = v })
                .ToList();
            var equipment = parameters?.GetValue<Equipment>(ContentKey.SELECTED_EQUIPMENT);
            // Customer and site come from the parameters, or failing that from the given
            // equipment.
            var client = parameters?.GetValue<Client>(ContentKey.SELECTED_CUSTOMER) ?? equipment?.Client;
            var address = parameters?.GetValue<Address>(ContentKey.SELECTED_ADDRESS) ?? equipment?.Address;
            // A given source overrides them with its own customer, site, group, branch, contract
            // and category, in whatever mode the form opened.
            if (source != null)
            {
                client = source.Client;
                address = source.Address;
                item.Category = source.Category;
                item.FkCategoryServerId = source.FkCategoryServerId;
                item.FkFilialeServerId = source.FkFilialeServerId;
                item.Contract = source.Contract;
                item.FkContractServerId = source.FkContractServerId;
                item.FkInterventionCategoryServerId = source.FkInterventionCategoryServerId;
            }
            // When only a site is known, its customer is looked up by the site's server id if
            // above zero, or by its app Guid if set.
            if (address != null && client == null)
            {
                client = App.LocalDb.Table<Client>().Where(c => c.UserId == CurrentUser.Id).ToList()
                    .FirstOrDefault(c => (address.FkClientServerId > 0 && c.ServerId == address.FkClientServerId) || (address.FkClientAppliId != Guid.Empty && c.Id == address.FkClientAppliId));
            }
            SetClient(item, client);
            SetAddress(item, address);
            if (equipment != null)
            {
                // The equipment the form was opened from is linked first.
                item.LinkInterventionEquipments.Add(NewEquipmentLink(item, equipment));
            }
            if (mode == FormMode.QuickNew)
            {
                // Quick new relinks the source's equipment, skipping links whose Equipment is not
                // loaded, and gives each a fresh link to the new intervention.
                item.LinkInterventionEquipments.AddRange(source.LinkInterventionEquipments.Where(l => l.Equipment != null).Select(l => NewEquipmentLink(item, l.Equipment)));
            }
            else if (mode == FormMode.Duplicate)
            {
                // Duplicate copies the name, priority, planning dates and hours, and comment.
                // Tasks are not copied, because ReadTasks gives a new intervention unticked rows.
                item.Nom = source.Nom;
                item.Priority = source.Priority;
                item.PlanningDateStart = source.PlanningDateStart;
                item.PlanningDateEnd = source.PlanningDateEnd;
                item.PlanningHourStart = source.PlanningHourStart;
                item.PlanningHourEnd = source.PlanningHourEnd;
                item.PlanningComment = source.PlanningComment;
                item.LinkInterventionEquipments.AddRange(source.LinkInterventionEquipments.Where(l => l.Equipment != null).Select(l => NewEquipmentLink(item, l.Equipment)));
                item.LinkInterventionProducts.AddRange(source.LinkInterventionProducts.Select(l =>
                {
                    // Each product line is copied with a new Id and ServerId 0, so it is written
                    // as a new row; FullInfo is taken from the original line.
                    var copy = l.DeepCopy();
                    copy.Id = Guid.NewGuid();
                    copy.ServerId = 0;
                    copy.FullInfo = l.FullInfo;
                    return copy;
                }));
            }
            return item;
        }

        /// <summary>
        /// Links the equipment by both its server id and its app Guid, dated now.
        /// </summary>
        private LinkInterventionEquipment NewEquipmentLink(Intervention item, Equipment equipment)
        {
            return new LinkInterventionEquipment
            {
                Id = Guid.NewGuid(),
                UserId = CurrentUser.Id,
                FkInterventionAppliId = item.Id,
                FkEquipmentServerId = equipment.ServerId,
                FkEquipmentAppliId = equipment.Id,
                Equipment = equipment,
                AddDate = DateTime.Now,
            };
        }

        /// <summary>
        /// Adds the ids to storedIds; an id already there is ignored by the set.
        /// </summary>
        private void MarkStored(IEnumerable<Guid> ids)
        {
            foreach (var id in ids)
            {
                storedIds.Add(id);
            }
        }

        /// <summary>
        /// The chips of the section bar, one per section shown (the planning section has one for
        /// each tab, and so has the Cerfa section).
        /// </summary>
        private ObservableCollection<CustomSection> Sections()
        {
            // The first chip starts selected. Planned and done share the PlanV target, and the two
            // Cerfa chips share CerfaV, so both chips of a pair lead to the same section.
            var sections = new ObservableCollection<CustomSection>
            {
                new CustomSection("label_text_title".GetValue(), "TitleV") { IsSelected = 1 },
                new CustomSection(LabelClient, "ClientV"),
                new CustomSection("label_text_speakers".GetValue(), "SpeakersV"),
                new CustomSection("label_text_planned".GetValue(), "PlanV"),
                new CustomSection("label_text_done".GetValue(), "PlanV"),
            };
            // Optional chips are added in this fixed order, each under its IsShow or CanEdit
            // property; the media chip is added last in every case.
            if (IsShowCerfa15497Tab)
            {
                sections.Add(new CustomSection("text_cerfa".GetValue(), "CerfaV"));
            }
            if (IsShowCerfa1301Tab)
            {
                sections.Add(new CustomSection("text_cerfa1301".GetValue(), "CerfaV"));
            }
            if (IsShowInterventionGroup)
            {
                sections.Add(new CustomSection(LabelTextInterventionGroup, "InterventionGroupV"));
            }
            if (IsShowInterventionCategory)
            {
                sections.Add(new CustomSection("label_text_category".GetValue(), "InterventionCategoryV"));
            }
            if (IsShowContract)
            {
                sections.Add(new CustomSection(TextContract, "ContractV"));
            }
            if (IsShowVehicle)
            {
                sections.Add(new CustomSection("text_vehicles".GetValue(), "VehicleV"));
            }
            if (IsShowCustomFields)
            {
                sections.Add(new CustomSection("label_text_further_infomations".GetValue(), "CustomFieldsV"));
            }
            if (IsShowEquipment)
            {
                sections.Add(new CustomSection(TextEquipment, "EquipmentV"));
            }
            if (CanEditProduct)
            {
                sections.Add(new CustomSection(TextProducts, "ProductV"));
            }
            sections.Add(new CustomSection(TextMedia, "MediaV"));
            return sections;
        }

        /// <summary>
        /// The intervention's custom fields in order, each with the value of the given
        /// intervention (its own when edited, the copied one's for a duplicate) or an empty one.
        /// </summary>
        private ObservableCollection<UniteLink> ReadUniteLinks(Intervention from)
        {
            var userId = CurrentUser.Id;
            // The intervention table's active custom fields, with field types 12 and 13 left out
            // and ordered by Position. The filter runs in the query and the sort after ToList.
            var unites = App.LocalDb.Table<Unite>().Where(u => u.UserId == userId && u.IsActif == 1 && u.LinkTableName == LinkTable && u.FieldType != 12 && u.FieldType != 13).ToList().OrderBy(u => u.Position);
            // No source intervention, or one without custom-field links, gives no stored values.
            var stored = from?.UniteLinks ?? new List<UniteLink>();
            var links = new ObservableCollection<UniteLink>();
            foreach (var unite in unites)
            {
                var link = stored.FirstOrDefault(l => l.FkUniteServerId == unite.ServerId);
                // For a new intervention even a found link is copied into a new one with a new Id,
                // keeping its display text and value. This is how a duplicate gets the values
                // without touching the source's rows.
                if (link == null || isNew)
                {
                    link = new UniteLink { Id = Guid.NewGuid(), UserId = userId, FkUniteServerId = unite.ServerId, LinkTableName = LinkTable, UniteDisplay = link?.UniteDisplay, UniteValue = link?.UniteValue };
                    // An empty stored value means any non-empty value is written on save. Example:
                    // a duplicated field holding "Red" starts with "" stored, so SaveLinks writes
                    // it.
                    storedValues[link.Id] = "";
                }
                else
                {
                    // The value read is kept, so an unchanged field is skipped on save; a null
                    // display text counts as empty.
                    storedValues[link.Id] = link.UniteDisplay ?? "";
                }
                link.Unite = unite;
                // Example: 12 fields give the first 5 visible and 7 hidden, which
                // LoadMoreCustomField then reveals up to 5 at a time.
                link.IsVisible = links.Count < CustomFieldsShown;
                links.Add(link);
            }
            return links;
        }

        /// <summary>
        /// One row per task of the workspace for the planned (isDone 0) or done (1) tasks: the
        /// intervention's stored one when edited, else a new unticked one.
        /// </summary>
        private List<LinkInterventionTask> ReadTasks(int isDone)
        {
            var userId = CurrentUser.Id;
            var item = Intervention;
            // Stored rows of this kind (planned or done) that belong to the intervention, by
            // server id when it has one or by app Guid. A new intervention has none.
            var stored = isNew ? new List<LinkInterventionTask>() : App.LocalDb.Table<LinkInterventionTask>().Where(l => l.UserId == userId && l.IsDone == isDone).ToList()
                .Where(l => (item.ServerId > 0 && l.FkInterventionServerId == item.ServerId) || l.FkInterventionAppliId == item.Id)
                .ToList();
            // Remembered so that a stored row unticked in the form is still written on save.
            MarkStored(stored.Select(l => l.Id));
            // One row per active task, sorted by name, so the planned and the done lists line up
            // task by task.
            return App.LocalDb.Table<InterventionTask>().Where(t => t.UserId == userId && t.IsActif == 1).ToList()
                .OrderBy(t => t.Nom)
                .Select(task =>
                {
                    // A task without a stored row gets a new row with IsActif 0 and no minutes.
                    var link = stored.FirstOrDefault(l => l.FkTaskServerId == task.ServerId)
                        ?? new LinkInterventionTask { Id = Guid.NewGuid(), UserId = userId, FkTaskServerId = task.ServerId, IsDone = isDone, IsActif = 0 };
                    link.Task = task;
                    return link;
                })
                .ToList();
        }

        /// <summary>
        /// A task just ticked without minutes takes those it usually lasts; a done one those it was
        /// planned for, when it was.
        /// </summary>
        private void SelectTask(LinkInterventionTask task)
        {
            // There is nothing to fill when the row was unticked or already has minutes.
            if (task == null || !task.Selected || task.Minute > 0)
            {
                return;
            }
            // Example: a task ticked as planned with 45 minutes, then ticked as done, gets 45.
            // With no such planned row it takes the task's own Minute, or 0 when the task is not
            // loaded.
            var planned = task.IsDone == 1 ? PlanListTask.FirstOrDefault(p => p.Selected && p.FkTaskServerId == task.FkTaskServerId && p.Minute > 0) : null;
            task.Minute = planned?.Minute ?? task.Task?.Minute ?? 0;
            // The row's property change is raised here by hand.
            task.OnPropertyChanged(nameof(LinkInterventionTask.Minute));
        }

        /// <summary>
        /// The next custom fields the form did not show yet.
        /// </summary>
        private void LoadMoreCustomField()
        {
            // Reveals the first hidden fields in order, at most CustomFieldsShown of them per
            // call.
            foreach (var link in ListUnite.Where(l => !l.IsVisible).Take(CustomFieldsShown).ToList())
            {
                link.IsVisible = true;
            }
            OnPropertyChanged(nameof(IsVisibleLoadMoreCustomFieldButton));
        }

        /// <summary>
        /// The planned and done hours ("HH:mm"); a new intervention starts at the next full hour
        /// for an hour.
        /// </summary>
        private void ReadTimes()
        {
            // The next full hour, capped at 23: at 14:20 the start is 15:00, and at 23:10 it is
            // 23:00.
            var next = TimeSpan.FromHours(Math.Min(23, DateTime.Now.Hour + 1));
            // Stored values take precedence, and each missing one falls back to the one computed
            // before it. So a new intervention is planned for today, from the next hour, for one
            // hour.
            PlanningDate = Intervention.PlanningDateStart?.Date ?? DateTime.Today;
            PlanningStartTime = Time(Intervention.PlanningHourStart) ?? next;
            PlanningEndTime = Time(Intervention.PlanningHourEnd) ?? PlanningStartTime.Add(TimeSpan.FromHours(1));
            IsDoneIntervention = Intervention.IsDone == (int)TodoItemStatus.Done;
            // Done date and hours default to the planned ones when none were stored.
            DoneDate = Intervention.DoneDateStart?.Date ?? PlanningDate;
            DoneStartTime = Time(Intervention.DoneHourStart) ?? PlanningStartTime;
            DoneEndTime = Time(Intervention.DoneHourEnd) ?? PlanningEndTime;
        }

        private static TimeSpan? Time(string hour)
        {
            // Only an exact hours-and-minutes text parses, in the invariant culture; null, empty
            // or other text gives null, so the caller's default applies. Example: "14:05" gives 14
            // h 5 min.
            return TimeSpan.TryParseExact(hour ?? "", "hh\\:mm", CultureInfo.InvariantCulture, out var time) ? time : (TimeSpan?)null;
        }

        private static string Hour(TimeSpan time)
        {
            // Writes the hours and minutes parts as two digits each; for example 1 h 30 min gives
            // "01:30".
            return time.ToString("hh\\:mm", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// "Duration: 01:30" between two hours of a day.
        /// </summary>
        private static string Duration(TimeSpan start, TimeSpan end)
        {
            // An end not after the start gives zero. Example: 09:00 to 10:30 gives the label, ": "
            // and "01:30".
            var length = end > start ? end - start : TimeSpan.Zero;
            return "label_text_duration".GetValue() + ": " + Hour(length);
        }

        /// <summary>
        /// The planned tab of the planning section.
        /// </summary>
        public void ViewPlan(object sender, EventArgs e)
        {
            // The flags and the colours computed from them are raised together, and the same holds
            // for the other tab methods.
            IsVisiblePlanV = true;
            IsVisibleDoneV = false;
            OnPropertyChanged(nameof(PlanTabColor), nameof(DoneTabColor));
        }

        /// <summary>
        /// The done tab of the planning section.
        /// </summary>
        public void ViewDone(object sender, EventArgs e)
        {
            IsVisiblePlanV = false;
            IsVisibleDoneV = true;
            OnPropertyChanged(nameof(PlanTabColor), nameof(DoneTabColor));
        }

        /// <summary>
        /// The Cerfa 15497 tab (the 1301 one when only that is offered).
        /// </summary>
        public void ViewCerfa(object sender, EventArgs e)
        {
            // With neither form enabled, both flags end false.
            IsVisibleCerfaV = IsShowCerfa15497Tab;
            IsVisibleCerfa1301V = !IsShowCerfa15497Tab && IsShowCerfa1301Tab;
            OnPropertyChanged(nameof(CerfaTabColor), nameof(Cerfa1301TabColor));
        }

        public void ViewCerfa1301(object sender, EventArgs e)
        {
            IsVisibleCerfaV = false;
            IsVisibleCerfa1301V = true;
            OnPropertyChanged(nameof(CerfaTabColor), nameof(Cerfa1301TabColor));
        }

        /// <summary>
        /// A new, open Cerfa 15497 sheet at the end of the intervention's sheets.
        /// </summary>
        private void AddCerfa15497()
        {
            // The list builds each sheet again from its Nature: the ticks are kept there first.
            foreach (var each in Intervention.ListCerfa15497)
            {
                // Done for every existing sheet before the new one is added.
                KeepNatures(each);
            }
            // The number in the title is the sheet count plus one; for example, the third sheet is
            // titled "Cerfa 15497 n°3".
            var sheet = new Cerfa15497New
            {
                Id = Guid.NewGuid(),
                UserId = CurrentUser.Id,
                IsActif = 1,
                AddDate = DateTime.Now,
                IsExpanded = true,
                TitleSection = "Cerfa 15497 n°" + (Intervention.ListCerfa15497.Count + 1),
            };
            // The service fills the new sheet before it joins the list.
            Intervention.ListCerfa15497.Add(interventionService.FillCerfa15497(sheet));
            // The list shows once it has a sheet.
            Intervention.OnPropertyChanged(nameof(Intervention.ListCerfa15497));
        }

        /// <summary>
        /// The ticked natures, as the sheet stores them: their ids plus one.
        /// </summary>
        private static void KeepNatures(Cerfa15497New sheet)
        {
            // Example: natures with Id 0 and 2 ticked give "1,3"; with none ticked the result is
            // an empty string.
            sheet.Nature = string.Join(",", sheet.ListCerfa15497_4_nature.Where(n => n.Selected).Select(n => (n.Id + 1).ToString(CultureInfo.InvariantCulture)));
        }

        /// <summary>
        /// The object and both keys are set together, and a null customer clears them to Guid.Empty
        /// and 0; SetAddress does the same for the site.
        /// </summary>
        private static void SetClient(Intervention item, Client client)
        {
            item.Client = client;
            item.FkClientAppId = client?.Id ?? Guid.Empty;
            item.FkClientServerId = client?.ServerId ?? 0;
        }

        private static void SetAddress(Intervention item, Address address)
        {
            item.Address = address;
            item.FkAddressAppId = address?.Id ?? Guid.Empty;
            item.FkAddressServerId = address?.ServerId ?? 0;
        }

        /// <summary>
        /// The chosen customer comes back through CLIENT_SELECTED; the command is released once the
        /// page has been pushed.
        /// </summary>
        private async void OnClientFocused(object sender, TaskCompletionSource<bool> tcs)
        {
            await CoreMethods.PushViewModel<ClientLookUpViewModel>();
            tcs.TrySetResult(true);
        }

        /// <summary>
        /// The site look-up lists the chosen customer's sites only (all without a customer).
        /// </summary>
        private async void OnAddressFocused(object sender, TaskCompletionSource<bool> tcs)
        {
            // Passes the current customer, which may be null.
            await CoreMethods.PushViewModel<AddressLookUpViewModel>(new NavigationParameters { { ContentKey.SELECTED_CUSTOMER, Intervention.Client } });
            tcs.TrySetResult(true);
        }

        private async void OnGroupFocused(object sender, TaskCompletionSource<bool> tcs)
        {
            await CoreMethods.PushViewModel<GroupLookUpViewModel>();
            tcs.TrySetResult(true);
        }

        private async void OnContractFocused(object sender, TaskCompletionSource<bool> tcs)
        {
            await CoreMethods.PushViewModel<ContractLookUpViewModel>();
            tcs.TrySetResult(true);
        }

        /// <summary>
        /// Another customer drops a site that is not one of theirs.
        /// </summary>
        private void OnClientSelected(ClientLookUpViewModel sender, Client value)
        {
            SetClient(Intervention, value);
            var address = Intervention.Address;
            // The site is kept when it belongs to the new customer by server id or by app Guid.
            // Example: with a site of customer 7, choosing customer 9 clears the site; a null
            // customer keeps the site.
            if (address != null && value != null
                && !((value.ServerId > 0 && address.FkClientServerId == value.ServerId) || (value.Id != Guid.Empty && address.FkClientAppliId == value.Id)))
            {
                SetAddress(Intervention, null);
            }
            // Both are raised because the site may have been cleared.
            Intervention.OnPropertyChanged(nameof(Intervention.Client), nameof(Intervention.Address));
        }

        private void OnAddressSelected(AddressLookUpViewModel sender, Address value)
        {
            SetAddress(Intervention, value);
            Intervention.OnPropertyChanged(nameof(Intervention.Address));
        }

        private void OnGroupSelected(GroupLookUpViewModel sender, Category value)
        {
            Intervention.Category = value;
            // A null group clears the id to 0; the contract handler below does the same.
            Intervention.FkCategoryServerId = value?.ServerId ?? 0;
            Intervention.OnPropertyChanged(nameof(Intervention.Category));
        }

        private void OnContractSelected(ContractLookUpViewModel sender, Contract value)
        {
            Intervention.Contract = value;
            Intervention.FkContractServerId = value?.ServerId ?? 0;
            Intervention.OnPropertyChanged(nameof(Intervention.Contract));
        }

        /// <summary>
        /// The user takes himself off the intervention: it is saved assigned to nobody.
        /// </summary>
        private void Unassign()
        {
            // Clearing both ids makes IsAssignHimself false, so the assignment section updates.
            Intervention.FkUserServerlId = 0;
            Intervention.FkUserAppId = Guid.Empty;
            OnPropertyChanged(nameof(IsAssignHimself), nameof(AllowUserToUnassignHimself));
        }

        private async void AddSpeaker(object sender, TaskCompletionSource<bool> tcs)
        {
            // The technician picked comes back through USER_SELECTED.
            await CoreMethods.PushViewModel<UserLookUpViewModel>();
            tcs.TrySetResult(true);
        }

        /// <summary>
        /// The technician picked gets an intervention of his own under this one (a child, saved
        /// and sent with it); one already on it is not added twice.
        /// </summary>
        private void OnUserSelected(UserLookUpViewModel sender, User user)
        {
            // Matched by server id only: the main assignee, or an active child for the same user,
            // is skipped.
            if (user.ServerId == Intervention.FkUserServerlId || Intervention.ChildInterventions.Any(c => c.IsActif == 1 && c.FkUserServerlId == user.ServerId))
            {
                return;
            }
            // The child points at this intervention by Guid and server id; SaveLinks sets both
            // again on save.
            Intervention.ChildInterventions.Add(new Intervention
            {
                Id = Guid.NewGuid(),
                UserId = CurrentUser.Id,
                FkParentAppId = Intervention.Id,
                FkParentServerId = Intervention.ServerId,
                FkUserServerlId = user.ServerId,
                FkUserAppId = user.Id,
                FullNameDisplay = user.FullName,
                AddDate = DateTime.Now,
            });
            RefreshLinks();
        }

        private void DeleteSpeaker(Intervention child)
        {
            // The child stays in the list as inactive; SaveLinks writes it only if it was read
            // from the database.
            child.IsActif = 0;
            RefreshLinks();
        }

        /// <summary>
        /// The equipment look-up lists the customer's equipment (all without a customer).
        /// </summary>
        private async void AddEquipment(object sender, TaskCompletionSource<bool> tcs)
        {
            // Passes the current customer, which may be null.
            await CoreMethods.PushViewModel<EquipmentLookUpViewModel>(new NavigationParameters { { ContentKey.SELECTED_CUSTOMER, Intervention.Client } });
            tcs.TrySetResult(true);
        }

        /// <summary>
        /// An equipment already linked is not linked twice.
        /// </summary>
        private void OnEquipmentSelected(EquipmentLookUpViewModel sender, Equipment equipment)
        {
            // Compared by the equipment's app Guid among active links only, so an inactive link to
            // the same equipment does not block a new one.
            if (Intervention.LinkInterventionEquipments.Any(l => l.IsActif == 1 && l.Equipment?.Id == equipment.Id))
            {
                return;
            }
            Intervention.LinkInterventionEquipments.Add(NewEquipmentLink(Intervention, equipment));
            RefreshLinks();
        }

        private void DeleteEquipment(LinkInterventionEquipment link)
        {
            // Inactive links stay in the list; SaveLinks writes them only when they were read from
            // the database.
            link.IsActif = 0;
            RefreshLinks();
        }

        /// <summary>
        /// The lists are plain lists: a new one shows the change.
        /// </summary>
        private void RefreshLinks()
        {
            // All three lists get new instances, followed by a change event for each, so a view
            // bound to any of them refreshes.
            Intervention.LinkInterventionEquipments = Intervention.LinkInterventionEquipments.ToList();
            Intervention.LinkInterventionProducts = Intervention.LinkInterventionProducts.ToList();
            Intervention.ChildInterventions = Intervention.ChildInterventions.ToList();
            Intervention.OnPropertyChanged(nameof(Intervention.LinkInterventionEquipments), nameof(Intervention.LinkInterventionProducts), nameof(Intervention.ChildInterventions));
        }

        /// <summary>
        /// The line form, with the product look-up.
        /// </summary>
        private async void AddProduct(object sender, TaskCompletionSource<bool> tcs)
        {
            // With no edited line, the line saved by the line form is added as a new one.
            editedProduct = null;
            await CoreMethods.PushViewModel<AddProductViewModel>(new NavigationParameters { { ContentKey.SHOW_PRODUCT_EXIT, true } });
            tcs.TrySetResult(true);
        }

        private async void EditProduct(LinkInterventionProduct link, TaskCompletionSource<bool> tcs)
        {
            editedProduct = link;
            // The line form gets the link's values under the same Id, with the link's note as the
            // label.
            var line = new InvoiceLine
            {
                Id = link.Id,
                FkProductServerId = link.FkProductServerId,
                FkProductAppliId = link.FkProductAppliId,
                Label = link.MoreInfo,
                Quantity = link.Quantity,
                PriceUnit = link.PriceUnit,
                RateOfTax = link.RateOfTax,
            };
            await CoreMethods.PushViewModel<AddProductViewModel>(new NavigationParameters { { ContentKey.SELECTED_PRODUCT, line }, { ContentKey.SHOW_PRODUCT_EXIT, true } });
            tcs.TrySetResult(true);
        }

        /// <summary>
        /// The line given by the line form becomes the intervention's product (the edited one, or
        /// a new one); its text is the product's name or the line's label, its note the label.
        /// </summary>
        private void OnProductLineSaved(AddProductViewModel sender, InvoiceLine line)
        {
            var link = editedProduct ?? new LinkInterventionProduct { Id = Guid.NewGuid(), UserId = CurrentUser.Id };
            // The same product as before, identified by either key, keeps its name in FullInfo; a
            // new product, or no product, takes the label. Example: changing only the quantity
            // keeps FullInfo; switching to a line without a product sets it to the label.
            var sameProduct = (line.FkProductServerId > 0 || line.FkProductAppliId != Guid.Empty)
                && link.FkProductServerId == line.FkProductServerId && link.FkProductAppliId == line.FkProductAppliId;
            link.FkProductServerId = line.FkProductServerId;
            link.FkProductAppliId = line.FkProductAppliId;
            link.MoreInfo = line.Label;
            link.FullInfo = sameProduct ? link.FullInfo : line.Label;
            link.Quantity = line.Quantity;
            link.PriceUnit = line.PriceUnit;
            link.RateOfTax = line.RateOfTax;
            // An edited link is already in the list and was changed in place.
            if (editedProduct == null)
            {
                Intervention.LinkInterventionProducts.Add(link);
            }
            // Reset so the next line from the line form is added as new.
            editedProduct = null;
            RefreshLinks();
        }

        private void DeleteProduct(LinkInterventionProduct link)
        {
            link.IsActif = 0;
            RefreshLinks();
        }

        /// <summary>
        /// The picture the camera takes joins the intervention's files.
        /// </summary>
        private async void TakePhoto(object sender, TaskCompletionSource<bool> tcs)
        {
            try
            {
                // A null stream adds nothing.
                var photo = await PhotoHelper.TakePhotoStreamAsync();
                if (photo != null)
                {
                    // The file name carries the current time, down to the second.
                    await AddMedia(photo, "IMG_" + DateTime.Now.ToString("ddMMyyyyHHmmss", CultureInfo.InvariantCulture) + ".jpg", null);
                }
            }
            catch (Exception ex)
            {
                // Errors are logged to the device, not shown, and the command is released
                // afterwards.
                StorageHelper.SaveLogToDevice("CRASH App:" + ex.StackTrace);
            }
            tcs.TrySetResult(true);
        }

        /// <summary>
        /// Images picked in the gallery join the intervention's files.
        /// </summary>
        private async void PickPhoto(object sender, TaskCompletionSource<bool> tcs)
        {
            try
            {
                // Up to five images from the gallery; a null result adds nothing.
                var result = await MediaGallery.PickAsync(5, MediaFileType.Image);
                foreach (var file in result?.Files ?? Enumerable.Empty<IMediaFile>())
                {
                    using (var stream = await file.OpenReadAsync())
                    {
                        // Each file is named after its own name with .jpg, so AddMedia gives it
                        // the image/jpeg type.
                        await AddMedia(stream, file.NameWithoutExtension + ".jpg", null);
                    }
                }
            }
            catch (Exception ex)
            {
                StorageHelper.SaveLogToDevice("CRASH App:" + ex.StackTrace);
            }
            tcs.TrySetResult(true);
        }

        /// <summary>
        /// The signature pad; its picture joins the intervention's files with the legend typed.
        /// </summary>
        private async void Signature(object sender, TaskCompletionSource<bool> tcs)
        {
            var signaturePad = new Views.Popups.SignaturePad();
            // The file is added when the pad reports its content, not when the page is pushed;
            // null content adds nothing.
            signaturePad.ContentSaved += async (s, content) =>
            {
                if (content != null)
                {
                    // The .png name makes AddMedia use image/png, and the legend typed on the pad
                    // is kept.
                    await AddMedia(content, "SIG_" + DateTime.Now.ToString("ddMMyyyyHHmmss", CultureInfo.InvariantCulture) + ".png", signaturePad.Legend);
                }
            };
            await CoreMethods.PushPage(signaturePad);
            tcs.TrySetResult(true);
        }

        /// <summary>
        /// Keeps the file in the app's media folder and shows it in the strip; it is stored with
        /// the intervention.
        /// </summary>
        private async Task AddMedia(Stream content, string fileName, string legend)
        {
            byte[] data;
            using (var memory = new MemoryStream())
            {
                // The whole stream is copied into memory before it is saved to storage.
                await content.CopyToAsync(memory);
                data = memory.ToArray();
            }
            var media = new Media
            {
                Id = Guid.NewGuid(),
                UserId = CurrentUser.Id,
                AccountId = CurrentUser.FkAccountId,
                FileName = fileName,
                FileMime = fileName.EndsWith(".png") ? "image/png" : "image/jpeg",
                FilePathStorage = await StorageHelper.SaveFileToLocalStorage(data, fileName),
                Legend = legend,
                Type = LinkTable,
                Year = DateTime.Today.Year.ToString(CultureInfo.InvariantCulture),
                Month = DateTime.Today.Month.ToString(CultureInfo.InvariantCulture),
                AddDate = DateTime.Now,
                EditDate = DateTime.Now,
                IsToSync = true,
            };
            // The link is flagged for sync along with its media; the intervention keys are set
            // later by SaveLinks.
            var link = new MediaLink
            {
                Id = Guid.NewGuid(),
                UserId = CurrentUser.Id,
                FkMediaAppliId = media.Id,
                LinkTable = LinkTable,
                AddDate = DateTime.Now,
                EditDate = DateTime.Now,
                IsToSync = true,
                Media = media,
            };
            // Kept apart until save, because nothing has been written to the database yet.
            newMediaLinks.Add(link);
            // The strip is updated on the main thread, because this can run after awaits or from
            // the signature event.
            Device.BeginInvokeOnMainThread(() => Intervention.MediaLinks.Add(link));
        }

        private async void ViewMedia(MediaLink link, TaskCompletionSource<bool> tcs)
        {
            // Changes made on the media page come back through MEDIA_SAVED.
            await CoreMethods.PushViewModel<MediaDetailViewModel>(new NavigationParameters { { ContentKey.SELECTED_MEDIA, link } });
            tcs.TrySetResult(true);
        }

        /// <summary>
        /// A stored file of this intervention saved or deleted in the media page: stored for the
        /// next sync; a file added here keeps the change until the intervention is saved.
        /// </summary>
        private void OnMediaSaved(MediaDetailViewModel sender, MediaLink mediaLink)
        {
            // A link that is not in this intervention's strip is ignored.
            var match = Intervention.MediaLinks.FirstOrDefault(m => m.Id == mediaLink.Id);
            if (match == null)
            {
                return;
            }
            // For a file added here, the returned version takes its place at the same position, or
            // it is dropped when deleted, so a deleted one never reaches the database.
            var added = newMediaLinks.IndexOf(match);
            if (added >= 0)
            {
                newMediaLinks.RemoveAt(added);
                if (!mediaLink.IsDelete)
                {
                    newMediaLinks.Insert(added, mediaLink);
                }
            }
            else
            {
                // A file already stored is written at once through the media helper.
                MediaHelper.SaveMediaChange(mediaLink);
            }
            if (mediaLink.IsDelete)
            {
                Intervention.MediaLinks.Remove(match);
            }
            else
            {
                // The strip shows the returned link in place of the old one.
                Intervention.MediaLinks[Intervention.MediaLinks.IndexOf(match)] = mediaLink;
            }
        }

        private async void SaveIntervention(object sender, TaskCompletionSource<bool> tcs)
        {
            try
            {
                // Without a customer nothing is saved; the alert names the customer field, and
                // finally releases the command.
                if (Intervention.Client == null)
                {
                    await CoreMethods.DisplayAlert("", string.Format("alert_message_field_required".GetValue(), LabelClient), "ok".GetValue());
                    return;
                }

                var item = Intervention;
                var now = DateTime.Now;
                // Only the name is trimmed; a null name stays null.
                item.Nom = item.Nom?.Trim();
                // Start and end fall on the same chosen day, and the hours are written from the
                // pickers as two-digit hours and minutes.
                item.PlanningDateStart = PlanningDate.Date;
                item.PlanningDateEnd = PlanningDate.Date;
                item.PlanningHourStart = Hour(PlanningStartTime);
                item.PlanningHourEnd = Hour(PlanningEndTime);
                if (IsDoneIntervention)
                {
                    item.IsDone = (int)TodoItemStatus.Done;
                    item.DoneDateStart = DoneDate.Date;
                    item.DoneDateEnd = DoneDate.Date;
                    item.DoneHourStart = Hour(DoneStartTime);
                    item.DoneHourEnd = Hour(DoneEndTime);
                }
                else if (item.IsDone == (int)TodoItemStatus.Done)
                {
                    item.IsDone = (int)TodoItemStatus.NotDone;
                    item.DoneDateStart = item.DoneDateEnd = null;
                    item.DoneHourStart = item.DoneHourEnd = null;
                }
                // Totals count active product lines only. Example: 2 × 50.00 at 20 % gives 100
                // without tax, 20.00 of tax and a total of 120.00.
                var products = item.LinkInterventionProducts.Where(p => p.IsActif == 1).ToList();
                var totalHt = products.Sum(p => p.Quantity * p.PriceUnit);
                // Tax is summed line by line and then rounded to 2 decimals; the total is the
                // rounded net amount plus that tax.
                item.TotalAmountOfTax = Math.Round(products.Sum(p => p.Quantity * p.PriceUnit * p.RateOfTax / 100), 2);
                item.TotalTTC = Math.Round(totalHt, 2) + item.TotalAmountOfTax;
                // The creation date is set only once, while the edit date and the sync flag are
                // set on every save.
                item.AddDate = item.AddDate ?? now;
                item.EditDate = now;
                item.IsToSync = true;

                // The intervention row and every link are written in one transaction. An exception
                // from any write therefore reaches the catch below, and nothing from this save
                // stays written.
                App.LocalDb.RunInTransaction(() =>
                {
                    if (isNew)
                    {
                        App.LocalDb.Insert(item);
                    }
                    else
                    {
                        App.LocalDb.Update(item);
                    }
                    SaveLinks(item, now);
                });
                // From here on a save updates this row instead of inserting it again.
                isNew = false;

                // Screens registered for this message from NewInterventionViewModel, such as the
                // interventions list, reload.
                MessagingCenter.Send(this, MessageKey.INTERVENTION_CHANGED);
                await CoreMethods.PopViewModel();
            }
            catch (Exception ex)
            {
                // The error message is shown and the stack trace is logged.
                await CoreMethods.DisplayAlert("error".GetValue(), ex.Message, "ok".GetValue());
                StorageHelper.SaveLogToDevice($"CRASH App:{ex.StackTrace}");
            }
            finally
            {
                // Runs after the early return, a success or an error, so the save button is
                // released in each case.
                tcs.TrySetResult(true);
            }
        }

        /// <summary>
        /// Stores the equipment, product, vehicle and task links, the technicians added, the changed
        /// custom-field values, the files added, the Cerfa 15497 sheets with their bottle lines and
        /// the filled Cerfa 1301 rows, each linked to the intervention (Guid and server id) and
        /// flagged for the sync; a link removed (a task unticked) is stored inactive, one added and
        /// removed again not at all; the vehicles are stored once.
        /// </summary>
        private void SaveLinks(Intervention item, DateTime now)
        {
            // Active links, plus removed ones that were read from the database, are written; a
            // link added and removed in the same session is skipped. Each gets the intervention's
            // Guid and server id.
            foreach (var link in item.LinkInterventionEquipments.Where(l => l.IsActif == 1 || storedIds.Contains(l.Id)))
            {
                link.FkInterventionAppliId = item.Id;
                link.FkInterventionServerId = item.ServerId;
                link.EditDate = now;
                link.IsToSync = true;
                App.LocalDb.InsertOrReplace(link);
            }
            foreach (var link in item.LinkInterventionProducts.Where(l => l.IsActif == 1 || storedIds.Contains(l.Id)))
            {
                // Product links are also stamped with the current user.
                link.UserId = CurrentUser.Id;
                link.FkInterventionAppliId = item.Id;
                link.FkInterventionServerId = item.ServerId;
                link.EditDate = now;
                link.IsToSync = true;
                App.LocalDb.InsertOrReplace(link);
            }
            // Vehicle links read from the database are skipped; only links not yet stored are
            // written.
            foreach (var link in item.VehicleLinks.Where(l => !storedIds.Contains(l.Id)))
            {
                link.FkInterventionAppliId = item.Id;
                link.FkInterventionServerId = item.ServerId;
                link.EditDate = now;
                link.IsToSync = true;
                App.LocalDb.InsertOrReplace(link);
            }
            // Both task lists: ticked rows, plus stored rows that are now unticked, are written.
            foreach (var link in PlanListTask.Concat(ListTask).Where(l => l.Selected || storedIds.Contains(l.Id)))
            {
                link.FkInterventionAppliId = item.Id;
                link.FkInterventionServerId = item.ServerId;
                link.EditDate = now;
                link.IsToSync = true;
                App.LocalDb.InsertOrReplace(link);
            }
            // Children that were added and kept, plus removed ones that were read from the
            // database, are written under this intervention.
            foreach (var child in item.ChildInterventions.Where(c => c.IsActif == 1 || storedIds.Contains(c.Id)))
            {
                child.FkParentAppId = item.Id;
                child.FkParentServerId = item.ServerId;
                child.EditDate = now;
                child.IsToSync = true;
                App.LocalDb.InsertOrReplace(child);
            }
            foreach (var link in ListUnite)
            {
                // The value is trimmed and compared with the one read; null counts as empty.
                var value = (link.UniteDisplay ?? "").Trim();
                // Every ListUnite link has an entry here, set in ReadUniteLinks.
                if (value == storedValues[link.Id])
                {
                    continue;
                }
                // A choice keeps its id; a text is stored as shown.
                link.UniteValue = link.UniteValue == link.UniteDisplay ? value : link.UniteValue;
                // Example: a text field typed as " abc " stores "abc" as both value and display; a
                // choice whose value differs from its display keeps its value.
                link.UniteDisplay = value;
                link.FkLinkAppliId = item.Id;
                link.FkLinkServerId = item.ServerId;
                link.EditDate = now;
                link.IsToSync = true;
                App.LocalDb.InsertOrReplace(link);
                // The new value becomes the value read, so saving again without a change skips it.
                storedValues[link.Id] = value;
            }
            foreach (var link in newMediaLinks)
            {
                // Each file is linked to the intervention by Guid and server id, and its media row
                // is written before the link.
                link.FkColumnAppliId = item.Id;
                link.FkColumnServerId = item.ServerId;
                App.LocalDb.InsertOrReplace(link.Media);
                App.LocalDb.InsertOrReplace(link);
            }
            // Emptied so a later save does not insert the same files again.
            newMediaLinks.Clear();
            // Every sheet is written, with its ticked natures kept first; its bottle lines follow
            // the same active-or-stored rule as the links.
            foreach (var sheet in item.ListCerfa15497)
            {
                KeepNatures(sheet);
                sheet.FkInterventionAppId = item.Id;
                sheet.FkInterventionServerId = item.ServerId;
                sheet.EditDate = now;
                sheet.IsToSync = true;
                App.LocalDb.InsertOrReplace(sheet);
                foreach (var bottle in sheet.ListCerfaBottles.Where(b => b.IsActif == 1 || storedIds.Contains(b.Id)))
                {
                    bottle.FkInterventionServerUUID = item.Id;
                    bottle.FkInterventionServerId = item.ServerId;
                    bottle.FkCerfa15497ServerUUID = sheet.Id;
                    bottle.FkCerfa15497ServerId = sheet.ServerId;
                    bottle.IsToSync = true;
                    App.LocalDb.InsertOrReplace(bottle);
                }
            }
            // The two Cerfa 1301 check-box rows; either may be null and is then left out.
            var checkLists = new[] { item.Cerfa1301_nature_travaux, item.Cerfa1301_nature_travaux_elements_affectes };
            foreach (var row in checkLists.Where(r => r != null))
            {
                // Each row holds its boxes in one of two list properties, and the one that is set
                // is used.
                var boxes = row.ListCerfa1301_nature_travaux ?? row.ListCerfa1301_nature_travaux_elements_affectes;
                // Example: boxes 2 and 5 checked give "2,5".
                row.CerfaValue = string.Join(",", boxes.Where(b => b.IsChecked).Select(b => b.Id));
            }
            // A row is written when it holds a value or already exists in the database: an empty
            // new row is skipped, while a stored row cleared to empty is written.
            foreach (var row in ListCerfa1301.Concat(checkLists).Where(r => r != null && (!string.IsNullOrEmpty(r.CerfaValue) || App.LocalDb.Find<Cerfa15497>(r.Id) != null)))
            {
                row.FkInterventionAppId = item.Id;
                row.FkInterventionServerId = item.ServerId;
                row.EditDate = now;
                row.IsToSync = true;
                App.LocalDb.InsertOrReplace(row);
            }
        }
    }
}
