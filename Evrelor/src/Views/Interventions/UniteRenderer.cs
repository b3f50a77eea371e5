using System.Linq;
using Evrelor.Models;
using Xamarin.Forms;

namespace Evrelor.Views.Interventions
{
    /// <summary>
    /// Edits one custom field value (a UniteLink with its Unite), the editing sibling of
    /// TableOrTextRenderer: a picker of the field's choices when it has some (the choice's server
    /// id goes to UniteValue, its text to UniteDisplay), else an entry whose text goes to both.
    /// </summary>
    public class UniteRenderer : ContentView
    {
        public static readonly BindableProperty UniteProperty = BindableProperty.Create(nameof(Unite), typeof(UniteLink), typeof(UniteRenderer), null,
            propertyChanged: (b, o, n) => ((UniteRenderer)b).Render());

        public UniteLink Unite
        {
            get => (UniteLink)GetValue(UniteProperty);
            set => SetValue(UniteProperty, value);
        }

        void Render()
        {
            var link = Unite;
            if (link == null)
            {
                Content = null;
                return;
            }
            var items = App.LocalDb.Table<UniteItem>().Where(i => i.UserId == link.UserId && i.UniteServerId == link.FkUniteServerId && i.IsActif == 1).ToList()
                .OrderBy(i => i.Position).ToList();
            if (items.Count > 0)
            {
                var picker = new Picker { Title = link.UniteTitle, ItemsSource = items, ItemDisplayBinding = new Binding(nameof(UniteItem.Value)), TextColor = Color.Black };
                picker.SelectedItem = items.FirstOrDefault(i => i.ServerId.ToString() == link.UniteValue);
                picker.SelectedIndexChanged += (s, e) =>
                {
                    var item = picker.SelectedItem as UniteItem;
                    link.UniteValue = item?.ServerId.ToString();
                    link.UniteDisplay = item?.Value;
                };
                Content = picker;
                return;
            }
            var entry = new Entry { Placeholder = link.UniteTitle, Text = link.UniteDisplay, TextColor = Color.Black };
            entry.TextChanged += (s, e) => link.UniteValue = link.UniteDisplay = e.NewTextValue;
            Content = entry;
        }
    }
}
