/*
 * Builds the header template for an equipment section on the new-intervention page. Each instance
 * is a light-grey row between two 1-unit grey rules. The row holds a bold label bound to
 * TextEquipment on the instance's binding context, plus two arrow images. The arrows' visibility
 * follows the Expanded property of the element named EquipmentV: the up arrow uses Expanded
 * directly, the down arrow through ReverseBoolConverter.
 */
using Xamarin.Forms;


using Xamarin.Forms.Extensions;
using Xamarin.Forms.Internals;


using Xamarin.Forms.Xaml;


namespace Evrelor.Views.Interventions
{
	public partial class NewInterventionPage : Xamarin.Forms.Controls.ExtendContentPage
	{
		
		private DataTemplate CreateEquipmentHeaderTemplate()
		{
			return new DataTemplate(() =>
			{
				StackLayout pageRoot = new StackLayout
				{
					Spacing = 0D
				};
				// Gives each template instance its own name scope, apart from the page's, so names
				// used inside it stay local.
				NameScope.SetNameScope(pageRoot, new NameScope());

				BoxView view = new BoxView
				{
					BackgroundColor = new Color(0.800000011920929D, 0.800000011920929D, 0.800000011920929D, 1D),
					HeightRequest = 1D,
					HorizontalOptions = LayoutOptions.FillAndExpand
				};
				pageRoot.Children.Add(view);

				StackLayout stackLayout = new StackLayout
				{
					Spacing = 0D,
					BackgroundColor = Color.WhiteSmoke,
					HeightRequest = 38D,
					HorizontalOptions = LayoutOptions.FillAndExpand,
					Orientation = StackOrientation.Horizontal,
					VerticalOptions = LayoutOptions.Center
				};

				Label label = new Label
				{
					FontSize = 14D,
					FontAttributes = FontAttributes.Bold,
					HorizontalOptions = LayoutOptions.StartAndExpand,
					Margin = new Thickness(10D, 0D, 10D, 0D),
					TextColor = Color.Black,
					VerticalOptions = LayoutOptions.CenterAndExpand
				};
				// With no explicit source, this binding resolves against whatever binding context
				// the template instance receives.
				label.SetBinding(Label.TextProperty, new Binding("TextEquipment"));
				stackLayout.Children.Add(label);

				// This lookup runs inside the factory, so it is repeated for each new instance and
				// searches the page's name scope, not the template's.
				object equipmentView = this.FindByName<object>("EquipmentV");

				ImageButton imageButton = new ImageButton
				{
					Padding = new Thickness(5D),
					BackgroundColor = Color.Transparent,
					HorizontalOptions = LayoutOptions.End,
					IsEnabled = false
				};
				imageButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("Expanded", source: equipmentView));
				imageButton.Source = LoadImageResource("ic_up.png");
				imageButton.VerticalOptions = LayoutOptions.CenterAndExpand;
				stackLayout.Children.Add(imageButton);

				ImageButton imageButton_1 = new ImageButton
				{
					Padding = new Thickness(5D),
					BackgroundColor = Color.Transparent,
					HorizontalOptions = LayoutOptions.End,
					IsEnabled = false
				};
				IValueConverter reverseBoolConverter = FindConverter("ReverseBoolConverter");
				// Same Expanded source as the up arrow, so the two arrows switch together when it
				// changes.
				imageButton_1.SetBinding(VisualElement.IsVisibleProperty, new Binding("Expanded", converter: reverseBoolConverter, source: equipmentView));
				imageButton_1.Source = LoadImageResource("ic_down.png");
				imageButton_1.VerticalOptions = LayoutOptions.CenterAndExpand;
				stackLayout.Children.Add(imageButton_1);

				pageRoot.Children.Add(stackLayout);

				BoxView view_1 = new BoxView
				{
					BackgroundColor = new Color(0.800000011920929D, 0.800000011920929D, 0.800000011920929D, 1D),
					HeightRequest = 1D,
					HorizontalOptions = LayoutOptions.FillAndExpand
				};
				pageRoot.Children.Add(view_1);

				// The grey rules above and below frame the row.
				return pageRoot;
			});
		}
	}
}
