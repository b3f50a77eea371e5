/*
 * Builds the equipment part of the new-issue page in code. It creates a bound list of linked
 * equipment with a tappable add button below it, both inside a container whose visibility is
 * bound. The finished layout is returned as the root. All data and actions come from bindings on
 * the inherited binding context, so the section keeps no state of its own.
 */
using Xamarin.Forms;
using Xamarin.Forms.Controls;
using Xamarin.Forms.Xaml;

namespace Evrelor.Views.Issues
{
	public partial class NewIssuePage : Xamarin.Forms.Controls.ExtendContentPage
	{
		private object CreateEquipmentSection()
		{
			var equipmentList = new ExtendedStackLayout
			{
				BackgroundColor = Color.Transparent,
				HorizontalOptions = LayoutOptions.FillAndExpand
			};
			// The list renders one item per entry in Issue.LinkIssueEquipments, each built by
			// CreateEquipmentTemplate.
			equipmentList.SetBinding(ExtendedStackLayout.ItemsSourceProperty, "Issue.LinkIssueEquipments");
			// Zero spacing makes the items sit flush; any gaps come from the item template.
			equipmentList.SetValue(StackLayout.SpacingProperty, 0d);
			equipmentList.SetValue(ExtendedStackLayout.ItemTemplateProperty, CreateEquipmentTemplate());

			// The recognizer is attached to the frame, not the label, so a tap anywhere inside the
			// bordered box runs AddEquipmentCommand.
			var addEquipmentTap = new TapGestureRecognizer();
			addEquipmentTap.SetBinding(TapGestureRecognizer.CommandProperty, "AddEquipmentCommand");

			var addEquipmentLabel = new Label
			{
				FontAttributes = FontAttributes.Bold,
				FontSize = 16,
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				TextColor = Color.FromRgb(35, 62, 119),
				VerticalOptions = LayoutOptions.Center
			};
			addEquipmentLabel.SetBinding(Label.TextProperty, "LabelTextAddEquipment");

			var addEquipmentContent = new StackLayout
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Orientation = StackOrientation.Horizontal,
				Spacing = 0
			};
			addEquipmentContent.Children.Add(addEquipmentLabel);

			// The top margin of 8 is the only gap between the last list item and the add button.
			var addEquipmentFrame = new Frame
			{
				Margin = new Thickness(0, 8, 0, 0),
				Padding = new Thickness(10),
				BackgroundColor = Color.White,
				BorderColor = Color.FromRgb(198, 198, 198),
				CornerRadius = 5f,
				HasShadow = false,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.Center
			};
			addEquipmentFrame.GestureRecognizers.Add(addEquipmentTap);
			addEquipmentFrame.Content = addEquipmentContent;

			var equipmentContainer = new StackLayout
			{
				Margin = new Thickness(16, 2, 16, 0),
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Spacing = 0,
				VerticalOptions = LayoutOptions.Start
			};
			// This one binding hides or shows both the list and the add button together.
			equipmentContainer.SetBinding(VisualElement.IsVisibleProperty, "IsShowEquipment");
			equipmentContainer.Children.Add(equipmentList);
			equipmentContainer.Children.Add(addEquipmentFrame);

			var root = new StackLayout
			{
				BackgroundColor = Color.White,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Spacing = 0,
				VerticalOptions = LayoutOptions.Start
			};
			root.Children.Add(equipmentContainer);
			return root;
		}
	}
}
