// Stand-in for Android.Views (View, its parent, touches) and Android.Widget.EditText, and for
// Android.Provider.Settings.Secure: only the members Evrelor calls.
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Android.Content;
using Android.Graphics.Drawables;

namespace Android.Views
{
    /// <summary>A native view: its background and padding (in pixels) as a renderer sets them.</summary>
    public class View : Java.Lang.Object
    {
        public View(Context context)
        {
            Context = context;
        }

        public Context Context { get; }

        public IViewParent Parent { get; internal set; }

        public Drawable Background { get; private set; }

        public int PaddingLeft { get; private set; }
        public int PaddingTop { get; private set; }
        public int PaddingRight { get; private set; }
        public int PaddingBottom { get; private set; }

        public void SetBackground(Drawable background) => Background = background;

        public void SetPadding(int left, int top, int right, int bottom)
        {
            PaddingLeft = left;
            PaddingTop = top;
            PaddingRight = right;
            PaddingBottom = bottom;
        }

        public interface IOnTouchListener
        {
            bool OnTouch(View v, MotionEvent e);
        }
    }

    public interface IViewParent
    {
        void RequestDisallowInterceptTouchEvent(bool disallowIntercept);
    }

    public enum MotionEventActions
    {
        Down = 0,
        Up = 1,
        Move = 2,
        Cancel = 3,
        Outside = 4,
        PointerDown = 5,
        PointerUp = 6,
        Mask = 255,
    }

    /// <summary>A touch; Action carries the pointer index bits, ActionMasked only the action.</summary>
    public sealed class MotionEvent : Java.Lang.Object
    {
        public MotionEvent(MotionEventActions action)
        {
            Action = action;
        }

        public MotionEventActions Action { get; }

        public MotionEventActions ActionMasked => Action & MotionEventActions.Mask;
    }
}

namespace Android.Widget
{
    /// <summary>The native text field behind an Entry (its renderer's Control); 12 px default padding.</summary>
    public class EditText : Android.Views.View
    {
        public EditText(Context context)
            : base(context)
        {
            SetPadding(12, 12, 12, 12);
        }
    }
}

namespace Android.Provider
{
    public static class Settings
    {
        public static class Secure
        {
            public const string AndroidId = "android_id";

            /// <summary>android_id: 16 hex digits, the same for one install (data folder), as for one app signing key and user.</summary>
            public static string GetString(ContentResolver resolver, string name)
            {
                if (name != AndroidId)
                {
                    return null;
                }
                using (var sha = SHA256.Create())
                {
                    var folder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                    return string.Concat(sha.ComputeHash(Encoding.UTF8.GetBytes("android_id:" + folder)).Take(8).Select(b => b.ToString("x2")));
                }
            }
        }
    }
}
