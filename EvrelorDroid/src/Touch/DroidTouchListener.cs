/*
 * Lets a scrolling view nested in another scroll container keep the gesture: the parent is kept
 * from intercepting touches until the gesture ends.
 */
using System;
using Android.Views;
using Android.Widget;

namespace Evrelor.Droid.Touch
{
    public class DroidTouchListener : Java.Lang.Object, View.IOnTouchListener
    {
        // This fixes listview scrolling issue
        public bool OnTouch(View v, MotionEvent e)
        {
            v.Parent?.RequestDisallowInterceptTouchEvent(true);
            if ((e.Action & MotionEventActions.Up) != 0 && (e.ActionMasked & MotionEventActions.Up) != 0)
            {
                v.Parent?.RequestDisallowInterceptTouchEvent(false);
            }

            // Returning false leaves the view's own touch handling in place.
            return false;
        }

    }
}
