/*
 * InitAsync reads the categories from an embedded JSON resource and only then creates
 * NavigateToDetailCommand, so the command is null until init has run. A tapped category is routed
 * by its Name: two names open dedicated screens, and any other category opens
 * SettingDetailViewModel, which reads the category back under the "Category" key.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Input;
using Evrelor.Models;
using Evrelor.Views.SystemSettings;
using Newtonsoft.Json;
using TinyMVVM;

namespace Evrelor.ViewModels.SystemSettings
{
    /// <summary>
    /// The settings' categories (AppResources/DefaultSettings.json), menu ordering and the support
    /// team's page.
    /// </summary>
    public class SettingsViewModel : TinyViewModel
    {
        public List<DefaultSetting> ListSetting { get; set; }

        public ICommand NavigateToDetailCommand { get; set; }

        public override void InitAsync(NavigationParameters parameters)
        {
            base.InitAsync(parameters);
            // The manifest name is the assembly's default namespace plus the file name. If no
            // resource has that name, the stream is null and the StreamReader constructor throws.
            using (var stream = typeof(SettingsViewModel).Assembly.GetManifestResourceStream("Evrelor.DefaultSettings.json"))
            using (var reader = new StreamReader(stream))
            {
                ListSetting = JsonConvert.DeserializeObject<List<DefaultSetting>>(reader.ReadToEnd());
            }
            NavigateToDetailCommand = new AwaitCommand<DefaultSetting>(NavigateToDetail);
        }

        async void NavigateToDetail(DefaultSetting category, TaskCompletionSource<bool> tcs)
        {
            try
            {
                // A null category fails both name checks and the last check, so nothing is opened.
                if (category?.Name == "MENU_ORDERING")
                {
                    await CoreMethods.PushPage(new MenuOrderingPage { Title = category.Detail });
                }
                else if (category?.Name == "CATEGORY_SUPPORT_TEAM")
                {
                    await CoreMethods.PushViewModel<SupportTeamViewModel>(false);
                }
                else if (category != null)
                {
                    // This key must stay identical to the one that SettingDetailViewModel reads in
                    // its InitAsync.
                    await CoreMethods.PushViewModel<SettingDetailViewModel>(new NavigationParameters { { "Category", category } });
                }
            }
            finally
            {
                // Completing in finally releases the command even when navigation throws, and
                // TrySetResult does nothing if the source is already completed.
                tcs.TrySetResult(true);
            }
        }
    }
}
