using System.Text.RegularExpressions;

namespace Xamarin.Forms.Behaviors
{
    /// <summary>
    /// Keeps an entry's text a number: digits with at most one decimal point ("." or ","); any
    /// other change is undone.
    /// </summary>
    public class NumericValidatorBehavior : Behavior<Entry>
    {
        static readonly Regex Number = new Regex(@"^\d*([.,]\d*)?$");

        protected override void OnAttachedTo(Entry entry)
        {
            base.OnAttachedTo(entry);
            entry.TextChanged += OnTextChanged;
        }

        protected override void OnDetachingFrom(Entry entry)
        {
            entry.TextChanged -= OnTextChanged;
            base.OnDetachingFrom(entry);
        }

        static void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            if (!string.IsNullOrEmpty(e.NewTextValue) && !Number.IsMatch(e.NewTextValue))
            {
                ((Entry)sender).Text = e.OldTextValue;
            }
        }
    }
}
