/*
 * Binds jobs into colour-coded, checkable schedule rows, and keeps each row's checked state across
 * view recycling and refreshes. Checked state lives in two places: on the CheckableLinearLayout
 * row views gathered in childCheckableViews, each tagged with the position it last showed, and in
 * _checkedIds, which is keyed by position. GetView moves state between the two whenever a view is
 * rebound. The selection members read the views' position tags to find jobs, and
 * NotifyDataSetChanged takes a snapshot of checked positions before the base refresh and puts it
 * back afterwards. Clicks on the reject button and the overlays go to the hosting activity as its
 * View.IOnClickListener.
 */
using SYNOLIO.Mobile.GarvoTra.Entity;
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using SYNOLIO.Mobile.Client.Android;
using Android.Database;
using AndroidX.Core.Content;
using Android.Text.Style;
using Android.Text;
using Android.Graphics;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android
{
    using View = global::Android.Views.View;

    public class ScheduleJobListAdapter : BaseAdapter<JobEntity>
    {
        /// <summary>
        /// The indexer and Count treat a null list as empty.
        /// </summary>
        protected IList<JobEntity> items;
        protected Activity context;
        /// <summary>
        /// Holds every checkable row view GetView has bound. Views are only ever added, so
        /// selection can only see positions that are currently tagged on one of these views.
        /// </summary>
        protected HashSet<CheckableLinearLayout> childCheckableViews = new HashSet<CheckableLinearLayout>();
        /// <summary>
        /// Remembers the checked state per list position. It is filled the first time a position is
        /// bound, updated when a recycled view leaves a position, and is never cleared, so after the
        /// list changes a position keeps the state of whatever job sat there before.
        /// </summary>
        protected Dictionary<int, bool> _checkedIds = new Dictionary<int, bool>();

        public ScheduleJobListAdapter(Activity context, IList<JobEntity> jobs)
            : base()
        {
            this.context = context;
            this.items = jobs;
        }

        /// <summary>
        /// Returns the first selected job, or null if none is selected. HashSet enumeration order
        /// is not defined, so "first" is not tied to the list position.
        /// </summary>
        public JobEntity SelectedItem => SelectedItems.DefaultIfEmpty().FirstOrDefault();

        /// <summary>
        /// Maps each checked view back to a job through the position stored under the JobPosition
        /// tag, which GetView sets on each row it binds.
        /// </summary>
        public JobEntity[] SelectedItems => childCheckableViews.Where(v => v != null && v.Checked)
            .Select(v => items[(int)v.GetTag(Resource.Id.JobPosition)])
            .ToArray();

        public int[] GetCheckedPositions() => childCheckableViews.Where(v => v != null && v.Checked)
            .Select(v => (int)v.GetTag(Resource.Id.JobPosition))
            .ToArray();

        /// <summary>
        /// Unchecks every tracked view, then checks only the views whose position tag is in
        /// positions. With positions {2, 5} and views tagged 0 to 4, only the view tagged 2 ends up
        /// checked, and position 5 is skipped.
        /// </summary>
        public void SetCheckedPositions(int[] positions)
        {
            foreach (CheckableLinearLayout view in childCheckableViews)
            {
                view.Checked = false;
            }

            foreach (CheckableLinearLayout view in childCheckableViews.Where(v => positions.Contains((int)v.GetTag(Resource.Id.JobPosition))))
            {
                view.Checked = true;
            }
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override JobEntity this[int position]
        {
            get
            {
                if (items != null)
                {
                    return items[position];
                }
                return null;
            }
        }

        public override int Count
        {
            get
            {
                if (items != null)
                {
                    return items.Count;
                }
                return 0;
            }
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            if (convertView == null)
            {
                convertView = LayoutInflater.From(context).Inflate(Resource.Layout.ScheduleJobItem, parent, false);
            }

            var item = items[position];

            // Set the ident for this item
            convertView.Id = item.JobId;

            var job = items[position];

            var ibtnRejectPendingJob = convertView.FindViewById(Resource.Id.ibtnRejectPendingJob);
            // The JobId tag tells the activity's click handler which job to reject. The hard cast
            // throws InvalidCastException if the context does not implement View.IOnClickListener.
            ibtnRejectPendingJob.SetTag(Resource.Id.pslQueuedJobRejectAction, item.JobId);
            ibtnRejectPendingJob.SetOnClickListener((View.IOnClickListener)context);

            var txtJobTicketNo = convertView.FindViewById<TextView>(Resource.Id.txtJobTicketNo);
            var txtJobType = convertView.FindViewById<TextView>(Resource.Id.txtJobType);
            var txtJobAddress = convertView.FindViewById<TextView>(Resource.Id.txtJobAddress);
            var txtJobMaterial = convertView.FindViewById<TextView>(Resource.Id.txtJobMaterial);

            var layoutReturning = convertView.FindViewById<LinearLayout>(Resource.Id.layoutReturning);
            var txtJobReturning = convertView.FindViewById<TextView>(Resource.Id.txtJobReturning);

            // Both returning indicators are reset on each bind so a recycled view does not keep
            // them. They are shown again only in the queued-by-driver branch below.
            layoutReturning.Visibility = ViewStates.Gone;
            txtJobReturning.Visibility = ViewStates.Gone;

            // Falls back to the Medium colour when ActionTypeEnum matches no case.
            var actionType = ColorsUtilities.Medium;

            switch (job.ActionTypeEnum)
            {
                case ActionType.Collect:
                    actionType = ColorsUtilities.Collect;
                    break;
                case ActionType.Exchange:
                    actionType = ColorsUtilities.Exchange;
                    break;
                case ActionType.Deliver:
                    actionType = ColorsUtilities.Deliver;
                    break;
                case ActionType.Tip:
                    actionType = ColorsUtilities.Tip;
                    break;
                case ActionType.Other:
                    actionType = ColorsUtilities.Other;
                    break;
                case ActionType.Medium:
                    actionType = ColorsUtilities.Medium;
                    break;
            }

            // actionType holds a colour resource id, which is resolved against the context here.
            Color colour = new Color(ContextCompat.GetColor(context, actionType));

            // Format job ticket no + site name
            SpannableString jobTicketSiteString;
            string textTicketSiteString = string.Empty;
            // Holds how many leading characters get the colour and bold style; 0 means no styling.
            int jobTicketSiteTicketSpan = 0;

            // Cases: ticket "T123" and site "Acme" give "T123 - Acme" with "T123" styled. A ticket
            // alone is styled in full. A site alone stays unstyled. With neither, the
            // no-site-details string is shown and styled in full.
            if (!string.IsNullOrWhiteSpace(job.TicketNo))
            {
                jobTicketSiteTicketSpan = job.TicketNo.Length;
                if (!string.IsNullOrWhiteSpace(job.SiteName))
                {
                    textTicketSiteString = job.TicketNo + " - " + job.SiteName;
                }
                else
                {
                    textTicketSiteString = job.TicketNo;
                }

                jobTicketSiteString = new SpannableString(job.TicketNo + " - " + job.SiteName);
                jobTicketSiteString.SetSpan(new ForegroundColorSpan(colour), 0, job.TicketNo.Length, SpanTypes.ExclusiveExclusive);
                jobTicketSiteString.SetSpan(new StyleSpan(TypefaceStyle.Bold), 0, job.TicketNo.Length, SpanTypes.ExclusiveExclusive);
            }
            else if (!string.IsNullOrWhiteSpace(job.SiteName))
                textTicketSiteString = job.SiteName;
            else
            {
                textTicketSiteString = context.Resources.GetString(Resource.String.str_no_site_details);
                jobTicketSiteTicketSpan = textTicketSiteString.Length;
            }

            jobTicketSiteString = new SpannableString(textTicketSiteString);
            jobTicketSiteString.SetSpan(new ForegroundColorSpan(colour), 0, jobTicketSiteTicketSpan, SpanTypes.ExclusiveExclusive);
            jobTicketSiteString.SetSpan(new StyleSpan(TypefaceStyle.Bold), 0, jobTicketSiteTicketSpan, SpanTypes.ExclusiveExclusive);
            txtJobTicketNo.SetText(jobTicketSiteString, TextView.BufferType.Spannable);

            // Format the other details
            var others = new List<string>()
            {
                job.ContainerTypeDescription,
                job.Quantity == default ? "" : job.Quantity.ToString(),
                job.MaterialDescription
            };
            // A zero quantity becomes an empty string, and empty entries are then dropped. For
            // example, "Collect: Skip, 2, Wood", or just "Collect: " when all three parts are
            // empty.
            txtJobType.Text = job.ActionDescription + ": " + string.Join(", ", others.Where(x => !string.IsNullOrEmpty(x)));
            // The marquee repeats without end (-1), and it scrolls only while the view is
            // selected, so Selected is set last.
            txtJobType.Ellipsize = global::Android.Text.TextUtils.TruncateAt.Marquee;
            txtJobType.SetMarqueeRepeatLimit(-1);
            txtJobType.SetSingleLine(true);
            txtJobType.SetHorizontallyScrolling(true);
            txtJobType.Selected = true;


            // Set the serial/tag parameters
            var txtSerialTagNo = convertView.FindViewById<TextView>(Resource.Id.txtSerialTagNo);
            // This is null unless the job is an Exchange or Tip job with a removed serial or tag,
            // and the row is hidden in that case.
            string serialOrTag = this.GetSerialOrTagText(job);
            if (!string.IsNullOrEmpty(serialOrTag))
            {
                txtSerialTagNo.Text = serialOrTag;
                txtSerialTagNo.Visibility = ViewStates.Visible;
                txtSerialTagNo.Ellipsize = global::Android.Text.TextUtils.TruncateAt.Marquee;
                txtSerialTagNo.SetMarqueeRepeatLimit(-1);
                txtSerialTagNo.SetSingleLine(true);
                txtSerialTagNo.SetHorizontallyScrolling(true);
                txtSerialTagNo.Selected = true;
            }
            else
            {
                txtSerialTagNo.Visibility = ViewStates.Gone;
                // Clearing Selected stops the marquee that a recycled view may still be running.
                txtSerialTagNo.Selected = false;
            }

            txtJobAddress.Text = job.CustomAddressBuilder(true, true, true, true, true, true, true);
            txtJobAddress.Ellipsize = global::Android.Text.TextUtils.TruncateAt.Marquee;
            txtJobAddress.SetMarqueeRepeatLimit(-1);
            txtJobAddress.SetSingleLine(true);
            txtJobAddress.SetHorizontallyScrolling(true);
            txtJobAddress.Selected = true;

            txtJobMaterial.Text = FormatCodeDetails(job);
            txtJobMaterial.Ellipsize = global::Android.Text.TextUtils.TruncateAt.Marquee;
            txtJobMaterial.SetMarqueeRepeatLimit(-1);
            txtJobMaterial.SetSingleLine(true);
            txtJobMaterial.SetHorizontallyScrolling(true);
            txtJobMaterial.Selected = true;

            // The material row collapses when FormatCodeDetails finds no AR, EWC or SIC code.
            if (string.IsNullOrEmpty(txtJobMaterial.Text))
            {
                txtJobMaterial.Visibility = ViewStates.Gone;
            }
            else
            {
                txtJobMaterial.Visibility = ViewStates.Visible;
            }

            var imageJobTimeInCarry = convertView.FindViewById<ImageView>(Resource.Id.imageJobTimeInCarry);
            var imageJobTimeIn = convertView.FindViewById<ImageView>(Resource.Id.imageJobTimeIn);
            // Both icons are cleared first. A time-in alone shows the time-in icon, time-in with
            // time-out shows the carry icon, and no time-in shows neither.
            imageJobTimeInCarry.Visibility = ViewStates.Gone;
            imageJobTimeIn.Visibility = ViewStates.Gone;
            if (job.TimeInCustomerSite.HasValue)
            {
                if (job.TimeOutCustomerSite.HasValue)
                {
                    imageJobTimeInCarry.Visibility = ViewStates.Visible;
                }
                else
                {
                    imageJobTimeIn.Visibility = ViewStates.Visible;
                }
            }
            // Only checkable row layouts take part in the checked-state tracking.
            if (convertView is CheckableLinearLayout)
            {
                CheckableLinearLayout checkableLayout = convertView as CheckableLinearLayout;
                childCheckableViews.Add(checkableLayout);
                // A recycled view first hands its state back to the position it showed before.
                if (checkableLayout.GetTag(Resource.Id.JobPosition) != null)
                {
                    // Before the view is retagged, its current checked state is saved under the
                    // position it showed before, so that state is not lost when the view moves to
                    // a new position.
                    _checkedIds[(int)checkableLayout.GetTag(Resource.Id.JobPosition)] = checkableLayout.Checked;
                }
                checkableLayout.SetTag(Resource.Id.JobPosition, position);

                // The first binding of a position starts unchecked. Later bindings push the
                // remembered state back onto the recycled view.
                if (_checkedIds.ContainsKey(position))
                {
                    checkableLayout.Checked = _checkedIds[position];
                }
                else
                {
                    _checkedIds.Add(position, false);
                    checkableLayout.Checked = false;
                }
            }
            convertView.RequestLayout();

            // Jobs view overlay set tag and click listener
            var viewJobOverlay = convertView.FindViewById(Resource.Id.viewJobOverlay);

            // The overlays carry the JobId under their own tag keys. Unlike the reject button,
            // they use a soft cast, so if the context is not a click listener, they get no
            // listener at all.
            viewJobOverlay.SetTag(Resource.Id.JobId, items[position].JobId);
            var overlayOnClickListener = context as View.IOnClickListener;
            if (overlayOnClickListener != null)
            {
                viewJobOverlay.SetOnClickListener(overlayOnClickListener);
            }

            // Job timeout overlay set tag and click listener
            var viewJobTimeOut = convertView.FindViewById(Resource.Id.viewJobTimeOut);
            viewJobTimeOut.SetTag(Resource.Id.JobIdTimeOut, items[position].JobId);
            if (overlayOnClickListener != null)
            {
                viewJobTimeOut.SetOnClickListener(overlayOnClickListener);
            }


            // A job not yet queued by the driver shows the job overlay. A queued job shows the
            // time-out view and the returning label instead.
            if (!job.QueuedByDriverTimestamp.HasValue)
            {
                viewJobOverlay.Visibility = ViewStates.Visible;
                viewJobTimeOut.Visibility = ViewStates.Gone;
            }
            else
            {
                viewJobOverlay.Visibility = ViewStates.Gone;
                viewJobTimeOut.Visibility = ViewStates.Visible;
                // Show mobile ready icon at all times if it job has been returned from mobile.
                layoutReturning.Visibility = ViewStates.Visible;
                // The format string is filled with an empty argument, so any placeholder in the
                // resource renders as nothing.
                txtJobReturning.Text = string.Format(context.Resources.GetString(Resource.String.ret_job_returning), string.Empty);
                txtJobReturning.Visibility = ViewStates.Visible;
            }

            return convertView;
        }

        public override void NotifyDataSetChanged()
        {
            // The order matters: positions are read from the view tags before the base refresh,
            // and are reapplied to the tracked views after it.
            var checkedPositions = GetCheckedPositions();
            base.NotifyDataSetChanged();
            SetCheckedPositions(checkedPositions);
        }

        public override void UnregisterDataSetObserver(DataSetObserver observer)
        {
            // A null observer is ignored rather than passed to the base class.
            if (observer != null)
                base.UnregisterDataSetObserver(observer);
        }

        /// <summary>
        /// Copies the jobs into a new list, so later changes to refreshedItems do not reach the
        /// adapter. No change notification is raised here.
        /// </summary>
        public void SetItems(IList<JobEntity> refreshedItems)
        {
            // Refresh item list
            items = new List<JobEntity>();
            foreach (var job in refreshedItems)
            {
                items.Add(job);
            }
        }

        public int? GetItemPosition(int jobId)
        {
            // Returns the index of the first job with a matching JobId, or null when none matches.
            var job = items.FirstOrDefault(x => x.JobId == jobId);

            if (job != null)
            {
                return items.IndexOf(job);
            }
            return null;
        }

        private string GetSerialOrTagText(JobEntity job)
        {
            // Only Exchange and Tip jobs show a removed serial or tag number.
            if (job.ActionTypeEnum != ActionType.Exchange && job.ActionTypeEnum != ActionType.Tip) return null;

            string serialNo = null;
            string tagNo = null;

            if (job is ContainerJobEntity cj)
            {
                serialNo = cj.RemovedSerialNo;
            }

            tagNo = job.RemovedTag;

            // The serial number, which only ContainerJobEntity jobs have, wins over the tag. With
            // a blank serial and tag "T9", the result is the TN label followed by ": T9".
            if (!(string.IsNullOrWhiteSpace(serialNo))) return this.context.Resources.GetString(Resource.String.str_SN) + ": " + serialNo;
            if (!(string.IsNullOrWhiteSpace(tagNo))) return this.context.Resources.GetString(Resource.String.str_TN) + ": " + tagNo;

            return null;
        }

        private string FormatCodeDetails(JobEntity job)
        {
            // Parts are joined with a trailing ", " after the AR and EWC codes, then trimmed at
            // the end. The SIC check uses SICCode, but the text shown is FormattedSICCode.
            string jobDetails = string.Empty;

            if (!string.IsNullOrEmpty(job.ARAccountCode))
                jobDetails += this.context.Resources.GetString(Resource.String.str_customer_code) + ": " + job.ARAccountCode + ", ";

            if (!string.IsNullOrEmpty(job.EWCCode))
                jobDetails += this.context.Resources.GetString(Resource.String.str_ewc_code) + ": " + job.EWCCode + ", ";

            if (!string.IsNullOrEmpty(job.SICCode))
                jobDetails += this.context.Resources.GetString(Resource.String.str_sic_code) + ": " + job.FormattedSICCode;

            // Strips a trailing ", " left when SIC is absent. For example, only AR code "A1" gives
            // the customer code label followed by ": A1, ", which trims to end at "A1".
            if (!string.IsNullOrEmpty(jobDetails) && jobDetails.Length > 1 && jobDetails.Substring(jobDetails.Length - 2) == ", ")
                jobDetails = jobDetails.Substring(0, jobDetails.Length - 2);

            return jobDetails;
        }
    }
}
