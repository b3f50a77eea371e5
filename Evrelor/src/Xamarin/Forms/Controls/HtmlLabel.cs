/*
 * Label that can raise navigation events. SendNavigating and SendNavigated invoke Navigating and
 * Navigated with the given arguments, and do nothing when no handler is attached.
 */
using System;
using System.Runtime.CompilerServices;

namespace Xamarin.Forms.Controls
{
    public class HtmlLabel : Label
    {

        /// <summary>
        /// A null view is ignored instead of throwing.
        /// </summary>
        public static void SetMaxLines(BindableObject view, int value)
        {
            if (view == null)
                return;

            view.SetValue(MaxLinesProperty, value);
        }


        public event EventHandler<WebNavigatingEventArgs> Navigating;

        public event EventHandler<WebNavigatingEventArgs> Navigated;

        public void SendNavigating(WebNavigatingEventArgs args)
        {
            Navigating?.Invoke(this, args);
        }

        public void SendNavigated(WebNavigatingEventArgs args)
        {
            Navigated?.Invoke(this, args);
        }
    }
}
