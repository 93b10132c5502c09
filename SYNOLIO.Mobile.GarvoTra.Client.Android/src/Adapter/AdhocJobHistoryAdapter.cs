/*
 * Binds history entries to rows that show each entry's action, date, container type and material,
 * inflating a row only when no view is offered for reuse. Count, the indexer and GetView read the
 * list given to the constructor directly, and SetItems refills that same instance.
 */
namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Adapter
{
    using System.Collections.Generic;
    using global::Android.App;
    using global::Android.Views;
    using global::Android.Widget;

    using SYNOLIO.Mobile.GarvoTra.Entity;
    using SYNOLIO.Mobile.GarvoTra.Entity.Adhoc;

    using global::Android.Database;

    public class AdhocJobHistoryAdapter : BaseAdapter<AdhocJobHistoryEntity>
    {
        protected IList<AdhocJobHistoryEntity> items;
        protected Activity context;
        public AdhocJobHistoryAdapter(Activity context, IList<AdhocJobHistoryEntity> results) : base()
        {
            this.context = context;
            this.items = results;
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override AdhocJobHistoryEntity this[int position]
        {
            get
            {
                // When items is null the indexer gives null and Count gives zero, instead of
                // throwing.
                if (items != null)
                    return items[position];
                else
                    return null;
            }
        }

        public override int Count
        {
            get
            {
                if (items != null)
                    return items.Count;
                else
                    return 0;
            }
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            if (convertView == null)
            {
                convertView = LayoutInflater.From(context).Inflate(Resource.Layout.lookup_history_entry, parent, false);
            }

            var entity = items[position];

            var txtAction = convertView.FindViewById<TextView>(Resource.Id.lookup_history_entry_action);
            txtAction.Text = entity.Action;

            var txtDate = convertView.FindViewById<TextView>(Resource.Id.lookup_history_entry_when);
            // Shows the short date only, formatted with the current culture; the time part is
            // dropped.
            txtDate.Text = entity.When.ToShortDateString();

            var txtType = convertView.FindViewById<TextView>(Resource.Id.lookup_history_entry_container_type);
            txtType.Text = entity.ContainerType;

            var txtMaterial = convertView.FindViewById<TextView>(Resource.Id.lookup_history_entry_material_type);
            txtMaterial.Text = entity.Material;

            return convertView;
        }

        public override void NotifyDataSetChanged()
        {
            // Only forwards to the base; no state is kept across refreshes.
            base.NotifyDataSetChanged();
        }

        public override void UnregisterDataSetObserver(DataSetObserver observer)
        {
            if (observer != null)
            {
                // Null observers are ignored.
                base.UnregisterDataSetObserver(observer);
            }
        }

        public void SetItems(IList<AdhocJobHistoryEntity> refreshedItems)
        {
            // Refills the list in place and does not notify observers, so a NotifyDataSetChanged
            // call is needed afterwards to redraw.
            items.Clear();
            foreach (var item in refreshedItems)
            {
                items.Add(item);
            }
        }
    }
}
