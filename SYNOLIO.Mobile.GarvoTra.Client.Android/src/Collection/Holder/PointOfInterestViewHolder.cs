/*
 * Holds the name, distance and navigate-button views of one point-of-interest row in a
 * RecyclerView, and reports navigate taps to a callback by row position.
 */
using System;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Collection.Holder
{
    using View = global::Android.Views.View;

    public class PointOfInterestViewHolder : RecyclerView.ViewHolder
    {
        public LinearLayout NavigateButton;
        public TextView Name;
        public TextView Distance;

        public PointOfInterestViewHolder(View poiLayout, Action<int> listener) : base(poiLayout)
        {
            Name = poiLayout.FindViewById<TextView>(Resource.Id.pointOfInterestListItem_nameView);
            Distance = poiLayout.FindViewById<TextView>(Resource.Id.pointOfInterestListItem_distanceView);
            NavigateButton = poiLayout.FindViewById<LinearLayout>(Resource.Id.pointOfInterestListItem_navigateButton);

            // LayoutPosition is read when the tap happens, not at construction, so a recycled
            // holder reports the row it currently shows.
            NavigateButton.Click += (s, e) => listener(LayoutPosition);
        }
    }
}
