/*
 * Extends LinearLayoutManager only to guard its layout pass: OnLayoutChildren runs the base
 * layout, and an exception from it goes no further, so the layout call still returns normally to
 * RecyclerView.
 */
using System;
using Android.Content;
using Android.Util;
using AndroidX.RecyclerView.Widget;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Widgets.RecyclerView
{
    public class ExtendedLinearLayoutManager : LinearLayoutManager
    {
        /// <summary>
        /// This JNI constructor is used when the runtime wraps an existing Java object, and the
        /// Java-to-.NET binding needs it.
        /// </summary>
        protected ExtendedLinearLayoutManager(global::System.IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer)
            : base(javaReference, transfer) { }

        public ExtendedLinearLayoutManager (Context context)
            : base(context){ }

        public ExtendedLinearLayoutManager (Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes)
            : base(context, attrs, defStyleAttr, defStyleRes){ }

        public ExtendedLinearLayoutManager (Context context, int orientation, bool reverseLayout)
            : base(context, orientation, reverseLayout){ }

        /// <summary>
        /// Catches every exception type, so a caller cannot tell whether the layout pass finished.
        /// </summary>
        public override void OnLayoutChildren(AndroidX.RecyclerView.Widget.RecyclerView.Recycler recycler, AndroidX.RecyclerView.Widget.RecyclerView.State state)
        {
            try
            {
                base.OnLayoutChildren(recycler, state);
            }
            catch (Exception)
            {
                // suck in any exceptions and throw away
            }
        }
    }
}
