/*
 * Carries the list scroll state, fixed at construction, to handlers of a scroll-state-changed
 * event.
 */
using Android.Widget;
using System;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Adapter.RecyclerView
{
    public class RecyclerViewScrollStateChangedEventArgs : EventArgs
    {
        public ScrollState ScrollState { get; }

        public RecyclerViewScrollStateChangedEventArgs(ScrollState scrollState)
        {
            ScrollState = scrollState;
        }
    }
}
