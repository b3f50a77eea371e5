/*
 * Builds, in code, the visual tree for one media tile in a data template: a black frame holding
 * either an image or a name placeholder, then a one-line legend and a button. Every bound path
 * except the commands is resolved against the item's own binding context (IsActif and the Media
 * properties). The tap gestures and the button bind to ViewMediaCommand on the binding context of
 * the element named "this", which FindReference locates. FindResource supplies the converter that
 * controls the frame's visibility. Both lookups walk parentValues in order and return the first
 * match, so the earliest entry wins when a name or key appears more than once.
 */
using FFImageLoading.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Extensions;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace Evrelor.Views.Interventions
{
	public partial class InterventionGroupPage : ContentPage
	{
		private sealed partial class MediaItemTemplate
		{
			internal object LoadDataTemplate()
			{
				// The element named "this" is looked up once and shared by all four command
				// bindings; if no name scope knows it, pageReference is null for every one of
				// them.
				object pageReference = FindReference("this");

				Frame frame = new Frame();
				frame.SetValue(Layout.PaddingProperty, new Thickness(2.0));
				frame.SetValue(Frame.BorderColorProperty, Color.Gray);
				frame.SetValue(Frame.CornerRadiusProperty, 3f);
				frame.SetValue(Frame.HasShadowProperty, false);
				frame.SetValue(VisualElement.HeightRequestProperty, 146.0);
				frame.SetValue(View.HorizontalOptionsProperty, LayoutOptions.Center);
				// The tile shows only when IsActif converts to true through the IntToBoolConverter
				// resource; when that key is not found, FindResource returns null and the cast
				// passes null as the converter.
				frame.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsActif", converter: (IValueConverter)FindResource("IntToBoolConverter")));
				frame.SetValue(VisualElement.WidthRequestProperty, 100.0);
				frame.SetValue(VisualElement.BackgroundColorProperty, Color.Black);

				StackLayout stackLayout = new StackLayout();
				stackLayout.SetValue(StackLayout.SpacingProperty, 0.0);

				Grid grid = new Grid();
				grid.SetValue(Grid.ColumnSpacingProperty, 0.0);
				grid.SetValue(Grid.RowSpacingProperty, 0.0);
				grid.SetValue(View.VerticalOptionsProperty, LayoutOptions.FillAndExpand);
				grid.SetValue(View.HorizontalOptionsProperty, LayoutOptions.FillAndExpand);

				CachedImage cachedImage = new CachedImage();
				cachedImage.SetValue(CachedImage.DownsampleToViewSizeProperty, true);
				cachedImage.SetValue(CachedImage.AspectProperty, Aspect.AspectFit);
				cachedImage.SetValue(VisualElement.HeightRequestProperty, 100.0);
				// This image and the white placeholder below are bound to Media.IsImage and
				// Media.IsNotImage respectively, so those two properties decide which one is
				// visible.
				cachedImage.SetBinding(CachedImage.SourceProperty, new Binding("Media.ImageDisplay"));
				cachedImage.SetValue(View.VerticalOptionsProperty, LayoutOptions.FillAndExpand);
				cachedImage.SetValue(VisualElement.WidthRequestProperty, 100.0);
				cachedImage.SetBinding(VisualElement.IsVisibleProperty, new Binding("Media.IsImage"));

				TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
				tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.ViewMediaCommand", source: pageReference));
				// The path "." passes the whole item, not just its Media, as the command
				// parameter, the same as the other three command sources.
				tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
				cachedImage.GestureRecognizers.Add(tapGestureRecognizer);
				grid.Children.Add(cachedImage);
				stackLayout.Children.Add(grid);

				StackLayout stackLayout2 = new StackLayout();
				stackLayout2.SetValue(VisualElement.HeightRequestProperty, 100.0);
				stackLayout2.SetValue(View.VerticalOptionsProperty, LayoutOptions.FillAndExpand);
				stackLayout2.SetValue(VisualElement.WidthRequestProperty, 100.0);
				stackLayout2.SetValue(VisualElement.BackgroundColorProperty, Color.White);
				// The placeholder is 100 by 100 with 20 units of padding at top and bottom, which
				// leaves 60 units for the centred name.
				stackLayout2.SetValue(Layout.PaddingProperty, new Thickness(0.0, 20.0, 0.0, 20.0));
				stackLayout2.SetBinding(VisualElement.IsVisibleProperty, new Binding("Media.IsNotImage"));

				TapGestureRecognizer tapGestureRecognizer2 = new TapGestureRecognizer();
				tapGestureRecognizer2.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.ViewMediaCommand", source: pageReference));
				tapGestureRecognizer2.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
				stackLayout2.GestureRecognizers.Add(tapGestureRecognizer2);

				Label label = new Label();
				label.SetValue(Label.FontAttributesProperty, FontAttributes.Bold);
				label.SetValue(Label.FontSizeProperty, 16.0);
				label.SetValue(View.HorizontalOptionsProperty, LayoutOptions.FillAndExpand);
				label.SetValue(View.VerticalOptionsProperty, LayoutOptions.FillAndExpand);
				label.SetValue(Label.HorizontalTextAlignmentProperty, TextAlignment.Center);
				label.SetValue(Label.VerticalTextAlignmentProperty, TextAlignment.Center);
				label.SetBinding(Label.TextProperty, new Binding("Media.TruncateName"));
				label.SetValue(Label.TextColorProperty, Color.Black);
				stackLayout2.Children.Add(label);
				stackLayout.Children.Add(stackLayout2);

				Label label2 = new Label();
				label2.SetBinding(Label.TextProperty, new Binding("Media.Legend"));
				// The legend is capped to one line within a 16-unit height, and a tap on it raises
				// the same command as the image and button.
				label2.SetValue(Label.MaxLinesProperty, 1);
				label2.SetValue(Label.TextColorProperty, Color.White);
				label2.SetValue(Label.FontSizeProperty, 9.0);
				label2.SetValue(VisualElement.HeightRequestProperty, 16.0);
				label2.SetValue(View.HorizontalOptionsProperty, LayoutOptions.FillAndExpand);
				label2.SetValue(View.VerticalOptionsProperty, LayoutOptions.FillAndExpand);
				label2.SetValue(Label.VerticalTextAlignmentProperty, TextAlignment.Center);
				label2.SetValue(Label.HorizontalTextAlignmentProperty, TextAlignment.Center);

				TapGestureRecognizer tapGestureRecognizer3 = new TapGestureRecognizer();
				tapGestureRecognizer3.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.ViewMediaCommand", source: pageReference));
				tapGestureRecognizer3.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
				label2.GestureRecognizers.Add(tapGestureRecognizer3);
				stackLayout.Children.Add(label2);

				Button button = new Button();
				button.SetValue(Button.PaddingProperty, new Thickness(0.0));
				// With integer arguments Color.FromRgba takes components from 0 to 255, so an
				// alpha of 255 makes this colour fully opaque.
				button.SetValue(VisualElement.BackgroundColorProperty, Color.FromRgba(35, 62, 119, 255));
				button.SetBinding(Button.CommandProperty, new Binding("BindingContext.ViewMediaCommand", source: pageReference));
				button.SetBinding(Button.CommandParameterProperty, new Binding("."));
				button.SetValue(Button.FontAttributesProperty, FontAttributes.None);
				button.SetValue(Button.FontSizeProperty, 16.0);
				button.SetValue(VisualElement.HeightRequestProperty, 30.0);
				button.SetValue(View.HorizontalOptionsProperty, LayoutOptions.FillAndExpand);

				TranslateExtension translateExtension = new TranslateExtension();
				translateExtension.SetValue(TranslateExtension.KeyProperty, "button_media_settings");
				// The translated text is resolved once, at build time, by calling ProvideValue
				// with no service provider; because Text is assigned rather than bound, it does
				// not change afterwards.
				object key = ((IMarkupExtension)translateExtension).ProvideValue(null);
				button.Text = (string)key;
				button.SetValue(Button.TextColorProperty, Color.White);
				button.SetValue(View.VerticalOptionsProperty, LayoutOptions.End);
				stackLayout.Children.Add(button);

				// The stack is set as the frame's content after all of its children have been
				// added, and the frame is returned as the template's root.
				frame.SetValue(ContentView.ContentProperty, stackLayout);
				return frame;
			}

			/// <summary>
			/// Returns the first non-null match from the name scope of any BindableObject in
			/// parentValues, in collection order; entries that are not bindable or have no name
			/// scope are skipped, and null means no match was found.
			/// </summary>
			private object FindReference(string name)
			{
				foreach (object parent in parentValues)
				{
					BindableObject bindable = parent as BindableObject;
					if (bindable == null)
						continue;
					INameScope nameScope = NameScope.GetNameScope(bindable);
					object value = nameScope?.FindByName(name);
					if (value != null)
						return value;
				}
				return null;
			}

			/// <summary>
			/// For each entry, the method first checks a VisualElement's own Resources and then a
			/// ResourceDictionary entry itself. Only after every entry has failed does it try the
			/// Application.Current resources, so a local key shadows an application key of the same
			/// name. Returns null when nothing matches or when there is no current application.
			/// </summary>
			private object FindResource(string key)
			{
				object resource;
				foreach (object parent in parentValues)
				{
					if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out resource))
						return resource;
					if (parent is ResourceDictionary dictionary && dictionary.TryGetValue(key, out resource))
						return resource;
				}
				if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out resource))
					return resource;
				return null;
			}
		}
	}
}
