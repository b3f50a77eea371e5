/*
 * Builds the products part of the new-intervention form in code: a white container holding a
 * section that lists the intervention's linked products and ends with a bordered "add product"
 * button. Every binding is a bare path, so it resolves against the BindingContext the returned
 * view inherits from the page.
 */
using Xamarin.Forms;
using Xamarin.Forms.Controls;
using Xamarin.Forms.Xaml;

namespace Evrelor.Views.Interventions
{
	public partial class NewInterventionPage : Xamarin.Forms.Controls.ExtendContentPage
	{
		private object CreateProductsSectionView()
		{
			var container = new StackLayout
			{
				BackgroundColor = Color.White,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Spacing = 0d,
				VerticalOptions = LayoutOptions.Start
			};

			var productsSection = new StackLayout
			{
				Margin = new Thickness(16d, 2d, 16d, 0d),
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Spacing = 0d,
				VerticalOptions = LayoutOptions.Start
			};
			// When CanEditProduct is false, the list and the add button are hidden together, while
			// the white outer container stays in the layout.
			productsSection.SetBinding(VisualElement.IsVisibleProperty, "CanEditProduct");

			var productsList = new ExtendedStackLayout
			{
				BackgroundColor = Color.Transparent,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Spacing = 0d
			};
			productsList.SetBinding(ExtendedStackLayout.ItemsSourceProperty, "Intervention.LinkInterventionProducts");
			// A DataTemplate built from a method calls CreateProductItemView once per item, so
			// each product row gets its own fresh view.
			productsList.SetValue(ExtendedStackLayout.ItemTemplateProperty, new DataTemplate(CreateProductItemView));
			productsSection.Children.Add(productsList);

			var addProductFrame = new Frame
			{
				Margin = new Thickness(0d, 8d, 0d, 0d),
				Padding = new Thickness(10d),
				BackgroundColor = Color.White,
				BorderColor = Color.FromHex("#C6C6C6"),
				CornerRadius = 5f,
				HasShadow = false,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.Center
			};

			// Frame has no click event of its own, so this tap gesture turns the whole frame into
			// the button that runs AddProductCommand.
			var addProductTap = new TapGestureRecognizer();
			addProductTap.SetBinding(TapGestureRecognizer.CommandProperty, "AddProductCommand");
			addProductFrame.GestureRecognizers.Add(addProductTap);

			var addProductLayout = new StackLayout
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Orientation = StackOrientation.Horizontal,
				Spacing = 0d
			};

			var addProductLabel = new Label
			{
				FontAttributes = FontAttributes.Bold,
				FontSize = 16d,
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				TextColor = Color.FromHex("#233E77"),
				VerticalOptions = LayoutOptions.Center
			};
			addProductLabel.SetBinding(Label.TextProperty, "TextAddProduct");
			addProductLayout.Children.Add(addProductLabel);

			addProductFrame.Content = addProductLayout;
			// Added after the list, so the add button always sits below the last product.
			productsSection.Children.Add(addProductFrame);
			container.Children.Add(productsSection);

			return container;
		}
	}
}
