/*
 * Recolours the cell's root View from two bindable properties. A change to IsSelected or to
 * SelectedBackgroundColor repaints the cell, and so does each appearance, which covers a View that
 * was set after those properties.
 */
namespace Xamarin.Forms.Controls
{
    /// <summary>
    /// A list row that shows SelectedBackgroundColor while IsSelected.
    /// </summary>
    public class ExtendedViewCell : ViewCell
    {
        public static readonly BindableProperty IsSelectedProperty = BindableProperty.Create(nameof(IsSelected), typeof(bool), typeof(ExtendedViewCell), false,
            propertyChanged: (b, o, n) => ((ExtendedViewCell)b).Paint());

        public static readonly BindableProperty SelectedBackgroundColorProperty = BindableProperty.Create(nameof(SelectedBackgroundColor), typeof(Color), typeof(ExtendedViewCell), Color.Default,
            propertyChanged: (b, o, n) => ((ExtendedViewCell)b).Paint());

        public bool IsSelected
        {
            get => (bool)GetValue(IsSelectedProperty);
            set => SetValue(IsSelectedProperty, value);
        }

        public Color SelectedBackgroundColor
        {
            get => (Color)GetValue(SelectedBackgroundColorProperty);
            set => SetValue(SelectedBackgroundColorProperty, value);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            Paint();
        }

        void Paint()
        {
            // A cell with no View yet is skipped; OnAppearing paints it later.
            if (View != null)
            {
                // An unselected row returns to Color.Default, which replaces any background the
                // View itself had set.
                View.BackgroundColor = IsSelected ? SelectedBackgroundColor : Color.Default;
            }
        }
    }
}
