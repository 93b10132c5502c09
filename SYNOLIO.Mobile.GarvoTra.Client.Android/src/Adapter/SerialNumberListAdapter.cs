/*
 * Shows the containers associated with a route visit as numbered rows, each with serial number,
 * tag and container type description. The indexer exposes each row's serial number as its item.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Util;
using SYNOLIO.Mobile.GarvoTra.Entity;
using System.Collections.Generic;
using System.Linq;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Adapter
{
    using View = global::Android.Views.View;
    public class SerialNumberListAdapter : BaseAdapter<string>
    {
        protected Context context;
        protected List<RouteVisitAssociatedContainerTypeEntity> associatedContainers;

        public SerialNumberListAdapter(Context context, IList<RouteVisitAssociatedContainerTypeEntity> serialNos)
        {
            this.context = context;
            // Takes a copy of the caller's list, so later changes to that list do not show here.
            this.associatedContainers = serialNos.ToList();
        }

        public override int Count => associatedContainers.Count;

        /// <summary>
        /// Every row reports id 0, so ids do not tell rows apart.
        /// </summary>
        public override long GetItemId(int position) => 0;

        public override string this[int position] => associatedContainers[position].SerialNumber;

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            if (convertView == null)
            {
                convertView = LayoutInflater.From(context).Inflate(Resource.Layout.SerialNumberRow, parent, false);
            }

            // Row numbers are one-based: position 0 shows "#1".
            convertView.FindViewById<TextView>(Resource.Id.txt_serial_no).Text = $"#{position + 1}";
            // Null fields are replaced with empty strings before they are set on the views.
            convertView.FindViewById<TextView>(Resource.Id.txt_serial_number).Text = associatedContainers[position].SerialNumber ?? string.Empty;
            convertView.FindViewById<TextView>(Resource.Id.txt_tag_number).Text = associatedContainers[position].Tag ?? string.Empty;
            convertView.FindViewById<TextView>(Resource.Id.txt_container_type_desc).Text = associatedContainers[position].ContainerTypeDescription ?? string.Empty;
            return convertView;
        }

        /// <summary>
        /// Swaps in a copy of the given containers without calling NotifyDataSetChanged, so the
        /// list view only shows them after the caller triggers a refresh.
        /// </summary>
        public void SetItems(IList<RouteVisitAssociatedContainerTypeEntity> associatedContainers)
        {
            this.associatedContainers = new List<RouteVisitAssociatedContainerTypeEntity>();
            this.associatedContainers.AddRange(associatedContainers);
        }
    }
}
