using Xamarin.Forms;
using Xamarin.Forms.Controls;
using Xamarin.Forms.Extensions;

namespace Evrelor.Views.Interventions
{
    /// <summary>
    /// The joining piece of the intervention form: the code-built templates of the pieces given
    /// to the XAML's sections (XAML cannot call them), and the planning and execution section,
    /// which no piece builds.
    /// </summary>
    public partial class NewInterventionPage : ExtendContentPage
    {
        /// <summary>
        /// The planned and done tasks and comments inside the planning section; the header pieces
        /// bind their arrows to them, so each is made before its header.
        /// </summary>
        ExpandableView actionsPlanV, commentPlanV, actionDoneV, commentDoneV;

        private sealed partial class InterventionGroupHeaderTemplate
        {
            internal object[] parentValues;
            internal NewInterventionPage root;
        }

        object LoadChildInterventionTemplate() => CreateSpeakerTemplate().CreateContent();

        object CreateEquipmentItemView() => EquipmentItemTemplate.CreateContent();

        object CreateProductItemView() => CreateProductTemplate().CreateContent();

        object CreatePlanTaskItemView() => LoadPlanTaskTemplate();

        /// <summary>
        /// The item templates the Cerfa section's XAML names; added before the XAML loads.
        /// </summary>
        void AddCerfaTemplates()
        {
            Resources = new ResourceDictionary
            {
                { "Cerfa15497SectionTemplate", CreateSectionTemplate() },
                { "Cerfa1301FieldTemplate", CreateCerfaTemplate() },
                { "Cerfa1301NatureTemplate", CreateFirstCheckListTemplate() },
                { "Cerfa1301ElementsTemplate", CreateSecondCheckListTemplate() }
            };
        }

        /// <summary>
        /// Gives each section the header and content its pieces build.
        /// </summary>
        void WireSections()
        {
            TitleV.HeaderTemplate = new DataTemplate(LoadTitleTemplate);
            ClientV.HeaderTemplate = new DataTemplate(LoadClientGroupHeaderTemplate);
            ClientV.ContentTemplate = new DataTemplate(CreateClientAddressTemplate);
            SpeakersV.HeaderTemplate = new DataTemplate(LoadSpeakersHeaderTemplate);
            SpeakersV.ContentTemplate = new DataTemplate(LoadSpeakersContentTemplate);
            TypeOfActivityV.HeaderTemplate = FilialeHeaderTemplate;
            TypeOfActivityV.ContentTemplate = CreateFilialeTemplate();
            PlanV.ContentTemplate = new DataTemplate(CreatePlanView);
            cerfa_view.HeaderTemplate = new DataTemplate(LoadCerfaHeaderTemplate);
            var groupHeader = new InterventionGroupHeaderTemplate { parentValues = new object[] { this }, root = this };
            InterventionGroupV.HeaderTemplate = new DataTemplate(groupHeader.LoadDataTemplate);
            InterventionGroupV.ContentTemplate = CreateInterventionGroupTemplate();
            InterventionCategoryV.HeaderTemplate = CreateCategoryHeaderTemplate();
            InterventionCategoryV.ContentTemplate = new DataTemplate(new CategoryPickerTemplate { parentValues = new object[] { this }, root = this }.LoadDataTemplate);
            ContractV.HeaderTemplate = CreateContractHeaderTemplate();
            ContractV.ContentTemplate = CreateContractTemplate();
            VehicleV.HeaderTemplate = CreateVehiclesHeaderTemplate();
            VehicleV.ContentTemplate = CreateVehicleLinksTemplate();
            CustomFieldsV.HeaderTemplate = CreateCustomFieldsHeaderTemplate();
            CustomFieldsV.ContentTemplate = CreateCustomFieldsTemplate();
            EquipmentV.HeaderTemplate = CreateEquipmentHeaderTemplate();
            EquipmentV.ContentTemplate = new DataTemplate(CreateEquipmentsTemplateView);
            ProductV.HeaderTemplate = new DataTemplate(CreateProductsHeaderView);
            ProductV.ContentTemplate = new DataTemplate(CreateProductsSectionView);
            MediaV.HeaderTemplate = CreateMediaHeaderTemplate();
            MediaV.ContentTemplate = new DataTemplate(CreateMediaSectionView);
        }

        /// <summary>
        /// The planning and execution section: the planned and done tabs, each with its day,
        /// hours and duration, its tasks and its comment; the done tab also marks the
        /// intervention done.
        /// </summary>
        View CreatePlanView()
        {
            var tabs = new StackLayout { BackgroundColor = Color.WhiteSmoke, Orientation = StackOrientation.Horizontal, Spacing = 0 };
            tabs.Children.Add(CreatePlanTab("label_text_planned", "ViewPlanCommand", "PlanTabColor"));
            tabs.Children.Add(CreatePlanTab("label_text_done", "ViewDoneCommand", "DoneTabColor"));

            actionsPlanV = CreateSubSection("IsShowAction");
            actionsPlanV.HeaderTemplate = CreateActionsPlanHeaderTemplate();
            actionsPlanV.ContentTemplate = new DataTemplate(CreatePlanListTaskView);
            commentPlanV = CreateSubSection("IsShowCommentary");
            commentPlanV.HeaderTemplate = CreateCommentHeaderTemplate();
            commentPlanV.ContentTemplate = CreatePlanningCommentTemplate();
            var planned = new StackLayout { Spacing = 0 };
            planned.SetBinding(VisualElement.IsVisibleProperty, "IsVisiblePlanV");
            planned.Children.Add(CreateDateFields("PlanningDate", "PlanningStartTime", "PlanningEndTime", "PlanningDuration", null));
            planned.Children.Add(actionsPlanV);
            planned.Children.Add(commentPlanV);

            actionDoneV = CreateSubSection("IsShowAction");
            actionDoneV.HeaderTemplate = CreateActionDoneHeaderTemplate();
            actionDoneV.ContentTemplate = CreateTaskListTemplate();
            commentDoneV = CreateSubSection("IsShowCommentary");
            // The comment header's arrows follow commentPlanV, so both comments open and close
            // together.
            commentDoneV.SetBinding(ExpandableView.ExpandedProperty, new Binding(nameof(ExpandableView.Expanded), BindingMode.TwoWay, source: commentPlanV));
            commentDoneV.HeaderTemplate = CreateCommentHeaderTemplate();
            commentDoneV.ContentTemplate = new DataTemplate(LoadDoneCommentTemplate);
            var doneSwitch = new Switch { HorizontalOptions = LayoutOptions.End };
            doneSwitch.SetBinding(Switch.IsToggledProperty, "IsDoneIntervention");
            var doneRow = new StackLayout { Margin = new Thickness(16, 10, 16, 0), Orientation = StackOrientation.Horizontal };
            doneRow.Children.Add(new Label { FontSize = 16, Text = Translate("label_text_done"), TextColor = Color.Black, VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.StartAndExpand });
            doneRow.Children.Add(doneSwitch);
            var done = new StackLayout { Spacing = 0 };
            done.SetBinding(VisualElement.IsVisibleProperty, "IsVisibleDoneV");
            done.Children.Add(doneRow);
            done.Children.Add(CreateDateFields("DoneDate", "DoneStartTime", "DoneEndTime", "DoneDuration", "IsDoneIntervention"));
            done.Children.Add(actionDoneV);
            done.Children.Add(commentDoneV);

            var root = new StackLayout { BackgroundColor = Color.White, Spacing = 0 };
            root.Children.Add(tabs);
            root.Children.Add(planned);
            root.Children.Add(done);
            return root;
        }

        /// <summary>
        /// A tab of the planning section: its title over a bar of the bound colour.
        /// </summary>
        static View CreatePlanTab(string titleKey, string commandPath, string colorPath)
        {
            var tab = new StackLayout { HeightRequest = 40, HorizontalOptions = LayoutOptions.FillAndExpand, Spacing = 0 };
            var tap = new TapGestureRecognizer();
            tap.SetBinding(TapGestureRecognizer.CommandProperty, commandPath);
            tab.GestureRecognizers.Add(tap);
            tab.Children.Add(new Label { FontSize = 14, HorizontalOptions = LayoutOptions.CenterAndExpand, Text = Translate(titleKey), TextColor = Color.Black, VerticalOptions = LayoutOptions.CenterAndExpand });
            var bar = new BoxView { HeightRequest = 4, HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.End };
            bar.SetBinding(BoxView.BackgroundColorProperty, colorPath);
            tab.Children.Add(bar);
            return tab;
        }

        /// <summary>
        /// The day, the start and end hours and the duration they make, bound to the given view
        /// model paths; editable while enabledPath is true (always when it is null).
        /// </summary>
        static View CreateDateFields(string datePath, string startPath, string endPath, string durationPath, string enabledPath)
        {
            var date = new DatePicker { Format = "dd/MM/yyyy", FontSize = 16, TextColor = Color.FromHex("#233E77") };
            date.SetBinding(DatePicker.DateProperty, datePath);
            var start = new ExtendedTimePicker { Format = "HH:mm", FontSize = 16, TextColor = Color.FromHex("#233E77"), HorizontalOptions = LayoutOptions.FillAndExpand };
            start.SetBinding(TimePicker.TimeProperty, startPath);
            var end = new ExtendedTimePicker { Format = "HH:mm", FontSize = 16, TextColor = Color.FromHex("#233E77"), HorizontalOptions = LayoutOptions.FillAndExpand };
            end.SetBinding(TimePicker.TimeProperty, endPath);
            var hours = new StackLayout { Orientation = StackOrientation.Horizontal };
            hours.Children.Add(start);
            hours.Children.Add(end);
            var duration = new Label { FontSize = 14, TextColor = Color.Black };
            duration.SetBinding(Label.TextProperty, durationPath);

            var fields = new StackLayout { Margin = new Thickness(16, 10, 16, 0), Spacing = 4 };
            if (enabledPath != null)
            {
                fields.SetBinding(VisualElement.IsEnabledProperty, enabledPath);
            }
            fields.Children.Add(new Label { FontSize = 14, Text = Translate("label_text_date"), TextColor = Color.Black });
            fields.Children.Add(date);
            fields.Children.Add(new Label { FontSize = 14, Text = Translate("label_text_hours"), TextColor = Color.Black });
            fields.Children.Add(hours);
            fields.Children.Add(duration);
            return fields;
        }

        /// <summary>
        /// An open section of the planning tabs, shown while the bound flag is true.
        /// </summary>
        static ExpandableView CreateSubSection(string isVisiblePath)
        {
            var section = new ExpandableView { Margin = new Thickness(0, 10, 0, 0), Padding = 0, CornerRadius = 0, Expanded = true, HasShadow = false };
            section.SetBinding(VisualElement.IsVisibleProperty, isVisiblePath);
            return section;
        }
    }
}
