/*
 * Turns a list of container job details into rows showing the container type description, the
 * planned quantity and the quantity, and reuses rows through convertView.
 */
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using Android.Widget;
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Container.Adapter
{
    using View = global::Android.Views.View;

    public class ContainerJobPartAdapter : BaseAdapter<ContainerJobDetailEntity>
    {
        private readonly IList<ContainerJobDetailEntity> parts;
        protected Context _context;

        /// <summary>
        /// The list is kept by reference, not copied; Count and GetView read it directly, so it
        /// must not be null.
        /// </summary>
        public ContainerJobPartAdapter(Context context, IList<ContainerJobDetailEntity> parts)
        {
            _context = context;
            this.parts = parts;
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override ContainerJobDetailEntity this[int position]
        {
            get { return parts[position]; }
        }

        public override int Count
        {
            get { return parts.Count; }
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            if (convertView == null)
            {
                // Inflating with the parent but with attachToRoot false gives the row the parent's
                // layout params and leaves attaching it to the list.
                convertView = LayoutInflater.From(_context).Inflate(Resource.Layout.listitem_container_job_detail, parent, false);
            }

            ContainerJobDetailEntity containerJobDetail = parts[position];

            var containerTypeTextView = convertView.FindViewById<TextView>(Resource.Id.detailContainerJobListItem_containerTypeTextView);
            containerTypeTextView.Text = containerJobDetail.ContainerTypeDescription;

            var plannedQuantityTextView = convertView.FindViewById<TextView>(Resource.Id.detailContainerJobListItem_plannedQuantityTextView);
            // The "0" format prints no decimal places. A fractional value such as 3.7 is rounded
            // and shown as 4, and 12 shows as 12.
            plannedQuantityTextView.Text = containerJobDetail.PlannedQuantity.ToString("0");

            var quantityTextView = convertView.FindViewById<TextView>(Resource.Id.detailContainerJobListItem_quantityTextView);
            quantityTextView.Text = containerJobDetail.Quantity.ToString("0");

            return convertView;
        }
    }
}
