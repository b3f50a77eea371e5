using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Evrelor.Constants;
using Evrelor.Models;
using TinyMVVM;
using Xamarin.Forms;

namespace Evrelor.ViewModels.SystemSettings
{
    /// <summary>
    /// The settings of one category. A changed one is stored as the signed-in user's Setting row
    /// and sent as SETTINGS_CHANGED, so the menu and the screens follow it.
    /// </summary>
    public class SettingDetailViewModel : TinyViewModel
    {
        public ObservableCollection<Setting> ListSetting { get; } = new ObservableCollection<Setting>();

        public override void InitAsync(NavigationParameters parameters)
        {
            base.InitAsync(parameters);
            var category = parameters?.GetValue<DefaultSetting>("Category");
            Title = category?.Detail;
            var userId = Settings.CurrentUser.Id;
            var rows = App.LocalDb.Table<Setting>().Where(s => s.UserId == userId).ToList().OrderBy(s => s.ServerId).ToList();
            foreach (var item in (category?.Items ?? new Dictionary<string, LocalSetting>()).OrderBy(i => i.Value.Order))
            {
                // The user's row (the server's one wins, as in AppSettings), else the default.
                var setting = rows.LastOrDefault(s => s.Name == item.Key)
                    ?? new Setting { Id = Guid.NewGuid(), UserId = userId, Name = item.Key, Value = item.Value.DefaultValue };
                setting.PropertyChanged += (sender, e) => Save((Setting)sender);
                ListSetting.Add(setting);
            }
        }

        void Save(Setting setting)
        {
            App.LocalDb.InsertOrReplace(setting);
            AppSettings.ReloadSetting();
            MessagingCenter.Send(this, MessageKey.SETTINGS_CHANGED);
        }
    }
}
