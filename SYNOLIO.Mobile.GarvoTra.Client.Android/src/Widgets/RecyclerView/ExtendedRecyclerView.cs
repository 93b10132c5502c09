/*
 * Adds a .NET event to RecyclerView that fires after each scroll-state change and carries the raw
 * Android state as a ScrollState value. The base handler runs first, so the view's own handling is
 * done before subscribers see the change.
 */
using Android.Content;
using Android.Util;
using Android.Widget;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Adapter.RecyclerView;
using AndroidX.RecyclerView.Widget;
using System;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Widgets.RecyclerView
{
    public class ExtendedRecyclerView : AndroidX.RecyclerView.Widget.RecyclerView
    {
        protected ExtendedRecyclerView(global::System.IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer)
            : base(javaReference, transfer) { }

        public ExtendedRecyclerView (Context context)
            : base(context){ }

        public ExtendedRecyclerView (Context context, IAttributeSet attrs)
            : base(context, attrs){ }

        public ExtendedRecyclerView (Context context, IAttributeSet attrs, int defStyleAttr)
            : base(context, attrs, defStyleAttr){ }

        /// <summary>
        /// Raised only from OnScrollStateChanged; with no subscribers, the null-conditional call
        /// skips it.
        /// </summary>
        public event EventHandler<RecyclerViewScrollStateChangedEventArgs> ScrollStateChanged;

        public override void OnScrollStateChanged(int state)
        {
            base.OnScrollStateChanged(state);

            // The int is cast directly, so a state value that ScrollState does not define still
            // passes through as an unnamed enum value.
            ScrollStateChanged?.Invoke(this, new RecyclerViewScrollStateChangedEventArgs((ScrollState)state));
        }
    }
}
