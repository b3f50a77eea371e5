/*
 * Builds the row template for the speaker list on the new intervention page. Each row is a
 * bordered frame with the speaker's name and a delete button. The name and visibility bind to the
 * list item. The delete button's bindings use the page as their source, so they reach the page's
 * view model.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Controls;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using FFImageLoading.Forms;

using Acr.UserDialogs;
using NativeMedia;
using Syncfusion.SfPdfViewer.XForms;
using TinyMVVM;

using Evrelor.Models;
using Evrelor.Helpers;
using Evrelor.Services;

namespace Evrelor.Views.Interventions
{
	public partial class NewInterventionPage : ExtendContentPage
	{
		private DataTemplate CreateSpeakerTemplate()
		{
			// The factory lambda runs for each created row, so every item gets its own frame,
			// label and button.
			return new DataTemplate(() =>
			{
				var frame = new Frame
				{
					Margin = new Thickness(0, 8, 0, 0),
					Padding = new Thickness(5),
					BackgroundColor = Color.White,
					BorderColor = Color.FromHex("#C6C6C6"),
					CornerRadius = 5,
					HasShadow = false,
					HorizontalOptions = LayoutOptions.FillAndExpand
				};
				// IsActif is converted through the page's IntToBoolConverter resource, so a row's
				// visibility follows that value.
				frame.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsActif", converter: FindConverter("IntToBoolConverter")));

				var layout = new StackLayout
				{
					HorizontalOptions = LayoutOptions.FillAndExpand,
					Orientation = StackOrientation.Horizontal
				};

				var nameSpan = new Span();
				nameSpan.SetBinding(Span.TextProperty, "FullNameDisplay");

				var nameLabel = new Label
				{
					FontSize = 16,
					HorizontalOptions = LayoutOptions.CenterAndExpand,
					TextColor = Color.FromHex("#233E77"),
					VerticalOptions = LayoutOptions.Center,
					FormattedText = new FormattedString { Spans = { nameSpan } }
				};
				layout.Children.Add(nameLabel);

				var deleteButton = new ImageButton
				{
					Padding = new Thickness(4),
					BackgroundColor = Color.Transparent,
					HeightRequest = 25,
					WidthRequest = 25,
					HorizontalOptions = LayoutOptions.End,
					VerticalOptions = LayoutOptions.Center,
					Source = "ico_cross_close"
				};
				// With source set to this, the path resolves on the page, so BindingContext
				// reaches the page's view model rather than the row's speaker item.
				deleteButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("BindingContext.CanEditDeleteUser", source: this));
				deleteButton.SetBinding(ImageButton.CommandProperty, new Binding("BindingContext.DeleteSpeakerCommand", source: this));
				// The path "." binds the row's own item, so the command receives the speaker to
				// delete.
				deleteButton.SetBinding(ImageButton.CommandParameterProperty, ".");
				layout.Children.Add(deleteButton);

				frame.Content = layout;
				return frame;
			});
		}
	}
}
