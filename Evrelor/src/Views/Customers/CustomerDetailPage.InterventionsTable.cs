/*
 * Builds in code a framed, two-column table of interventions for the customer detail page and
 * returns it as a single view. A grey top rule sits above a black-bordered frame holding a blue
 * header row, a horizontal black rule and a repeater of items. The header labels and the repeater
 * both get their values from outside the view tree: the labels through Translate at build time,
 * the repeater through bindings on the page's BindingContext.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Controls;
using Xamarin.Forms.Extensions;
using Evrelor.Helpers;
using Evrelor.Models;
using Syncfusion.DataSource.Extensions;
using Xamarin.Forms.Internals;

namespace Evrelor.Views.Customers
{
	public partial class CustomerDetailPage : ContentPage
	{
		/// <summary>
		/// itemsPath lets the same table show a different list property of the BindingContext; by
		/// default it shows ListIntervention.
		/// </summary>
		private View CreateInterventionsTemplate(string itemsPath = "ListIntervention")
		{
			var container = new StackLayout { Spacing = 0 };

			var topSeparator = new Separator
			{
				BackgroundColor = Color.FromHex("#CCCCCC"),
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.Start
			};
			topSeparator.SetValue(Separator.OrientationProperty, Separator.SeparatorOrientation.Horizontal);
			container.Children.Add(topSeparator);

			var frame = new Frame
			{
				Margin = new Thickness(8, 8, 8, 0),
				Padding = new Thickness(1),
				BorderColor = Color.Black,
				CornerRadius = 0,
				HasShadow = false,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.StartAndExpand
			};

			var content = new StackLayout { Spacing = 0 };

			var header = new Grid
			{
				BackgroundColor = Color.FromHex("#3A66C5"),
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.StartAndExpand
			};
			// Column 0 takes whatever width remains, so with a header W units wide the information
			// label gets W − 81 units.
			header.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			// This 1-unit column exists only to hold the vertical black separator between the two
			// header labels.
			header.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1) });
			header.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(80) });
			header.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

			// Children.Add(view, column, row) places each label in its column; the indices must
			// match the three column definitions above.
			header.Children.Add(CreateHeaderLabel("label_text_infomations"), 0, 0);

			var headerSeparator = new Separator { BackgroundColor = Color.Black };
			headerSeparator.SetValue(Separator.OrientationProperty, Separator.SeparatorOrientation.Vertical);
			header.Children.Add(headerSeparator, 1, 0);

			header.Children.Add(CreateHeaderLabel("label_text_done"), 2, 0);

			content.Children.Add(header);

			var headerBottomSeparator = new Separator
			{
				BackgroundColor = Color.Black,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.StartAndExpand
			};
			headerBottomSeparator.SetValue(Separator.OrientationProperty, Separator.SeparatorOrientation.Horizontal);
			content.Children.Add(headerBottomSeparator);

			var interventions = new RepeaterView
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.StartAndExpand
			};
			// Both bindings are relative to the page's BindingContext, which must expose
			// ViewInterventionCommand and the list named by itemsPath; tapping an item runs the command.
			interventions.SetBinding(RepeaterView.ItemTappedCommandProperty, new Binding("ViewInterventionCommand"));
			interventions.SetBinding(RepeaterView.ItemsSourceProperty, new Binding(itemsPath));
			// The repeater calls CreateInterventionItem once per item to build that item's view.
			interventions.SetValue(RepeaterView.ItemTemplateProperty, new DataTemplate(CreateInterventionItem));
			content.Children.Add(interventions);

			frame.Content = content;
			container.Children.Add(frame);

			return container;
		}

		/// <summary>
		/// The labels are white, so they stay readable on the blue header.
		/// </summary>
		private static Label CreateHeaderLabel(string key)
		{
			return new Label
			{
				FontSize = 14,
				HorizontalOptions = LayoutOptions.Center,
				Text = Translate(key),
				TextColor = Color.White
			};
		}

		private static string Translate(string key)
		{
			var extension = new TranslateExtension();
			extension.SetValue(TranslateExtension.KeyProperty, key);
			// ProvideValue is called directly with no service provider, since this runs in code
			// rather than from XAML.
			return (string)((IMarkupExtension)extension).ProvideValue(null);
		}
	}
}
