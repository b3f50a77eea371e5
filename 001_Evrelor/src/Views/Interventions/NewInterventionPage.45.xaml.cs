using System.Linq;
using Evrelor.ViewModels.Interventions;
using Xamarin.Forms;
using Xamarin.Forms.Controls;
using Xamarin.Forms.Extensions;

namespace Evrelor.Views.Interventions
{
    public partial class NewInterventionPage : Xamarin.Forms.Controls.ExtendContentPage
    {
        /// <summary>
        /// Parameterless constructor wraps a fresh InterventionPageViewModel built on this page's
        /// Navigation.
        /// </summary>
        public NewInterventionPage()
        {
            InitializeComponent();
            BindingContext = new BindingContextPage(Navigation, new InterventionPageViewModel(Navigation));
        }

        public NewInterventionPage(InterventionPageViewModel viewModel)
        {
            InitializeComponent();
            BindingContext = new BindingContextPage(Navigation, viewModel);
        }

        public NewInterventionPage(InterventionFormViewModel viewModel)
        {
            InitializeComponent();
            BindingContext = new BindingContextPage(Navigation, viewModel);
        }

        void MotifPicker_Focused(System.Object sender, Xamarin.Forms.FocusEventArgs e)
        {
            // Choices are loaded only while the picker is focused; the list is copied with ToList
            // so ItemsSource keeps its own snapshot after the using block disposes bcVM.
            using (var bcVM = new BindingContextPage(Navigation, new MotifViewModel())) MotifPicker.ItemsSource = bcVM.viewModel.CodeMotifsList.ToList();
        }

        void MotifPicker_Unfocused(System.Object sender, Xamarin.Forms.FocusEventArgs e)
        {
            // Clearing ItemsSource on unfocus drops the choices again until the next focus fills
            // them.
            MotifPicker.ItemsSource = null;
        }

        void InterventionTypePicker_Focused(System.Object sender, Xamarin.Forms.FocusEventArgs e)
        {
            // The cast assumes BindingContext is an InterventionPageViewModel; the constructors
            // here assign a BindingContextPage, so this throws InvalidCastException unless
            // BindingContext has been replaced by then.
            using (var bcVM = new BindingContextPage(Navigation, (InterventionPageViewModel)BindingContext)) InterventionTypePicker.ItemsSource = bcVM.viewModel.TypeCodesList.ToList();
        }

        void InterventionTypePicker_Unfocused(System.Object sender, Xamarin.Forms.FocusEventArgs e)
        {
            InterventionTypePicker.ItemsSource = null;
        }

        /// <summary>
        /// Bindings in this template resolve against the item's own binding context, so
        /// IsShowCustomFields, ListUnite, IsVisibleLoadMoreCustomFieldButton and
        /// LoadMoreCustomfieldCommand must exist on that object.
        /// </summary>
        DataTemplate CreateCustomFieldsTemplate()
        {
            return new DataTemplate(() =>
            {
                var customFieldsLayout = new StackLayout
                {
                    BackgroundColor = Color.White,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Spacing = 0,
                    VerticalOptions = LayoutOptions.Start
                };

                var uniteRepeater = new RepeaterView
                {
                    Margin = new Thickness(16, 10, 16, 0),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Start
                };
                uniteRepeater.SetBinding(VisualElement.IsVisibleProperty, "IsShowCustomFields");
                uniteRepeater.SetBinding(RepeaterView.ItemsSourceProperty, "ListUnite");
                uniteRepeater.SetValue(RepeaterView.SpacingProperty, 8d);
                uniteRepeater.SetValue(ScrollView.VerticalScrollBarVisibilityProperty, ScrollBarVisibility.Never);
                // Each row binds Unite to "." so the renderer receives the whole item from
                // ListUnite, and its own IsVisible can hide a single field.
                uniteRepeater.SetValue(RepeaterView.ItemTemplateProperty, new DataTemplate(() =>
                {
                    var uniteRenderer = new UniteRenderer();
                    uniteRenderer.SetBinding(VisualElement.IsVisibleProperty, "IsVisible");
                    uniteRenderer.SetBinding(UniteRenderer.UniteProperty, ".");
                    return uniteRenderer;
                }));
                customFieldsLayout.Children.Add(uniteRepeater);

                var loadMoreFrame = new Frame
                {
                    Margin = new Thickness(16, 10, 16, 0),
                    Padding = new Thickness(10),
                    BackgroundColor = Color.White,
                    BorderColor = Color.FromHex("#C6C6C6"),
                    CornerRadius = 5,
                    HasShadow = false,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Center
                };
                // The load-more frame is shown or hidden independently of the repeater, so it can
                // appear even while the custom fields are hidden.
                loadMoreFrame.SetBinding(VisualElement.IsVisibleProperty, "IsVisibleLoadMoreCustomFieldButton");

                var loadMoreTap = new TapGestureRecognizer();
                // The tap goes on the frame rather than the label, so the whole bordered area
                // responds.
                loadMoreTap.SetBinding(TapGestureRecognizer.CommandProperty, "LoadMoreCustomfieldCommand");
                loadMoreFrame.GestureRecognizers.Add(loadMoreTap);

                var loadMoreLayout = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 0
                };

                var loadMoreText = new TranslateExtension();
                loadMoreText.SetValue(TranslateExtension.KeyProperty, "text_load_more");

                var loadMoreLabel = new Label
                {
                    FontAttributes = FontAttributes.Bold,
                    FontSize = 16,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    Text = (string)((Xamarin.Forms.Xaml.IMarkupExtension)loadMoreText).ProvideValue(null),
                    TextColor = Color.FromHex("#233E77"),
                    VerticalOptions = LayoutOptions.Center
                };
                loadMoreLayout.Children.Add(loadMoreLabel);

                loadMoreFrame.Content = loadMoreLayout;
                customFieldsLayout.Children.Add(loadMoreFrame);

                return customFieldsLayout;
            });
        }
    }
}
