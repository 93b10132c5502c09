/*
 * Backs a list dialog of the containers associated with a route visit, binding each row's serial
 * number and tag, and lets callers map a container id back to its row position. The adapter keeps
 * a reference to the caller's list rather than a copy, so changes to that list appear once the
 * list view rebinds.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using SYNOLIO.Mobile.GarvoTra.Entity;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Adapter
{
    using View = global::Android.Views.View;
    public class RouteVisitContainerDetailListDialogAdapter : BaseAdapter<RouteVisitAssociatedContainerTypeEntity>
    {
        private readonly List<RouteVisitAssociatedContainerTypeEntity> associatedContainers;

        protected Context context;

        public RouteVisitContainerDetailListDialogAdapter(Context context, List<RouteVisitAssociatedContainerTypeEntity> associatedContainers)
        {
            this.context = context;
            this.associatedContainers = associatedContainers;
        }

        public override int Count => associatedContainers.Count;

        public override RouteVisitAssociatedContainerTypeEntity this[int position] => associatedContainers[position];

        /// <summary>
        /// Uses the container id as the row id; every entry without a ContainerId reports 0, so
        /// those rows share an id.
        /// </summary>
        public override long GetItemId(int position)
        {
            if (associatedContainers[position].ContainerId.HasValue)
            {
                return (long)associatedContainers[position].ContainerId;
            }

            return 0;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // Inflates only when the list view offers no recycled row; a reused row is rebound
            // below with this position's values.
            if (convertView == null)
            {
                convertView = LayoutInflater.From(context).Inflate(Client.Resource.Layout.RouteVisitAssociatedContainerTypeListDialogRow, parent, false);
            }

            var item = associatedContainers[position];

            convertView.FindViewById<TextView>(Client.Resource.Id.RouteVisitContainerDetailListDialog_SerialNumber).Text = item.SerialNumber;
            convertView.FindViewById<TextView>(Client.Resource.Id.RouteVisitContainerDetailListDialog_Tag).Text = item.Tag;

            return convertView;
        }

        /// <summary>
        /// Returns the index of the first container whose ContainerId equals the given id, or -1
        /// when none does; entries with a null ContainerId never match. For ids [5, null, 7],
        /// asking for 7 gives 2.
        /// </summary>
        public int GetItemPosition(int containerId)
        {
            var item = associatedContainers.FirstOrDefault(m => m.ContainerId == containerId);
            if (item != null)
            {
                return associatedContainers.IndexOf(item);
            }

            return -1;
        }
    }
}
