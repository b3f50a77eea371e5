// Stand-in for the renderer side of Xamarin.Forms' Android platform (ExportRendererAttribute,
// EntryRenderer, ElementChangedEventArgs, ColorExtensions): a renderer the app exports for a view is
// registered by Forms.Init and made by the screen for each such view, with its native Control.
using System;
using Android.Content;
using Android.Widget;

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target)
            : base(handler, target)
        {
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement OldElement { get; }

        public TElement NewElement { get; }
    }

    public static class ColorExtensions
    {
        public static global::Android.Graphics.Color ToAndroid(this Color self)
        {
            return new global::Android.Graphics.Color((byte)(byte.MaxValue * self.R), (byte)(byte.MaxValue * self.G), (byte)(byte.MaxValue * self.B), (byte)(byte.MaxValue * self.A));
        }
    }

    /// <summary>The renderer of an Entry: its native EditText is the Control.</summary>
    public class EntryRenderer : Java.Lang.Object
    {
        [Obsolete("This constructor is obsolete as of version 2.5. Please use EntryRenderer(Context) instead.")]
        public EntryRenderer()
            : this(Forms.Context)
        {
        }

        public EntryRenderer(Context context)
        {
            Context = context;
        }

        public Context Context { get; }

        public Entry Element { get; private set; }

        public EditText Control { get; private set; }

        public void SetElement(VisualElement element)
        {
            var old = Element;
            Element = (Entry)element;
            if (Control == null)
            {
                Control = new EditText(Context);
            }
            OnElementChanged(new ElementChangedEventArgs<Entry>(old, Element));
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
        }
    }
}
