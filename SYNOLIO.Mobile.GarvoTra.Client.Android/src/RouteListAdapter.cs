/*
 * Builds a row view for one route in a route overview: a collection icon, route number and
 * description, a relative or short date label, item counts, and a notes indicator that also takes
 * clicks. It is not an Android adapter itself; a caller passes the position, the route and any
 * recycled view. Binding also writes to the route, filling empty planned start and end times from
 * the route date.
 */
using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android
{
	public class RouteListAdapter
	{
		private readonly Activity activity;

		public RouteListAdapter(Activity activity)
        {
			this.activity = activity;
		}

		public global::Android.Views.View GetView(int position, RouteEntity route, global::Android.Views.View convertView)
		{
            if (convertView == null)
            {
                convertView = activity.LayoutInflater.Inflate(Resource.Layout.ItemRouteListAllActivities, null);
            }

            var ivLiftIcon = convertView.FindViewById<ImageView>(Resource.Id.IRLAANIImage);
            // Reset to invisible first, so a recycled row does not keep the icon for a
            // non-collection route.
            ivLiftIcon.Visibility = ViewStates.Invisible;

            if (route.IsCollectionRoute)
            {
                ivLiftIcon.SetImageResource(Resource.Drawable.ic_collections);
                ivLiftIcon.Visibility = ViewStates.Visible;
            }

            convertView.FindViewById<TextView>(Resource.Id.IRLAANItvRouteNo).Text = route.RouteNo.HasValue ? route.RouteNo.Value.ToString() : string.Empty;
            
            var tvRouteDescription = convertView.FindViewById<TextView>(Resource.Id.IRLAANItvRouteDesc);
            tvRouteDescription.Text = route.Description;

            string dateString = string.Empty;
            // A planned time whose date is DateTime.MinValue counts as unset and takes the route
            // date.
            if (route.PlannedStartTime.Date == DateTime.MinValue)
            {
                route.PlannedStartTime = route.RouteDate;
            }

            if (route.PlannedEndTime.Date == DateTime.MinValue)
            {
                route.PlannedEndTime = route.RouteDate;
            }

            // A route dated today reads "today", one dated a day earlier reads "yesterday", and
            // one dated a day later reads "tomorrow"; any other date uses the short date. In the
            // tomorrow test, the first check keeps the date above DateTime.MinValue, where
            // AddDays(-1) would throw.
            if (route.RouteDate.Date == DateTime.Today)
            {
                dateString = this.activity.Resources.GetString(Resource.String.today);
            }
            else if (route.RouteDate.Date.AddDays(1) == DateTime.Today)
            {
                dateString = this.activity.Resources.GetString(Resource.String.yesterday);
            }
            else if (route.RouteDate.Date.AddDays(1) > DateTime.MinValue.AddDays(1) && route.RouteDate.Date.AddDays(-1) == DateTime.Today)
            {
                dateString = this.activity.Resources.GetString(Resource.String.tomorrow);
            }
            else
            {
                dateString = route.RouteDate.ToShortDateString();
            }

            convertView.FindViewById<TextView>(Resource.Id.IRLAANItvRouteDate).Text = dateString;
            var textrouteItemsComplete = convertView.FindViewById<TextView>(Resource.Id.IRLAANItvRouteItemsComplete);
            var textrouteItemsTotal = convertView.FindViewById<TextView>(Resource.Id.IRLAANItvRouteItemsTotal);
            // The count views may be absent from the layout, so both must exist before either is
            // filled.
            if (textrouteItemsTotal != null && textrouteItemsComplete != null)
            {
                // Without a TotalItemCount, both fields show the estimated visit count, for
                // example "[12]" twice. Otherwise they show the pending and total counts, which
                // assumes PendingItemsCount is set whenever TotalItemCount is.
                if (!route.TotalItemCount.HasValue)
                {
                    textrouteItemsComplete.Text = "[" + route.EstimatedRouteVisitCount.ToString() + "]";
                    textrouteItemsTotal.Text = "[" + route.EstimatedRouteVisitCount.ToString() + "]";
                }
                else
                {
                    textrouteItemsComplete.Text = "[" + route.PendingItemsCount.Value.ToString() + "]";
                    textrouteItemsTotal.Text = "[" + route.TotalItemCount.Value.ToString() + "]";
                }
            }
            var llDetails = convertView.FindViewById<LinearLayout>(Resource.Id.IRLAANILLSelectRouteItem);
            if (llDetails != null)
            {
                // Tags the route id under a fixed key for the activity's click handler. The
                // as-cast gives a null listener if the activity does not implement
                // View.IOnClickListener.
                llDetails.SetTag(2131362721, route.RouteId);
                llDetails.SetOnClickListener(this.activity as global::Android.Views.View.IOnClickListener);

                var hasNotes =  !string.IsNullOrWhiteSpace(route.Notes);
                // Uses Invisible rather than Gone, so the row keeps its layout when there are no
                // notes.
                llDetails.Visibility = hasNotes ? ViewStates.Visible : ViewStates.Invisible;
            }

            return convertView;
		}
	}
}
