using System.Collections.Generic;
using Android.Content;
using Android.Views;
using Android.Widget;
using SYNOLIO.Mobile.GarvoTra.Entity;
using Android.Text;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android
{
    using View = global::Android.Views.View;

    /// <summary>
    /// Base adapter class for Schedule list items.
    /// </summary>
    public class ScheduleListAdapter : BaseAdapter<ScheduleEntity>
    {
        #region Schedule Adapter members

        private IList<ScheduleEntity> _schedules;
        protected Context _context;

        /// <summary>
        /// Initializes a new instance of the <see cref="ScheduleListAdapter"/> class.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="schedules">The schedules.</param>
        public ScheduleListAdapter(Context context, IList<ScheduleEntity> schedules)
            : base()
        {
            _context = context;
            _schedules = schedules;
        }

        /// <summary>
        /// Sets the schedules.
        /// </summary>
        /// <param name="schedules">The schedules.</param>
        public void SetSchedules(IList<ScheduleEntity> schedules)
        {
            _schedules = schedules;
            NotifyDataSetChanged();
        }

        #endregion Schedule Adapter members

        #region BaseAdapter<ScheduleEntity> overrides

        /// <summary>
        /// Gets schedule Id when binding this view
        /// </summary>
        /// <param name="position">Position/index of the item</param>
        /// <returns>Returns the schedule Id of an item.</returns>
        public override long GetItemId(int position)
        {
            // Unlike the job adapters, the item id here is the schedule id rather than the
            // position.
            return _schedules[position].ScheduleId;
        }

        /// <summary>
        /// Get Schedule item
        /// </summary>
        /// <param name="position">Position/index of the item in the list</param>
        /// <returns>The item at the selected position</returns>
        public override ScheduleEntity this[int position]
        {
            get { return _schedules[position]; }
        }

        /// <summary>
        /// Gets the number of items in the schedule list.
        /// </summary>
        public override int Count
        {
            // The schedule list must not be null. The count and indexer read it without a check.
            get { return _schedules.Count; }
        }

        /// <summary>
        /// Get the View Item
        /// </summary>
        /// <param name="position">Position of the Currently Selected Item</param>
        /// <param name="convertView">Allows you to reuse an already constructed View</param>
        /// <param name="parent">Parent Control</param>
        /// <returns>The Items View</returns>
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            if (convertView == null)
            {
                convertView = LayoutInflater.From(_context).Inflate(Resource.Layout.ScheduleItem, parent, false);
            }

            var schedule = _schedules[position];

            // The icon is optional in the layout, so the null check lets layouts without it reuse
            // this adapter.
            var imageView = convertView.FindViewById<ImageView>(Resource.Id.iconManifestRequired);

            if (imageView != null)
            {
                // Collection schedules show an icon only when a manifest is required, while
                // container schedules always show one. Invisible, rather than Gone, keeps the row
                // alignment when there is no icon.
                if (schedule is CollectionScheduleEntity && schedule.IsManifestRequired)
                {
                    imageView.SetImageResource(Resource.Drawable.showmetadata10);
                    imageView.Visibility = ViewStates.Visible;
                }
                else if (schedule is ContainerScheduleEntity)
                {
                    imageView.SetImageResource(Resource.Drawable.cargo3);
                    imageView.Visibility = ViewStates.Visible;
                }
                else
                {
                    imageView.Visibility = ViewStates.Invisible;
                }
            }

            var txtScheduleDescription = convertView.FindViewById<TextView>(Resource.Id.txtScheduleDescription);
            txtScheduleDescription.Text = schedule.Description;

            var txtScheduleStarted = convertView.FindViewById<TextView>(Resource.Id.txtScheduleStarted);
            // The started label reads "finished" once a start time is recorded. It shows the
            // action still open to the driver, not the current state.
            txtScheduleStarted.Text = schedule.IsStartTimeRecorded
                ? _context.Resources.GetString(Resource.String.str_schedule_finished)
                : _context.Resources.GetString(Resource.String.str_schedule_started);

            var txtScheduleDate = convertView.FindViewById<TextView>(Resource.Id.txtScheduleDate);
            txtScheduleDate.Text = schedule.ScheduledDate.ToShortDateString();

            var txtScheduleJobCount = convertView.FindViewById<TextView>(Resource.Id.txtScheduleJobCount);
            // The layout decides where the job count goes. With a count view the number is shown
            // there. Without one, the count is appended to the description, as in "Round A (5)",
            // and only when it is above zero.
            if (txtScheduleJobCount != null)
            {
                // Marquee for schedule start/stop label 
                txtScheduleStarted.Ellipsize = TextUtils.TruncateAt.Marquee;
                txtScheduleStarted.SetMarqueeRepeatLimit(-1);
                txtScheduleStarted.SetSingleLine(true);
                txtScheduleStarted.SetHorizontallyScrolling(true);
                txtScheduleStarted.Selected = true;

                txtScheduleJobCount.Text = schedule.JobsCount.ToString();
            }
            else if (schedule.JobsCount > 0)
            {
                // Add job count to description
                var txtScheduleDescriptionText = string.Format("{0} ({1})", schedule.Description, schedule.JobsCount.ToString());

                txtScheduleDescription.Text = txtScheduleDescriptionText;
            }
            return convertView;
        }

        #endregion BaseAdapter<ScheduleEntity> overrides
    }
}
