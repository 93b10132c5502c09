/*
 * Supplies container types to a list for the flexible pre-priced combination dialog, showing each
 * one's description in a single text view. Item ids are ContainerTypeId values, and
 * GetItemPosition maps an id back to a list index for selecting a known container. The list is
 * held by reference, not copied.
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
    public class FlexiblePrePricedCombinationDialog_ContainerAdapter : BaseAdapter<ContainerTypeEntity>
    {
        private readonly List<ContainerTypeEntity> containers;
        protected Context context;

        public FlexiblePrePricedCombinationDialog_ContainerAdapter(Context context, List<ContainerTypeEntity> containers)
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
            // Ids come from the entity, so they stay with a container whatever its position.
            return containers[position].ContainerTypeId;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            if (convertView == null)
            {
                convertView = LayoutInflater.From(context).Inflate(Resource.Layout.FlexiblePrePricedCombination_ListItem, parent, false);
            }

            //Bind ContainerType's data
            var container = containers[position];
            convertView.FindViewById<TextView>(Resource.Id.ContainerName).Text = container.Description;

            return convertView;
        }

        public int GetItemPosition(int containerId)
        {
            // Linear search for the first match. For ids [5, 9], an id of 9 gives 1, and 7 gives
            // -1, the no-match result.
            var container = containers.FirstOrDefault(c => c.ContainerTypeId == containerId);
            if (container != null)
            {
                return containers.IndexOf(container);
            }

            return -1;
        }
    }
}
