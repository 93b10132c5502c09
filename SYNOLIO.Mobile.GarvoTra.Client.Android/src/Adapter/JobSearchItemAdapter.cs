/*
 * Shows work items as rows of a classic Android list, holding its own copy of the items, which
 * SetItems replaces before redrawing. GetView reuses or inflates a row, reads the item as a route
 * item and fills customer and address. It then fills or hides the remaining fields depending on
 * whether the item is a visit or a job. GetItemId exposes each item's WorkItemId, and
 * GetItemPosition finds an item's index in the held list.
 */
using System.Collections.Generic;
using Java.Lang;
using Android.Content;
using Android.Views;
using Android.Widget;
using SYNOLIO.Mobile.GarvoTra.Client;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Util;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Adapter
{
    using View = global::Android.Views.View;
    public class JobSearchItemAdapter : BaseAdapter<IWorkItemEntity>
    {
        /// <summary>
        /// Owned by the adapter and filled by copying in SetItems, so later changes to the caller's
        /// list do not reach the displayed rows.
        /// </summary>
        List<IWorkItemEntity> items;

        /// <summary>
        /// Used to get the LayoutInflater for new rows.
        /// </summary>
        protected Context context;

        public JobSearchItemAdapter(Context context)
        {
            this.context = context;
            this.items = new List<IWorkItemEntity>();
        }

       
        public override IWorkItemEntity this[int position] { get { return items[position]; } }

        public override int Count { get { return items.Count; } }

        public override long GetItemId(int position)
        {
            return items[position].WorkItemId;
        }

        /// <summary>
        /// Uses the list's equality lookup, so it returns -1 when the item is not held and the
        /// first index when equal items repeat.
        /// </summary>
        public int GetItemPosition(IWorkItemEntity item)
        {
            return items.IndexOf(item);
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // Rows handed back by the list are reused; a new row is inflated only when none is
            // available.
            if (convertView == null)
            {
                convertView = LayoutInflater.From(context).Inflate(Resource.Layout.work_item_listview, parent, false);
            }

            // Every field read below comes from the route item interface, so the held items are
            // expected to implement it.
            var workItem = items[position] as IRouteItemEntity;

            convertView.FindViewById<TextView>(Resource.Id.WorkItem_CustomerInfo).Text = workItem.CustomerInfo;
            // A non-blank long address wins; otherwise the house number and a space are put before
            // the short address, e.g. "12" and "Main St" give "12 Main St", while a blank house
            // number gives just "Main St".
            if (!string.IsNullOrWhiteSpace(workItem.LongFormatAddress))
            {
                convertView.FindViewById<TextView>(Resource.Id.WorkItem_Address).Text = workItem.LongFormatAddress;
            }
            else
            {
                var houseNumber = string.Empty;
                if (!string.IsNullOrWhiteSpace(workItem.HouseNumber))
                {
                    houseNumber = workItem.HouseNumber + " ";
                }
                convertView.FindViewById<TextView>(Resource.Id.WorkItem_Address).Text = houseNumber + workItem.Address;
            }


            

            if (workItem.WorkItemType == WorkItemType.Visit)
            {
                var visitItem = workItem as RouteVisitEntity;
                // For 3 containers the text reads like "3*<container> (<material>)"; zero or less
                // clears the field so a reused row shows no stale quantity.
                if (visitItem.PlannedQuantity > 0)

                {
                    convertView.FindViewById<TextView>(Resource.Id.WorkItem_PlannedQuantity).Text = $"{visitItem.PlannedQuantity}*{visitItem.ContainerTypeDescription} ({visitItem.MaterialDescription})";
                }
                else
                {
                    convertView.FindViewById<TextView>(Resource.Id.WorkItem_PlannedQuantity).Text = string.Empty;
                }

                // Job-only fields are hidden because a reused row may still show them from a job.
                convertView.FindViewById<TextView>(Resource.Id.WorkItem_Service).Visibility = ViewStates.Gone;
                convertView.FindViewById<TextView>(Resource.Id.WorkItem_Action).Visibility = ViewStates.Gone;
                convertView.FindViewById<LinearLayout>(Resource.Id.WorkItem_JobAction_Reference).Visibility = ViewStates.Gone;
            }
            else if (workItem.WorkItemType == WorkItemType.Job)
            {
                var jobItem = workItem as RouteJobEntity;
                // The planned-quantity field is reused here to show the disposal site.
                convertView.FindViewById<TextView>(Resource.Id.WorkItem_PlannedQuantity).Text = jobItem.DisposalSiteDescription;
                convertView.FindViewById<TextView>(Resource.Id.WorkItem_Service).Text = jobItem.ServiceDescription;
                convertView.FindViewById<TextView>(Resource.Id.WorkItem_Action).Text = jobItem.ActionDescription;
                convertView.FindViewById<TextView>(Resource.Id.WorkItem_JobReference).Text = jobItem.JobReference;
                // Made visible again in case the reused row came from a visit, which hid them.
                convertView.FindViewById<TextView>(Resource.Id.WorkItem_Service).Visibility = ViewStates.Visible;
                convertView.FindViewById<TextView>(Resource.Id.WorkItem_Action).Visibility = ViewStates.Visible;
                convertView.FindViewById<LinearLayout>(Resource.Id.WorkItem_JobAction_Reference).Visibility = ViewStates.Visible;
            }

            return convertView;
        }

        /// <summary>
        /// Copies the given entries into the held list and tells the list to redraw; a null
        /// argument makes AddRange throw.
        /// </summary>
        public void SetItems(List<IWorkItemEntity> items)
        {
            this.items.Clear();

            this.items.AddRange(items);
            this.NotifyDataSetChanged();
        }
    }
}
