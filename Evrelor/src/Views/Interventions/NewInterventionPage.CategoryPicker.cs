/*
 * Builds the category picker for the new-intervention page in code. The picker is styled and takes
 * a translated title. Its visibility, item list, selected index and selection command all bind to
 * paths on its binding context. FollowingDataTemplate only holds the page and parent values here.
 */
using Evrelor.Effects;
using Xamarin.Forms;
using Xamarin.Forms.Controls;
using Xamarin.Forms.Extensions;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace Evrelor.Views.Interventions
{
	public partial class NewInterventionPage : ExtendContentPage
	{
		private sealed class CategoryPickerTemplate
		{
			internal object[] parentValues;
			internal NewInterventionPage root;

			/// <summary>
			/// Each call returns a new, separate picker, so every use of the template gets its own
			/// control. The parentValues and root fields are not read.
			/// </summary>
			internal object LoadDataTemplate ()
			{
				var extendedPicker = new ExtendedPicker ();
				var nameScope = new NameScope ();
				// The picker gets its own name scope, so names registered under it stay apart from
				// the page's scope.
				NameScope.SetNameScope (extendedPicker, nameScope);
				extendedPicker.SetValue (ExtendedPicker.RightImageProperty, "ico_arrow_down");
				extendedPicker.SetValue (ExtendedPicker.BorderColorProperty, Color.FromRgba (198, 198, 198, 255));
				extendedPicker.SetValue (VisualElement.HeightRequestProperty, 40.0);
				extendedPicker.SetValue (VisualElement.MinimumHeightRequestProperty, 40.0);
				extendedPicker.SetBinding (VisualElement.IsVisibleProperty, new Binding ("IsShowInterventionCategory"));

				var titleTranslation = new TranslateExtension ();
				titleTranslation.SetValue (TranslateExtension.KeyProperty, "picker_title_select");
				// ProvideValue gets a null service provider, and its result is cast to string for
				// the title.
				extendedPicker.Title = (string)((IMarkupExtension)titleTranslation).ProvideValue (null);

				extendedPicker.SetValue (View.MarginProperty, new Thickness (16, 10, 16, 0));
				extendedPicker.SetValue (Picker.TitleColorProperty, Color.FromRgba (198, 198, 198, 255));
				extendedPicker.SetBinding (ExtendedPicker.CommandProperty, new Binding ("CategorySelectedCommand"));
				extendedPicker.SetValue (Picker.FontSizeProperty, 16.0);
				extendedPicker.SetValue (View.HorizontalOptionsProperty, LayoutOptions.FillAndExpand);
				extendedPicker.ItemDisplayBinding = new Binding ("Title");
				extendedPicker.SetBinding (Picker.ItemsSourceProperty, new Binding ("ListCategory"));
				// SelectedCategory binds to SelectedIndex, so it holds a position in ListCategory,
				// such as 0 for the first entry, not a category object.
				extendedPicker.SetBinding (Picker.SelectedIndexProperty, new Binding ("SelectedCategory"));
				extendedPicker.SetValue (Picker.TextColorProperty, Color.FromRgba (35, 62, 119, 255));
				extendedPicker.SetValue (View.VerticalOptionsProperty, LayoutOptions.Start);
				extendedPicker.Effects.Add (new RoundedEffect ());
				return extendedPicker;
			}
		}

		private sealed partial class FollowingDataTemplate
		{
			internal object[] parentValues;
			internal NewInterventionPage root;
		}
	}
}
