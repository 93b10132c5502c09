using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using AndroidX.SlidingPaneLayout.Widget;

namespace SYNOLIO.Mobile.Client.Android.Widgets
{
    /// <summary>
    /// Sliding pane that does not slide on touch, so touches reach the map and lists inside it;
    /// the owner opens and closes it with OpenPane and ClosePane.
    /// </summary>
    public class RestrictedTouchSlidingPane : SlidingPaneLayout
    {
        public RestrictedTouchSlidingPane(Context context) : base(context)
        {
        }

        public RestrictedTouchSlidingPane(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        protected RestrictedTouchSlidingPane(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public override bool OnInterceptTouchEvent(MotionEvent ev)
        {
            return false;
        }

        public override bool OnTouchEvent(MotionEvent ev)
        {
            return false;
        }
    }
}
