using System;
using Evrelor.ViewModels.Jobs;
using Evrelor.ViewModels.Tools;
using Xamarin.Forms;
using Xamarin.Forms.Extensions;
using Xamarin.Forms.Xaml;

namespace Evrelor.Views.Interventions
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InterventionDetailPage : ContentPage
    {
        public InterventionDetailPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A new template is built on each read, and every view it creates binds its arrows to
        /// issueView.
        /// </summary>
        DataTemplate IssueHeaderTemplate => new DataTemplate(CreateIssueHeaderView);

        View CreateIssueHeaderView()
        {
            var header = new StackLayout
            {
                BackgroundColor = Color.White,
                HeightRequest = 40,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Center
            };

            var title = new TranslateExtension();
            title.SetValue(TranslateExtension.KeyProperty, "issue_list_title");
            header.Children.Add(new Label
            {
                Margin = new Thickness(8, 0, 8, 0),
                FontAttributes = FontAttributes.Bold,
                FontSize = 16,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Text = (string)((IMarkupExtension)title).ProvideValue(null),
                TextColor = Color.Black,
                VerticalOptions = LayoutOptions.CenterAndExpand
            });

            var upButton = new ImageButton
            {
                Padding = new Thickness(5),
                IsEnabled = false,
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.End,
                Source = LoadImage("ic_up.png"),
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            upButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("Expanded", source: issueView));
            header.Children.Add(upButton);

            var downButton = new ImageButton
            {
                Padding = new Thickness(5),
                IsEnabled = false,
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.End,
                Source = LoadImage("ic_down.png"),
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            // If ReverseBoolConverter is not found, the binding has no converter and the down
            // arrow shows together with the up arrow.
            downButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("Expanded", converter: FindConverter("ReverseBoolConverter"), source: issueView));
            header.Children.Add(downButton);

            return header;
        }

        static ImageSource LoadImage(string key)
        {
            var extension = new ImageResourceExtension();
            extension.SetValue(ImageResourceExtension.KeyProperty, key);
            return (ImageSource)((IMarkupExtension)extension).ProvideValue(null);
        }

        /// <summary>
        /// Page resources are searched before application resources; a missing key or a value that
        /// is not a converter gives null.
        /// </summary>
        IValueConverter FindConverter(string key)
        {
            object value;
            if (Resources != null && Resources.TryGetValue(key, out value))
            {
                return value as IValueConverter;
            }
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
            {
                return value as IValueConverter;
            }
            return null;
        }

        void ExpandedView_Tapped(System.Object sender, System.EventArgs e)
        {
            // Taps on the contact and equipment sections are ignored here, so their arrows and
            // binding context never change through this handler.
            if (sender.Equals(contactView) || sender.Equals(equipmentView))
            {
                return;
            }
            // The arrow row is expected as the third child of the tapped layout; a different child
            // type returns early, but fewer than three children throws.
            StackLayout parent = ((sender as StackLayout).Children[2] as StackLayout);
            if (parent == null)
            {
                return;
            }

            // Within the arrow row, index 0 is taken by another element, so up and down are read
            // at indexes 1 and 2; a non-button there makes the visibility setters throw.
            ImageButton Up = parent.Children[1] as ImageButton;
            ImageButton Down = parent.Children[2] as ImageButton;
            // Throws if the binding context is not an InterventionExpandedViewModel, since the
            // cast result is dereferenced without a check.
            bool result = ((sender as StackLayout).BindingContext as InterventionExpandedViewModel).ShowComment;
            // The binding context is replaced rather than mutated, and the arrows are set by hand
            // because they are not bound to it; both branches build the view model from the old
            // ShowComment value.
            if (result)
            {
                (sender as StackLayout).BindingContext = new InterventionExpandedViewModel(result);
                Up.IsVisible = false;
                Down.IsVisible = true;
            }
            else
            {
                (sender as StackLayout).BindingContext = new InterventionExpandedViewModel(result);
                Down.IsVisible = false;
                Up.IsVisible = true;
            }
        }

        void CommentView_Tapped(System.Object sender, System.EventArgs e)
        {
            // Unlike the section handler, the arrow row is the first child of the tapped comment
            // layout.
            StackLayout parent = ((sender as StackLayout).Children[0] as StackLayout);
            if (parent == null)
            {
                return;
            }

            ImageButton Up = parent.Children[1] as ImageButton;
            ImageButton Down = parent.Children[2] as ImageButton;
            bool result = ((sender as StackLayout).BindingContext as InterventionExpandedViewModel).ShowComment;
            if (result)
            {
                (sender as StackLayout).BindingContext = new InterventionExpandedViewModel(result);
                Up.IsVisible = false;
                Down.IsVisible = true;
            }
            else
            {
                (sender as StackLayout).BindingContext = new InterventionExpandedViewModel(result);
                Down.IsVisible = false;
                Up.IsVisible = true;
            }
        }
    }
}
