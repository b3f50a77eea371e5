/*
 * Builds the header view for the address section: a blue bar with a centered "Address" label and
 * two arrow images. Each arrow's visibility is bound to the Expanded property of addressView, and
 * the down arrow also passes through a converter. The converter is looked up by key in the page's
 * resources first, then in the application's.
 */
using Syncfusion.SfPdfViewer.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evrelor.Views.Issues {
	public partial class IssueDetailPage : ContentPage {
		private DataTemplate CreateAddressHeaderTemplate ()
		{
			// The factory runs each time the template is instantiated, so every use gets its own
			// header views.
			return new DataTemplate (LoadAddressHeader);
		}

		private object LoadAddressHeader ()
		{
			var header = new StackLayout {
				BackgroundColor = Color.FromHex ("#3A66C5"),
				HeightRequest = 25d,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Orientation = StackOrientation.Horizontal,
				VerticalOptions = LayoutOptions.Center
			};

			var title = new Label {
				FontSize = 12d,
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				Text = "Address",
				TextColor = Color.White,
				VerticalOptions = LayoutOptions.CenterAndExpand
			};
			header.Children.Add (title);

			var arrowUp = new Image {
				HorizontalOptions = LayoutOptions.End,
				Source = "ic_arrow_drop_up_white",
				VerticalOptions = LayoutOptions.CenterAndExpand
			};
			// The binding source is addressView, not the BindingContext.
			arrowUp.SetBinding (VisualElement.IsVisibleProperty, new Binding ("Expanded", source: addressView));
			header.Children.Add (arrowUp);

			var arrowDown = new Image {
				HorizontalOptions = LayoutOptions.End,
				Source = "ic_arrow_drop_down_white",
				VerticalOptions = LayoutOptions.CenterAndExpand
			};
			// The converter is resolved when the header is built, so the resource must already
			// exist by then.
			arrowDown.SetBinding (VisualElement.IsVisibleProperty, new Binding ("Expanded", converter: (IValueConverter)FindResource ("ReverseBoolConverter"), source: addressView));
			header.Children.Add (arrowDown);

			return header;
		}

		private object FindResource (string key)
		{
			if (Resources != null && Resources.TryGetValue (key, out var value))
				return value;
			// Falls back to application-wide resources; a key missing there too makes the indexer
			// throw.
			return Application.Current.Resources [key];
		}
	}
}
