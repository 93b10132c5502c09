/*
 * Lists container types by description for the request-job dialog, reusing the action row layout
 * and its ActionName text view. Item ids are ContainerTypeId values. GetItemPosition maps an id
 * back to an index, or -1 when absent. The container list is held by reference, not copied.
 */
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Views;
using Android.Widget;
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Adapter
{
    using View = global::Android.Views.View;
    public class RequestJobDialog_ContainerAdapter : BaseAdapter<ContainerTypeEntity>
    {
        private readonly List<ContainerTypeEntity> containers;
        protected Context context;

        public RequestJobDialog_ContainerAdapter(Context context, List<ContainerTypeEntity> containers)
        {
            this.context = context;
            this.containers = containers;
        }

        public override int Count
        {
            get { return containers.Count; }
        }

        public override ContainerTypeEntity this[int position]
        {
            get { return containers[position]; }
        }

        public override long GetItemId(int position)
        {
            return containers[position].ContainerTypeId;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            if (convertView == null)
            {
                convertView = LayoutInflater.From(context).Inflate(Resource.Layout.RequestJobDialog_ActionItem, parent, false);
            }

            //Bind Container's data
            var container = containers[position];
            // The action layout's ActionName view holds the container description here.
            convertView.FindViewById<TextView>(Resource.Id.ActionName).Text = container.Description;

            return convertView;
        }

        public int GetItemPosition(int containerId)
        {
            // First match wins. With ids [4, 6], an id of 6 gives 1 and 9 gives -1.
            var container = containers.FirstOrDefault(c => c.ContainerTypeId == containerId);
            if (container != null)
            {
                return containers.IndexOf(container);
            }

            return -1;
        }
    }
}
