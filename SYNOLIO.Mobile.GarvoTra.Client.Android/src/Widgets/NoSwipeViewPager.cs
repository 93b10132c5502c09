using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using AndroidX.ViewPager.Widget;

namespace SYNOLIO.Mobile.Client.Android.Widgets
{
    /// <summary>
    /// View pager whose pages change only through CurrentItem / SetCurrentItem, never by a swipe,
    /// so each move passes the owner's page checks.
    /// </summary>
    public class NoSwipeViewPager : ViewPager
    {
        public NoSwipeViewPager(Context context) : base(context)
        {
        }

        public NoSwipeViewPager(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        protected NoSwipeViewPager(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public override bool OnInterceptTouchEvent(MotionEvent ev)
        {
            return false;
        }

        public override bool OnTouchEvent(MotionEvent e)
        {
            return false;
        }
    }
}
