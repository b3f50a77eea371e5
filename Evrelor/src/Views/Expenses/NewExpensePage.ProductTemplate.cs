/*
 * Builds the item template for the expense page's product list: each item is a rounded frame
 * holding one row with the product's name, its quantity and a close icon. Tapping the row hands
 * the bound product to the page's edit command, and tapping the icon hands it to the delete
 * command.
 */
using System;

using Xamarin.Forms;

namespace Evrelor.Views.Expenses
{
	public partial class NewExpensePage : Xamarin.Forms.Controls.ExtendContentPage
	{
		private DataTemplate CreateProductTemplate()
		{
			// The factory runs once per item, so each item gets its own spans, recognizers and
			// views.
			return new DataTemplate(() =>
			{
				var editTap = new TapGestureRecognizer();
				// The source is the page, so the command is looked up on the page's BindingContext
				// and not on the product, while "." passes the product itself as the parameter.
				editTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.EditProductCommand", source: this));
				editTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));

				var nameSpan = new Span();
				nameSpan.SetBinding(Span.TextProperty, new Binding("Name"));

				var qtySpan = new Span();
				// The format gives at most two decimals and keeps a leading zero, so a quantity of
				// 1234.5 shows as " (1,234.5)" where the culture groups with commas, and 0 shows
				// as " (0)".
				qtySpan.SetBinding(Span.TextProperty, new Binding("Qty", stringFormat: " ({0:###,###,###,##0.##})"));

				var formatted = new FormattedString();
				formatted.Spans.Add(nameSpan);
				formatted.Spans.Add(qtySpan);

				var label = new Label
				{
					FontSize = 14,
					HorizontalOptions = LayoutOptions.CenterAndExpand,
					TextColor = Color.Black,
					VerticalOptions = LayoutOptions.Center,
					FormattedText = formatted
				};

				var deleteTap = new TapGestureRecognizer();
				deleteTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.DeleteProductCommand", source: this));
				deleteTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));

				var deleteImage = new Image
				{
					HeightRequest = 25,
					WidthRequest = 25,
					HorizontalOptions = LayoutOptions.End,
					VerticalOptions = LayoutOptions.Center,
					Source = ImageSource.FromFile("ic_close_black")
				};
				deleteImage.GestureRecognizers.Add(deleteTap);

				var stack = new StackLayout
				{
					HorizontalOptions = LayoutOptions.FillAndExpand,
					Orientation = StackOrientation.Horizontal
				};
				stack.GestureRecognizers.Add(editTap);
				stack.Children.Add(label);
				stack.Children.Add(deleteImage);

				return new Frame
				{
					Padding = new Thickness(5),
					BackgroundColor = Color.WhiteSmoke,
					BorderColor = Color.LightGray,
					CornerRadius = 5,
					HasShadow = false,
					HorizontalOptions = LayoutOptions.FillAndExpand,
					Content = stack
				};
			});
		}
	}
}
