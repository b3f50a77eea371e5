using System;
using System.Collections.Generic;
using TinyMVVM.Framework;
using Evrelor.ViewModels;
using Evrelor.ViewModels.ViewsDataModels;
using Evrelor.ViewModels.DataModels;
using Xamarin.Forms;
using Xamarin.Forms.Controls;
using Evrelor.Views.General;
using Rg.Plugins.Popup.Extensions;
using TinyMVVM.Framework.Popup;
using Functions = Evrelor.Core.Functions.Interventions.InterventionFunctions;
using DataModel = Evrelor.ViewModels.DataModels.Intervention;
using Evrelor.Utilities.Technique;
using Evrelor.Core.Model.Interventions;
using Evrelor.Controls.InterventionPage;
using Evrelor.ViewModels.Base;
using Evrelor.Core.Model.Drafts;
using Evrelor.Core.Functions.Drafts;
using Evrelor.Core.Utilities.Database;
using Evrelor.Core.Model.FinancialCustomers;
using Evrelor_lib.Model;
using Evrelor.Core.Model.Users.Authentication;
using Evrelor.Console;
using Evrelor.Controls;
using Evrelor.Effects;
using Evrelor.Utilities;

namespace Evrelor.Views.Interventions
{
	public partial class NewInterventionPage : ExtendContentPage
	{
		/// <summary>
		/// Casts on each access, so it throws if the BindingContext is not a
		/// NewInterventionViewModel.
		/// </summary>
		NewInterventionViewModel ViewModel { get { return (NewInterventionViewModel)BindingContext; } }

		public NewInterventionPage() : base(true)
		{
			InitializeComponent();

			ListContainer.TopHeader.Title = "Nouvelle intervention";
			ListContainer.TopHeader.MenuButton.Command = new Command(e => DisplayMenu());

		} 

		public void UpdateProgressBar(double progress)
		{
			ListContainer.TopHeader.Progress = progress;
		}

		#region Upper functions

		void DisplayMenu()
		{
			// The menu is not offered during an upload, so the intervention cannot be cancelled
			// while data is being sent.
			if (!ViewModel.IsUploading)
			{
				MenuPopupPage popup = new MenuPopupPage();
				popup.List.Add("Annuler l'intervention");
				popup.SelectedIndexProperty.PropertyChanged += HandleMenuSelection;
				popup.Title = "Intervention";

				// Fire-and-forget: the popup is not awaited, so the caller returns as soon as the
				// push has been issued.
				Navigation.PushPopupAsync(popup, false);
			}
		}

		private async void HandleMenuSelection(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			var msg = new Message(AlertType.Notification);

			// Only index 0 fills in the question text; any other index still shows the question,
			// with the message's default content.
			if (((MenuPopup)sender).SelectedIndex == 0)
			{
				msg.Cancel = "Annuler";
				msg.Commit = "Confirmer";
				msg.Title = "Souhaitez-vous vraiment annuler cette intervention ?";
				msg.Text = "Cela n'est plus réversible, les données saisies seront définitivement supprimées.";
			}

			await AlertManager.DisplayQuestion(msg, false);

			// Cancel runs only on an explicit confirmation; dismissing or declining keeps the
			// entered data.
			if(msg.Result == true)
			{
				ViewModel.Cancel();
			}

			// The menu popup is closed after the question in every case, whether confirmed or not.
			await Navigation.PopPopupAsync();
		}
		#endregion

		#region Templates

		/// <summary>
		/// The editor fills a fixed 100-unit-high white box, and the box is only visible while
		/// IsShowCommentary is true.
		/// </summary>
		static object LoadDoneCommentTemplate()
		{
			var editor = new BorderedEditor();
			editor.TextColor = Color.FromRgb(35, 62, 119);
			editor.FontSize = 16d;
			editor.HorizontalOptions = LayoutOptions.FillAndExpand;
			// Two-way edits go straight into Intervention.DoneComment on the binding context.
			editor.SetBinding(Editor.TextProperty, "Intervention.DoneComment");
			editor.Keyboard = Keyboard.Chat;
			editor.HeightRequest = 100d;
			editor.VerticalOptions = LayoutOptions.FillAndExpand;
			editor.BackgroundColor = Color.White;
			editor.Effects.Add(new RoundedEffect());

			var layout = new StackLayout();
			layout.SetBinding(VisualElement.IsVisibleProperty, "IsShowCommentary");
			layout.BackgroundColor = Color.White;
			layout.HorizontalOptions = LayoutOptions.FillAndExpand;
			layout.Spacing = 0d;
			layout.Margin = new Thickness(16d, 10d, 16d, 0d);
			layout.HeightRequest = 100d;
			layout.VerticalOptions = LayoutOptions.Start;
			layout.Children.Add(editor);

			return layout;
		}

		#endregion
	}
}
