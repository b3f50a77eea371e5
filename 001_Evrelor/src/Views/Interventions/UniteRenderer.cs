using Evrelor.Models;
using Xamarin.Forms;

namespace Evrelor.Views.Interventions
{
    /// <summary>
    /// One custom field of a form: an entry titled with the field's name that edits the value
    /// shown (UniteDisplay) of the bound UniteLink.
    /// </summary>
    public class UniteRenderer : ContentView
    {
        public static readonly BindableProperty UniteProperty =
            BindableProperty.Create(nameof(Unite), typeof(UniteLink), typeof(UniteRenderer), null, propertyChanged: (b, o, n) => ((UniteRenderer)b).Render());

        public UniteLink Unite
        {
            get => (UniteLink)GetValue(UniteProperty);
            set => SetValue(UniteProperty, value);
        }

        void Render()
        {
            if (Unite == null)
            {
                return;
            }
            var entry = new Entry
            {
                Margin = Unite.MarginChil,
                Placeholder = Unite.UniteTitle,
                FontSize = 16,
                TextColor = Color.FromHex("#233e77"),
                PlaceholderColor = Color.FromHex("#c6c6c6")
            };
            entry.SetBinding(Entry.TextProperty, new Binding(nameof(UniteLink.UniteDisplay), BindingMode.TwoWay, source: Unite));
            Content = entry;
        }
    }
}
