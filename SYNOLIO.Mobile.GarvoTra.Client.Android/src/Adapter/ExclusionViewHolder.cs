/*
 * Holds the six text views of one route exclusion row. They are looked up once when the holder is
 * created, so RouteExclusionListAdapter's binding sets text and visibility without searching the
 * row again. The properties are read-only, so a holder stays tied to the view it was built from.
 */
using Android.Graphics;
using Android.Views;
using Android.Widget;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Adapter
{
    using View = global::Android.Views.View;
    public class ExclusionViewHolder : AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder
    {
        public TextView CustomerName { get; }
        public TextView SiteName { get; }
        public TextView ContainerAction { get; }
        public TextView Reason { get; }
        public TextView Notes { get; }
        public TextView DateRange { get; }

        public ExclusionViewHolder(View view)
            : base(view)
        {
            CustomerName = view.FindViewById<TextView>(Resource.Id.txtCustomerName);
            SiteName = view.FindViewById<TextView>(Resource.Id.txtSiteName);
            ContainerAction = view.FindViewById<TextView>(Resource.Id.txtContainerAction);
            Reason = view.FindViewById<TextView>(Resource.Id.txtReason);
            Notes = view.FindViewById<TextView>(Resource.Id.txtNotes);
            DateRange = view.FindViewById<TextView>(Resource.Id.txtDateRange);
        }
    }
}
