/*
 * Binds customer-site search results to checkable rows and keeps each row's check state, keyed by
 * list position, while row views are recycled. GetView fills a row and tags it with its position.
 * It saves the check state of the position the view showed before into _checkedIds and restores
 * the stored state for the new position. Every checkable row it returns is kept in
 * childCheckableViews. SelectedItems, SelectedItem and GetCheckedPositions read the checked rows
 * in that set and map them back through their position tags, and NotifyDataSetChanged carries the
 * checked positions across a data refresh.
 */
namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Adapter
{
    using SYNOLIO.Mobile.GarvoTra.Entity;
    using SYNOLIO.Mobile.Client.Android;
    using global::Android.App;
    using global::Android.Content;
    using global::Android.Database;
    using global::Android.Views;
    using SYNOLIO.Location.Geography;
    using global::Android.Widget;
    using SYNOLIO.Location;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class AdhocCustomerSiteSearchListAdapter : BaseAdapter<CustomerSiteAuditEntity>
    {
        protected IList<CustomerSiteAuditEntity> items;
        protected Activity context;
        /// <summary>
        /// Every CheckableLinearLayout row that GetView has bound. The set holds one entry per view
        /// even when a recycled view is bound again, and each entry gets its position tag in the
        /// same GetView call that adds it.
        /// </summary>
        protected HashSet<CheckableLinearLayout> childCheckableViews = new();
        /// <summary>
        /// Maps position to checked state. It is written for the position a recycled row leaves,
        /// and seeded with false for a position shown for the first time.
        /// </summary>
        protected Dictionary<int, bool> _checkedIds = new();

        public AdhocCustomerSiteSearchListAdapter(Activity context, IList<CustomerSiteAuditEntity> results) : base()
        {
            this.context = context;
            this.items = results;
        }

        public CustomerSiteAuditEntity GetEntity(int position)
        {
            // Unlike the indexer, this does not check items for null.
            return items[position];
        }

        public CustomerSiteAuditEntity SelectedItem
        {
            get
            {
                // Null when no tracked row is checked. When several are checked, it is the one the
                // hash set enumerates first, which is not tied to list order.
                return this.SelectedItems.DefaultIfEmpty().FirstOrDefault();
            }
        }

        public CustomerSiteAuditEntity[] SelectedItems {
            get
            {
                // Reads check state from the tracked row views, not from _checkedIds, so only
                // positions currently held by a row are returned.
                return this.childCheckableViews
                           .Where(v => v is not null && v.Checked)
                           .Select(v => this.items[(int)v.GetTag(Resource.Id.customer_content_parent_position)])
                           .ToArray();
            }
        }

        public int[] GetCheckedPositions()
        {
            return this.childCheckableViews
                       .Where(v => v is not null && v.Checked)
                       .Select(v => (int)v.GetTag(Resource.Id.customer_content_parent_position))
                       .ToArray();
        }

        public void SetCheckedPositions(int[] positions)
        {
            // All tracked rows are unchecked first, so an empty array leaves none checked. Then
            // each row whose position tag is in the array is checked.
            foreach (var child in this.childCheckableViews)
                child.Checked = false;

            foreach (var child in this.childCheckableViews.Where(v => positions.Contains((int)v.GetTag(Resource.Id.customer_content_parent_position))))
                child.Checked = true;
        }

        public override long GetItemId(int position)
        {
            // The position doubles as the id, so ids follow the position rather than the entity.
            return position;
        }

        public override CustomerSiteAuditEntity this[int position]
        {
            get
            {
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
                convertView = LayoutInflater.From(context).Inflate(Resource.Layout.customer_row, parent, false);
            }

            var entity = items[position];

            var txtCompany = convertView.FindViewById<TextView>(Resource.Id.customer_content_header);
            txtCompany.Text = entity.HeaderLine;

            var txtAddress = convertView.FindViewById<TextView>(Resource.Id.customer_content_address_line);
            txtAddress.Text = entity.AddressLine;

            var txtContainer = convertView.FindViewById<TextView>(Resource.Id.customer_content_container_types);
            txtContainer.Text = entity.Containers;

            var txtHeaderDistance = convertView.FindViewById<TextView>(Resource.Id.customer_content_distance);
            txtHeaderDistance.Text = string.Empty;

            // The spinner is looked up on the activity, not on the row. Its selection picks the
            // extra text: 1 shows Tags, 2 shows SerialNumbers, 3 shows the distance, and any other
            // index leaves the field empty.
            var spinner = context.FindViewById<Spinner>(
                SYNOLIO.Mobile.GarvoTra.Client.Android.Resource.Id.spinnerTypeSelection);

            if (spinner.SelectedItemPosition == 3)
            {
                bool isImperial = GarvoTraConfigurationCollection.Instance.IsUnitsDisplayedAsImperial;

                // For example, 2.3456 km with metric units shows "2.35" after rounding to two
                // places, formatted with the current culture. A zero distance leaves the text
                // empty, so the field is hidden below.
                double dist = isImperial ?
                    Geography.ConvertKilometersToMiles(entity.DistanceInKM) :
                    entity.DistanceInKM;

                if (dist != 0)
                {
                    txtHeaderDistance.Text = Math.Round(dist, 2).ToString();
                }
            }
            else if (spinner.SelectedItemPosition == 1)
            {
                txtHeaderDistance.Text = entity.Tags;
            }
            else if (spinner.SelectedItemPosition == 2)
            {
                txtHeaderDistance.Text = entity.SerialNumbers;
            }

            // Both branches set visibility because a recycled row keeps whatever visibility its
            // previous item left. Empty text collapses the field with Gone.
            if (convertView.FindViewById<TextView>(Resource.Id.customer_content_container_types).Text != string.Empty)
            {
                convertView.FindViewById<TextView>(Resource.Id.customer_content_container_types).Visibility = ViewStates.Visible;
            }
            else
            {
                convertView.FindViewById<TextView>(Resource.Id.customer_content_container_types).Visibility = ViewStates.Gone;
            }

            if (convertView.FindViewById<TextView>(Resource.Id.customer_content_distance).Text != string.Empty)
            {
                convertView.FindViewById<TextView>(Resource.Id.customer_content_distance).Visibility = ViewStates.Visible;
            }
            else
            {
                convertView.FindViewById<TextView>(Resource.Id.customer_content_distance).Visibility = ViewStates.Gone;
            }

            if (convertView is CheckableLinearLayout)
            {
                var checkableView = convertView as CheckableLinearLayout;
                this.childCheckableViews.Add(checkableView);

                // The check state of the position a recycled view last showed is remembered, and the
                // stored state of the new position is reapplied when that position is drawn again.
                var previousPosition = checkableView.GetTag(Resource.Id.customer_content_parent_position);
                if (previousPosition != null)
                {
                    this._checkedIds[(int)previousPosition] = checkableView.Checked;
                }

                // On the first display of a position the row is unchecked, and the position is
                // recorded so the next recycle has an entry to overwrite.
                if (this._checkedIds.ContainsKey(position))
                {
                    checkableView.Checked = this._checkedIds[position];
                }
                else
                {
                    checkableView.Checked = false;
                    this._checkedIds.Add(position, false);
                }

                // The tag lets later recycles, GetCheckedPositions and SelectedItems map this row
                // back to its position.
                checkableView.SetTag(Resource.Id.customer_content_parent_position, position);
            }

            var more = convertView.FindViewById<View>(Resource.Id.more_button);
            // The click handler reads the site id from this tag. The listener is attached only
            // when the activity implements View.IOnClickListener.
            more.SetTag(Resource.Id.customer_content_record_number, items[position].CustomerSiteId);

            var moreListener = context as View.IOnClickListener;

            if (moreListener != null)
            {
                more.SetOnClickListener(moreListener);
            }

            return convertView;
        }

        public override void NotifyDataSetChanged()
        {
            // Checked positions are captured before the base call and reapplied to the tracked
            // rows afterwards, matching each row by its position tag.
            int[] checkedPositions = GetCheckedPositions();

            base.NotifyDataSetChanged();

            SetCheckedPositions(checkedPositions);
        }

        public override void UnregisterDataSetObserver(DataSetObserver observer)
        {
            // A null observer is ignored instead of being passed to the base.
            if (observer != null)
            {
                base.UnregisterDataSetObserver(observer);
            }
        }

        public void SetItems(IList<CustomerSiteAuditEntity> refreshedItems)
        {
            // Clears and refills the same list instance given to the constructor, so the caller's
            // list changes too. Observers are not notified, so NotifyDataSetChanged must follow
            // for the rows to redraw.
            this.items.Clear();
            foreach(var item in refreshedItems)
            {
                this.items.Add(item);
            }
        }
    }
}
