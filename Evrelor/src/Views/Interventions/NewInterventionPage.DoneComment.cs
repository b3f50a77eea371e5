/*
 * Builds in code a white panel holding a multi-line editor for the intervention's done comment,
 * which the binding context shows or hides.
 */
using Evrelor.Effects;
using Xamarin.Forms;
using Xamarin.Forms.Controls;

namespace Evrelor.Views.Interventions
{
	public partial class NewInterventionPage : ExtendContentPage
	{
		/// <summary>
		/// Each call returns a new view tree, with its data coming only from bindings that resolve
		/// against the binding context it inherits.
		/// </summary>
		static object LoadDoneCommentTemplate()
		{
			var editor = new BorderedEditor();
			editor.TextColor = Color.FromRgb(35, 62, 119);
			editor.FontSize = 16d;
			editor.HorizontalOptions = LayoutOptions.FillAndExpand;
			// Editor text binds two-way by default, so typing writes back to
			// Intervention.DoneComment.
			editor.SetBinding(Editor.TextProperty, "Intervention.DoneComment");
			editor.Keyboard = Keyboard.Chat;
			editor.HeightRequest = 100d;
			editor.VerticalOptions = LayoutOptions.FillAndExpand;
			editor.BackgroundColor = Color.White;
			editor.Effects.Add(new RoundedEffect());

			var layout = new StackLayout();
			// Hiding this layout also hides the editor inside it.
			layout.SetBinding(VisualElement.IsVisibleProperty, "IsShowCommentary");
			layout.BackgroundColor = Color.White;
			layout.HorizontalOptions = LayoutOptions.FillAndExpand;
			layout.Spacing = 0d;
			layout.Margin = new Thickness(16d, 10d, 16d, 0d);
			// Same height as the editor.
			layout.HeightRequest = 100d;
			layout.VerticalOptions = LayoutOptions.Start;
			layout.Children.Add(editor);

			return layout;
		}
	}
}
