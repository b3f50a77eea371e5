// Stand-in for Messier16.Forms.Controls (not served here): only the members Evrelor calls. The rating
// bar is a Xamarin.Forms view that keeps the number of stars chosen; the launcher's screen shows it
// and sets it with `set`.
using Xamarin.Forms;

namespace Messier16.Forms.Controls
{
    /// <summary>A row of <see cref="MaxRating"/> stars, the first <see cref="Rating"/> of them filled.</summary>
    public class RatingBar : View
    {
        public static readonly BindableProperty RatingProperty = BindableProperty.Create(
            nameof(Rating), typeof(int), typeof(RatingBar), 0);

        public static readonly BindableProperty MaxRatingProperty = BindableProperty.Create(
            nameof(MaxRating), typeof(int), typeof(RatingBar), 5);

        public static readonly BindableProperty ImageProperty = BindableProperty.Create(
            nameof(Image), typeof(ImageSource), typeof(RatingBar), null);

        public static readonly BindableProperty FilledImageProperty = BindableProperty.Create(
            nameof(FilledImage), typeof(ImageSource), typeof(RatingBar), null);

        public static readonly BindableProperty FillColorProperty = BindableProperty.Create(
            nameof(FillColor), typeof(Color), typeof(RatingBar), Color.Default);

        /// <summary>The number of filled stars (0: not rated yet); a change raises PropertyChanged("Rating").</summary>
        public int Rating
        {
            get => (int)GetValue(RatingProperty);
            set => SetValue(RatingProperty, value);
        }

        public int MaxRating
        {
            get => (int)GetValue(MaxRatingProperty);
            set => SetValue(MaxRatingProperty, value);
        }

        /// <summary>The image of an empty star.</summary>
        public ImageSource Image
        {
            get => (ImageSource)GetValue(ImageProperty);
            set => SetValue(ImageProperty, value);
        }

        /// <summary>The image of a filled star.</summary>
        public ImageSource FilledImage
        {
            get => (ImageSource)GetValue(FilledImageProperty);
            set => SetValue(FilledImageProperty, value);
        }

        /// <summary>The tint of the filled stars.</summary>
        public Color FillColor
        {
            get => (Color)GetValue(FillColorProperty);
            set => SetValue(FillColorProperty, value);
        }
    }
}
