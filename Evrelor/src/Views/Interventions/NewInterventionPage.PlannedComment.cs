/*
 * Builds a data template for a planning-comment card: a white, fixed-height stack holding one
 * bordered, rounded editor. The card's visibility and the editor's text are bound to properties of
 * whatever item becomes the template's binding context.
 */
using Newtonsoft.Json;
using Evrelor.Effects;
using Evrelor.Models;
using Evrelor.Services;
using Plugin.Geolocator;
using TinyMvvm;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Controls;
using Xamarin.Forms.Xaml;
using ZXing.Net.Mobile.Forms;
using System.Net.Http;
using System.Net.Http.Headers;
using Acr.UserDialogs;
using Plugin.Messaging;

namespace Evrelor.Views.Interventions
{
	public partial class NewInterventionPage : ExtendContentPage
	{

		private DataTemplate CreatePlanningCommentTemplate()
		{
			// The factory runs once for each item the template creates, so every item gets its own
			// layout and editor.
			return new DataTemplate(() =>
			{
				var layout = new StackLayout
				{
					BackgroundColor = Color.White,
					HorizontalOptions = LayoutOptions.FillAndExpand,
					Spacing = 0d,
					Margin = new Thickness(16d, 10d, 16d, 0d),
					HeightRequest = 100d,
					VerticalOptions = LayoutOptions.Start
				};
				// The card stays hidden while the item's IsShowCommentary is false.
				layout.SetBinding(VisualElement.IsVisibleProperty, "IsShowCommentary");

				var editor = new BorderedEditor
				{
					TextColor = new Color(0.13725490868091583, 0.24313725531101227, 0.46666666865348816, 1d),
					FontSize = 16d,
					HorizontalOptions = LayoutOptions.FillAndExpand,
					Keyboard = Keyboard.Chat,
					HeightRequest = 100d,
					VerticalOptions = LayoutOptions.FillAndExpand,
					BackgroundColor = Color.White
				};
				// Editor text binds two-way by default, so typed text is written back to the
				// item's Intervention.PlanningComment.
				editor.SetBinding(Editor.TextProperty, "Intervention.PlanningComment");
				editor.Effects.Add(new RoundedEffect());

				layout.Children.Add(editor);
				return layout;
			});
		}
	}
}
