/*
 * Lists site order items for an audit screen, filling five text fields per row and tracking which
 * rows are checked. Checked state sits on recycled CheckableLinearLayout rows. Each row is tagged
 * with the position it currently shows, and _checkedIds keeps a flag per position so the state
 * survives when a row view moves elsewhere. The selection members use that tag to map checked
 * views back to items. NotifyDataSetChanged saves checked positions before the base refresh and
 * reapplies them afterwards.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Database;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Color = Android.Graphics.Color;
using Java.Lang;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client.Android;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Adapter
{
    using View = global::Android.Views.View;
    public class CustomerSiteAuditSiteOrderItemsSearchResultListAdapter : BaseAdapter<SiteOrderItemAuditEntity>
    {
        protected IList<SiteOrderItemAuditEntity> items;
        protected Activity context;

        /// <summary>
        /// Every checkable row view bound so far. It is a set, so a recycled view is stored only
        /// once.
        /// </summary>
        protected HashSet<CheckableLinearLayout> childCheckableViews = new HashSet<CheckableLinearLayout>();
        /// <summary>
        /// Checked flag keyed by list position, recorded the first time a position is bound, updated
        /// when a reused view leaves a position, and reapplied when the row is bound again.
        /// </summary>
        protected Dictionary<int, bool> _checkedIds = new Dictionary<int, bool>();

        public CustomerSiteAuditSiteOrderItemsSearchResultListAdapter(Activity context, IList<SiteOrderItemAuditEntity> results)
        {
            this.context = context;
            items = results;
        }

        /// <summary>
        /// First checked item, or null when none is checked. When several are checked, the pick
        /// follows set enumeration order, not list order.
        /// </summary>
        public SiteOrderItemAuditEntity SelectedItem
        {
            get
            {
                return SelectedItems.DefaultIfEmpty().FirstOrDefault();
            }
        }

        /// <summary>
        /// Only rows bound at least once can appear here, since only tracked views are read.
        /// </summary>
        public SiteOrderItemAuditEntity[] SelectedItems
        {
            get
            {
                return childCheckableViews.Where(v => v != null && v.Checked)
                    .Select(v => items[(int)v.GetTag(Resource.Id.tag_recordId)]).ToArray();
            }
        }

        public int[] GetCheckedPositions()
        {
            return childCheckableViews.Where(v => v != null && v.Checked)
                .Select(v => (int)v.GetTag(Resource.Id.tag_recordId)).ToArray();
        }

        /// <summary>
        /// Unchecks every tracked view, then checks those whose tag is in positions, so an empty
        /// array leaves all of them unchecked. _checkedIds is left as it was.
        /// </summary>
        public void SetCheckedPositions(int[] positions)
        {
            foreach (var c in childCheckableViews)
            {
                c.Checked = false;
            }
            foreach (var v in childCheckableViews.Where(v => positions.Contains((int)v.GetTag(Resource.Id.tag_recordId))))
            {
                v.Checked = true;
            }
        }

        /// <summary>
        /// The position serves as the id, so an id does not follow its item when the list is
        /// reordered.
        /// </summary>
        public override long GetItemId(int position)
        {
            return position;
        }

        public override SiteOrderItemAuditEntity this[int position]
        {
            // Returns null, and Count returns 0, while no list is held.
            get { return items == null ? null : items[position]; }
        }

        public override int Count
        {
            get { return items == null ? 0 : items.Count; }
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            if (convertView == null)
            {
                convertView = LayoutInflater.From(context).Inflate(Resource.Layout.SiteOrderItem_Audit_ListView_Block,
                                                                   parent, false);
            }

            //Bind article's data
            var siteOrderItem = items[position];
            
            convertView.FindViewById<TextView>(Resource.Id.ContainerTextView).Text = siteOrderItem.ContainerType;
            convertView.FindViewById<TextView>(Resource.Id.Material).Text = siteOrderItem.Material;
            convertView.FindViewById<TextView>(Resource.Id.Tag).Text = siteOrderItem.Tag;
            convertView.FindViewById<TextView>(Resource.Id.SerialNo).Text = siteOrderItem.SerialNo;
            convertView.FindViewById<TextView>(Resource.Id.Route).Text = siteOrderItem.Route;

            if (convertView is CheckableLinearLayout)
            {
                var v = convertView as CheckableLinearLayout;
                childCheckableViews.Add(v);
                // A reused view first hands its checked flag back to the position it showed before.
                if (v.GetTag(Resource.Id.tag_recordId) != null)
                {
                    _checkedIds[(int)v.GetTag(Resource.Id.tag_recordId)] = v.Checked;
                }
                // The old flag must be saved before this overwrite. Example: a checked view moving
                // from position 3 to 10 stores true for 3, then starts unchecked at 10, and
                // position 3 is checked again when rebound.
                v.SetTag(Resource.Id.tag_recordId, position);

                // A position seen before gets its stored checked flag; a new one starts unchecked.
                if (_checkedIds.ContainsKey(position))
                {
                    v.Checked = _checkedIds[position];
                }
                else
                {
                    _checkedIds.Add(position, false);
                    v.Checked = false;
                }
            }

            var notificationButton = convertView.FindViewById(Resource.Id.notification_layout);

            // The item id on the tag tells the shared click listener which row's button was
            // pressed.
            notificationButton.SetTag(Resource.Id.notification_tag, items[position].SiteOrderItemId);

            // Only an activity implementing IOnClickListener receives the clicks.
            if (context is View.IOnClickListener)
            {
                notificationButton.SetOnClickListener(context as View.IOnClickListener);
            }
            return convertView;
        }

        /// <summary>
        /// Saving checked positions around the base call keeps the selection on tracked views
        /// across a refresh.
        /// </summary>
        public override void NotifyDataSetChanged()
        {
            var positions = GetCheckedPositions();

            base.NotifyDataSetChanged();

            SetCheckedPositions(positions);
        }

        public override void UnregisterDataSetObserver(DataSetObserver observer)
        {
            if (observer != null)
            {
                base.UnregisterDataSetObserver(observer);
            }
        }

        /// <summary>
        /// Empties the held list, which is the caller's list from the constructor, and copies
        /// refreshedItems into it. Observers are not notified here.
        /// </summary>
        public void SetItems(IList<SiteOrderItemAuditEntity> refreshedItems)
        {
            //Clear previous item and add new items
            items.Clear();
            foreach (var item in refreshedItems)
            {
                items.Add(item);
            }
        }
    }
}
