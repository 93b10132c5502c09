/*
 * Binds a list of points of interest to a RecyclerView, showing each description with its distance
 * in km. It reports a tap as that item's PointOfInterestId through ItemClick, and SetData replaces
 * the whole list and redraws every row.
 */
using System;
using System.Collections.Generic;
using Android.Runtime;
using Android.Views;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Collection.Holder;
using SYNOLIO.Mobile.GarvoTra.Entity;
using AndroidX.RecyclerView.Widget;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Collection.Adapter
{
    using View = global::Android.Views.View;

	public class PointOfInterestAdapter : RecyclerView.Adapter
	{
		List<PointOfInterestEntity> pointsOfInterest = new List<PointOfInterestEntity>();

		public event EventHandler<int> ItemClick;

		public void SetData(List<PointOfInterestEntity> pointsOfInterest)
		{
			// Copies into the adapter's own list, so later changes to the caller's list are not
			// seen until SetData is called again.
			this.pointsOfInterest.Clear();
			this.pointsOfInterest.AddRange(pointsOfInterest);
			NotifyDataSetChanged();
		}

		public override int ItemCount
		{
			get { return pointsOfInterest.Count; }
		}

		void OnClick(int position)
		{
			// Turns the row position into the entity id, so listeners receive the id rather than
			// the position.
			if (ItemClick != null)
				ItemClick(this, pointsOfInterest[position].PointOfInterestId);
		}

		public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
		{
			var viewHolder = holder as PointOfInterestViewHolder;
			var pointOfInterest = pointsOfInterest[position];

			viewHolder.Name.Text = pointOfInterest.Description;
			viewHolder.Distance.Text = $"{pointOfInterest.DistanceFromPosition} km";
		}

		public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
		{
			View view = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.itempointofinterest, parent, false);
			// Passes OnClick to the holder, which is how row taps reach ItemClick.
			return new PointOfInterestViewHolder(view, OnClick);
		}
	}
}
