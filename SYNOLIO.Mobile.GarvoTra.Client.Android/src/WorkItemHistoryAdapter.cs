/*
 * Feeds an expandable list of completed work item history records, where each record is one group
 * header with exactly one child holding its details. GetGroupView builds the header from the
 * customer and site names, address and time, a done or missed status icon, and an icon picked from
 * the job or visit type. GetChildView inflates a new detail view and fills either its route visit
 * section or its route job section, hiding the other. For jobs it also adds disposal rows and,
 * when allowed, a job request button that opens RequestJobDialog on the hosting
 * WorkItemHistoryView. SetItems swaps in a copy of a new record list without notifying the list
 * view itself.
 */
using System.Collections.Generic;
using Android.Animation;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using SYNOLIO.Mobile.Client.Android.Animation;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Dialog;
using SYNOLIO.Mobile.GarvoTra.Entity;
using WorkItemHistoryView = SYNOLIO.Mobile.GarvoTra.Client.Android.WorkItemHistoryView;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android
{
    public class WorkItemHistoryAdapter : BaseExpandableListAdapter
    {
        /// <summary>
        /// Backs both groups and children: group N and its single child both read items[N]. It must
        /// not be null, since GroupCount reads its Count directly.
        /// </summary>
        private IList<WorkItemHistoryRecordEntity> items;
        /// <summary>
        /// Set by GetGroupView to the record whose header it is building, and read only within that
        /// call.
        /// </summary>
        private WorkItemHistoryRecordEntity WorkItemRecord;
        /// <summary>
        /// Job request button of the child view being filled by GetChildView.
        /// </summary>
        private ImageView jobRequest;
        /// <summary>
        /// Milliseconds the job request button stays unclickable after a tap. It is also the length
        /// of the animation whose end re-enables the button.
        /// </summary>
        private const int MinClickInterval = 800;

        protected Context _context;

        public WorkItemHistoryAdapter(global::Android.App.Activity context, IList<WorkItemHistoryRecordEntity> WorkItemRecords)
        {
            _context = context;
            items = WorkItemRecords;
        }

        public override int GroupCount
        {
            get
            {
                return items.Count;
            }
        }

        public override bool HasStableIds
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Copies the entries into a new list, so later changes to the caller's list do not show
        /// here. Enumerating throws on a null argument. The list view is not notified here.
        /// </summary>
        public void SetItems(IList<WorkItemHistoryRecordEntity> refreshedItems)
        {
            items = new List<WorkItemHistoryRecordEntity>();
            foreach (WorkItemHistoryRecordEntity item in refreshedItems)
            {
                items.Add(item);
            }
        }

        /// <summary>
        /// Children carry no data object; GetChildView reads the record straight from items by
        /// group position.
        /// </summary>
        public override Java.Lang.Object GetChild(int groupPosition, int childPosition)
        {
            return null;
        }

        public override long GetChildId(int groupPosition, int childPosition)
        {
            return childPosition;
        }

        /// <summary>
        /// Every group has exactly one child: its detail panel.
        /// </summary>
        public override int GetChildrenCount(int groupPosition)
        {
            return 1;
        }

        /// <summary>
        /// The recycled convertView is replaced by a newly inflated detail view on every call, so
        /// disposal rows and click handlers start from the layout as inflated.
        /// </summary>
        public override global::Android.Views.View GetChildView(int groupPosition, int childPosition, bool isLastChild, global::Android.Views.View convertView,
            ViewGroup parent)
        {
            var view = convertView;

            var inflater = _context.GetSystemService(Context.LayoutInflaterService) as LayoutInflater;
            view = inflater.Inflate(Resource.Layout.WorkItemHistoryChildView, parent, false);

            var workItemRecord = items[groupPosition];
            // Job Request Button
            jobRequest = view.FindViewById<global::Android.Widget.ImageView>(Resource.Id.JobRequestImage);
            // Hidden by default; only the job branch can show it.
            jobRequest.Visibility = ViewStates.Gone;

            // A record with neither a job nor a visit gets the inflated layout with nothing filled
            // in.
            if (workItemRecord.RouteJob == null && workItemRecord.RouteVisit == null)
            {
                return view;
            }

            // Visit branch: the job section is hidden and the visit fields are filled. The reject
            // reason goes into the view with id timeCompleted, and the actual quantity into the
            // view with id stops.
            if (workItemRecord.RouteJob == null)
            {
                var jobDetails = view.FindViewById<LinearLayout>(Resource.Id.jobDetails);
                jobDetails.Visibility = ViewStates.Gone;

                var customerSiteNameText = view.FindViewById<TextView>(Resource.Id.customer_name);
                customerSiteNameText.Text = workItemRecord.CustomerSiteName;

                var addressText = view.FindViewById<TextView>(Resource.Id.address);
                addressText.Text = workItemRecord.Address;

                var timeCompletedText = view.FindViewById<TextView>(Resource.Id.time_completed);
                timeCompletedText.Text = workItemRecord.Timestamp.ToString();

                var actionDescription = view.FindViewById<TextView>(Resource.Id.action);
                actionDescription.Text = workItemRecord.RouteVisit.ActionDescription;

                var containerTypeDescription =
                    view.FindViewById<TextView>(Resource.Id.containerType);
                containerTypeDescription.Text = workItemRecord.RouteVisit.ContainerTypeDescription;

                var materialDescription = view.FindViewById<TextView>(Resource.Id.material);
                materialDescription.Text = workItemRecord.RouteVisit.MaterialDescription;

                var rejectReasonDescription =
                    view.FindViewById<TextView>(Resource.Id.timeCompleted);
                rejectReasonDescription.Text = workItemRecord.RouteVisit.RejectReasonDescription;

                var quantity = view.FindViewById<TextView>(Resource.Id.stops);
                quantity.Text = workItemRecord.RouteVisit.ActualQuantity.ToString();

                var photoCount = view.FindViewById<TextView>(Resource.Id.photosCount);
                photoCount.Text = workItemRecord.LinkedPhotos.ToString();

                var driverNotes = view.FindViewById<TextView>(Resource.Id.supervisor_notes);
                driverNotes.Text = workItemRecord.RouteVisit.DriverNotes;
            }
            else
            {
                // Job branch: the visit section is hidden and the job fields, container
                // description and disposals are filled.
                var visitDetails = view.FindViewById<LinearLayout>(Resource.Id.routeVisitDetails);
                visitDetails.Visibility = ViewStates.Gone;

                var jobReference = view.FindViewById<TextView>(Resource.Id.jobReference);
                jobReference.Text = workItemRecord.RouteJob.JobReference;

                var customerNameText = view.FindViewById<TextView>(Resource.Id.customerName);
                customerNameText.Text = workItemRecord.CustomerSiteName;

                var addressText = view.FindViewById<TextView>(Resource.Id.addressBlockOne);
                addressText.Text = workItemRecord.Address;

                var timeCompletedText = view.FindViewById<TextView>(Resource.Id.completedAt);
                timeCompletedText.Text = workItemRecord.Timestamp.ToString();

                var serviceDescriptionText = view.FindViewById<TextView>(Resource.Id.serviceDescription);
                serviceDescriptionText.Text = workItemRecord.RouteJob.ServiceDescription;

                // The button is shown only when request jobs are enabled and at least one
                // container type exists; that container type list is passed on to the dialog.
                if (workItemRecord.RouteJob.IsRequestJobEnabled && workItemRecord.RouteJob.ContainerTypes != null && workItemRecord.RouteJob.ContainerTypes.Count > 0)
                {
                    // Show job request button
                    jobRequest.Visibility = ViewStates.Visible;
                    // Tap guard: the tap turns clickability off and starts an 800 ms animation
                    // that changes no properties. The animation works as a timer whose end turns
                    // clickability back on, so taps during those 800 ms are ignored and open no
                    // second dialog.
                    jobRequest.Click += (s, e) =>
                    {
                        if (!jobRequest.Clickable)
                            return;

                        jobRequest.Clickable = false;
                        jobRequest.Animate().SetStartDelay(0).SetDuration(MinClickInterval)
                        .SetListener(new AnimatorListener
                        {
                            OnEnd = (a) => { jobRequest.Clickable = true; }
                        })
                        .Start();

                        // Casts the adapter's context to WorkItemHistoryView for both the dialog
                        // and its fragment manager; a context of any other activity type makes the
                        // cast throw InvalidCastException.
                        var requestJobDialog = RequestJobDialog.NewInstance((WorkItemHistoryView)_context, workItemRecord.RouteJob.RouteJobId, workItemRecord.RouteJob.Details,
                                    workItemRecord.RouteJob.AddressBlockOne, workItemRecord.RouteJob.MaterialDescription, workItemRecord.RouteJob.ContainerTypes);
                        requestJobDialog.Show(((WorkItemHistoryView)_context).SupportFragmentManager, "RequestJobDialog");
                    };
                }
                var containerDescriptionText = view.FindViewById<TextView>(Resource.Id.containerDescription);
                // Picks the container work item that matches the job type and shows its
                // description. A missing work item leaves empty text through the null-conditional.
                // Job types not listed here leave the text as inflated.
                switch (workItemRecord.RouteJob.JobType)
                {
                    case JobType.Bulk:
                        {
                            var containerDescription =
                                workItemRecord.RouteJob.GetContainerWorkItem(ContainerWorkEntity.ContainerWorkType
                                    .Bulk)?.Description;
                            containerDescriptionText.Text = containerDescription;
                            break;
                        }
                    case JobType.Collect:
                        {
                            var containerDescription =
                                workItemRecord.RouteJob.GetContainerWorkItem(ContainerWorkEntity.ContainerWorkType
                                    .Collect)?.Description;
                            containerDescriptionText.Text = containerDescription;
                            break;
                        }
                    case JobType.Deliver:
                        {
                            var containerDescription =
                                workItemRecord.RouteJob.GetContainerWorkItem(ContainerWorkEntity.ContainerWorkType
                                    .Deliver)?.Description;
                            containerDescriptionText.Text = containerDescription;
                            break;
                        }
                    // Joins the deliver and collect descriptions as "A EX B" when both are
                    // non-empty, for example deliver "A" and collect "B" give "A EX B". If either
                    // is missing, the text is empty.
                    case JobType.ExchangeIn:
                        {
                            var deliverContainerDescription =
                                workItemRecord.RouteJob.GetContainerWorkItem(ContainerWorkEntity.ContainerWorkType
                                    .Deliver)?.Description;
                            var collectContainerDescription =
                                workItemRecord.RouteJob.GetContainerWorkItem(ContainerWorkEntity.ContainerWorkType
                                    .Collect)?.Description;
                            var containerDescription = !string.IsNullOrEmpty(deliverContainerDescription) &&
                                                       !string.IsNullOrEmpty(collectContainerDescription)
                                ? $"{deliverContainerDescription} EX {collectContainerDescription}"
                                : string.Empty;
                            containerDescriptionText.Text = containerDescription;
                            break;
                        }
                    case JobType.Tip:
                        {
                            var containerDescription =
                                workItemRecord.RouteJob.GetContainerWorkItem(ContainerWorkEntity.ContainerWorkType
                                    .Tip)?.Description;
                            containerDescriptionText.Text = containerDescription;
                            break;
                        }
                }

                var materialDescriptionText = view.FindViewById<TextView>(Resource.Id.materialDescription);
                materialDescriptionText.Text = workItemRecord.RouteJob.MaterialDescription;

                var rejectReasonDescriptionText = view.FindViewById<TextView>(Resource.Id.rejectReasonDescription);
                rejectReasonDescriptionText.Text = workItemRecord.RouteJob.RejectReasonDescription;

                var photoCountText = view.FindViewById<TextView>(Resource.Id.photoCount);
                photoCountText.Text = workItemRecord.LinkedPhotos.ToString();

                var driverNotesText = view.FindViewById<TextView>(Resource.Id.driverNotes);
                driverNotesText.Text = workItemRecord.RouteJob.DriverNotes;

                var ewcCodeText = view.FindViewById<TextView>(Resource.Id.ewcCode);
                ewcCodeText.Text = workItemRecord.RouteJob.EWCCode;

                var actionDescriptionText = view.FindViewById<TextView>(Resource.Id.actionDescription);
                actionDescriptionText.Text = workItemRecord.RouteJob.ActionDescription;

                // Disposals must not be null here. An empty list hides both the completion and the
                // historical disposal sections.
                if (workItemRecord.RouteJob.Disposals.Count > 0)
                {
                    // Each disposal inflates its own row filled with ticket, site, gross and tare
                    // weights, material, and weight shown as the quantity.
                    foreach (var item in workItemRecord.RouteJob.Disposals)
                    {
                        var inflator = LayoutInflater.From(_context);
                        var disposalView = inflator.Inflate(Resource.Layout.WorkItemHistory_Disposal, null);

                        var completionLayout = view.FindViewById<LinearLayout>(Resource.Id.completionDetails);
                        if (completionLayout.ChildCount < workItemRecord.RouteJob.Disposals.Count)
                        {
                            // There are more disposals than then number of widgets so add disposal to completion while
                            // there are missing widgets
                            completionLayout.AddView(disposalView);

                            var ticketReference = disposalView.FindViewById<TextView>(Resource.Id.ticketReference);
                            ticketReference.Text = item.Ticket;

                            var siteName = disposalView.FindViewById<TextView>(Resource.Id.siteName);
                            siteName.Text = item.SiteName;

                            var weight = disposalView.FindViewById<TextView>(Resource.Id.totalWeight);
                            weight.Text = item.GrossWeight;

                            var tareWeight = disposalView.FindViewById<TextView>(Resource.Id.tareWeight);
                            tareWeight.Text = item.TareWeight;

                            var material = disposalView.FindViewById<TextView>(Resource.Id.disposalMaterial);
                            material.Text = item.Material;

                            var quantity = disposalView.FindViewById<TextView>(Resource.Id.disposalQuantity);
                            quantity.Text = item.Weight;
                        }
                    }
                }
                else
                {
                    view.FindViewById<LinearLayout>(Resource.Id.completionDetails).Visibility = ViewStates.Gone;
                    view.FindViewById<LinearLayout>(Resource.Id.historicalDisposals).Visibility = ViewStates.Gone;
                }
            }

            return view;
        }

        public override Java.Lang.Object GetGroup(int groupPosition)
        {
            return null;
        }

        public override long GetGroupId(int groupPosition)
        {
            return groupPosition;
        }

        /// <summary>
        /// Reuses convertView when given. The name, address, time, status and type icon fields are
        /// set on every call so the recycled header shows the current record.
        /// </summary>
        public override global::Android.Views.View GetGroupView(int groupPosition, bool isExpanded, global::Android.Views.View convertView, ViewGroup parent)
        {
            if (convertView == null)
            {
                var inflater = _context.GetSystemService(Context.LayoutInflaterService) as LayoutInflater;
                convertView = inflater.Inflate(Resource.Layout.WorkItemHistoryGroupView, parent, false);
            }

            WorkItemRecord = items[groupPosition];

            var companyNameTextView = convertView.FindViewById<TextView>(Resource.Id.companyNameLabel);
            // Builds the header as "customer - site", or whichever of the two is present, or
            // leaves it empty. For example, customer "A" and site "B" give "A - B", and site "B"
            // alone gives "B".
            companyNameTextView.Text = string.Empty;
            if (!string.IsNullOrEmpty(WorkItemRecord.CustomerName))
            {
                companyNameTextView.Text += WorkItemRecord.CustomerName;
            }

            if (!string.IsNullOrEmpty(WorkItemRecord.CustomerSiteName))
            {
                if (!string.IsNullOrEmpty(companyNameTextView.Text))
                {
                    companyNameTextView.Text = companyNameTextView.Text + " - " + WorkItemRecord.CustomerSiteName;
                }
                else
                {
                    companyNameTextView.Text += WorkItemRecord.CustomerSiteName;
                }
            }

            var addressTextView = convertView.FindViewById<TextView>(Resource.Id.addressLabel);
            addressTextView.Text = WorkItemRecord.Address;

            if (WorkItemRecord.RouteJob != null)
            {
                var jobReference = convertView.FindViewById<TextView>(Resource.Id.CustomerSiteJobRef);
                jobReference.Text = WorkItemRecord.RouteJob.JobReference;
            }

            var timeTextView = convertView.FindViewById<TextView>(Resource.Id.timeLabel);
            // Shows empty text when the record has no timestamp.
            timeTextView.Text = WorkItemRecord.Timestamp != null ? WorkItemRecord.Timestamp.ToString() : string.Empty;

            var statusImageView = convertView.FindViewById<ImageView>(Resource.Id.routeStatusIcon);

            // Any missed reason id marks the record as missed; otherwise it shows as done.
            if (WorkItemRecord.MissedReasonId != null)
            {
                statusImageView.SetImageResource(Resource.Drawable.ic_route_missed);
            }
            else
            {
                statusImageView.SetImageResource(Resource.Drawable.ic_route_done);
            }

            var jobTypeImageView = convertView.FindViewById<ImageView>(Resource.Id.jobTypeIcon);
            // The recycled row's icon is cleared first, so a record whose type has no icon shows
            // none. The type is the job's when there is a job, else the visit's.
            jobTypeImageView.SetImageDrawable(null);
            if (WorkItemRecord.RouteJob != null || WorkItemRecord.RouteVisit != null)
            {
                var type = WorkItemRecord.RouteJob == null
                    ? WorkItemRecord.RouteVisit.WorkItemType
                    : WorkItemRecord.RouteJob.WorkItemType;
                switch (type)
                {
                    // Tasks share the generic job icon.
                    case WorkItemType.Task:
                        jobTypeImageView.SetImageResource(Resource.Drawable.ic_historical_generic_job);
                        break;
                    // A Job type picks its icon from RouteJob.JobType. Job types not listed keep
                    // the cleared, empty icon.
                    case WorkItemType.Job:
                        switch (WorkItemRecord.RouteJob.JobType)
                        {
                            case JobType.Bulk:
                                jobTypeImageView.SetImageResource(Resource.Drawable.ic_historical_bulk);
                                break;
                            case JobType.Collect:
                                jobTypeImageView.SetImageResource(Resource.Drawable.ic_historical_collect_job);
                                break;
                            case JobType.Deliver:
                                jobTypeImageView.SetImageResource(Resource.Drawable.ic_historical_deliver_job);
                                break;
                            case JobType.ExchangeIn:
                                jobTypeImageView.SetImageResource(Resource.Drawable.ic_historical_exchange);
                                break;
                            case JobType.Tip:
                                jobTypeImageView.SetImageResource(Resource.Drawable.ic_historical_tip);
                                break;
                            case JobType.ExchangeOut:
                                jobTypeImageView.SetImageResource(Resource.Drawable.ic_historical_generic_job);
                                break;
                            case JobType.Skip:
                                jobTypeImageView.SetImageResource(Resource.Drawable.ic_historical_skip);
                                break;
                            case JobType.Toilet:
                                jobTypeImageView.SetImageResource(Resource.Drawable.ic_route_toilet);
                                break;
                            case JobType.Cleansing:
                                jobTypeImageView.SetImageResource(Resource.Drawable.load);
                                break;
                            // BulkTip reuses the bulk icon tinted with the bulk tip colour. SrcIn
                            // keeps the icon's shape and replaces its colours with that tint.
                            case JobType.BulkTip:
                                var bulkTipIcon = _context.Resources.GetDrawable(Resource.Drawable.ic_historical_bulk);
                                bulkTipIcon.SetColorFilter(_context.Resources.GetColor(Resource.Color.ic_historical_bulk_tip), PorterDuff.Mode.SrcIn);

                                jobTypeImageView.ContentDescription = "ic_input_black_36";
                                jobTypeImageView.SetImageDrawable(bulkTipIcon);
                                break;
                        }
                        break;
                }
            }

            convertView.RequestLayout();
            return convertView;
        }

        /// <summary>
        /// Detail panels can't be selected as list items.
        /// </summary>
        public override bool IsChildSelectable(int groupPosition, int childPosition)
        {
            return false;
        }
    }
}
