using System.Collections.Generic;
using Android.Content;
using Android.Views;
using Android.Widget;
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android
{
    using View = global::Android.Views.View;

    /// <summary>
    /// Simple job list adapter for list of jobs with Ticket No, Site location and Action details.
    /// </summary>
    public class SimpleJobListAdapter : BaseAdapter<JobEntity>
    {
        #region SimpleJobList Adapter members

        // List of jobs to bind to adapter.
        private IList<JobEntity> _jobs;

        // Context of the current activity
        protected Context _context;

        /// <summary>
        /// Initializes a new instance of the <see cref="SimpleJobListAdapter"/> class.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="jobs">The list of jobs to display.</param>
        public SimpleJobListAdapter(Context context, IList<JobEntity> jobs)
            : base()
        {
            _context = context;
            _jobs = jobs;
        }

        /// <summary>
        /// Sets the list of jobs to populate the data set.
        /// </summary>
        /// <param name="jobs">The list of jobs.</param>
        public void SetJobs(IList<JobEntity> jobs)
        {
            _jobs = jobs;
            NotifyDataSetChanged();
        }

        #endregion SimpleJobList Adapter members

        #region BaseAdapter<JobEntity> overrides

        /// <summary>
        /// Gets the job item identifier.
        /// </summary>
        /// <param name="position">The position.</param>
        /// <returns>The item id, which is the position/index</returns>
        public override long GetItemId(int position)
        {
            // The id is the position, so it is only stable while the list order is unchanged.
            return position;
        }

        /// <summary>
        /// Get Job item at the selected position in the list
        /// </summary>
        /// <param name="position">Position/index of the item in the list.</param>
        /// <returns>The selected job item</returns>
        public override JobEntity this[int position]
        {
            get { return _jobs[position]; }
        }

        /// <summary>
        /// Gets the number of items in the list of jobs.
        /// </summary>
        public override int Count
        {
            // The job list must not be null. Count and the indexer access it directly.
            get { return _jobs.Count; }
        }

        /// <summary>
        /// Get the view item: populate the Job Ticket No, Job Location and Job Action fields.
        /// </summary>
        /// <param name="position">Position/Index/Current Item of the currently selected item in the data set.</param>
        /// <param name="convertView">An already constructed view to reuse, or null.</param>
        /// <param name="parent">Parent control.</param>
        /// <returns>The populated view</returns>
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            if (convertView == null)
            {
                convertView = LayoutInflater.From(_context).Inflate(Resource.Layout.SimpleJobListItem, parent, false);
            }

            var job = _jobs[position];

            var txtJobTicketNo = convertView.FindViewById<TextView>(Resource.Id.txtJobTicketNoList);
            txtJobTicketNo.Text = job.TicketNo;

            var txtJobLocation = convertView.FindViewById<TextView>(Resource.Id.txtJobLocation);
            // Blank fields still leave their separators. For example, an empty site name gives ",
            // 1 High St".
            txtJobLocation.Text = string.Format("{0}, {1}", job.SiteName, job.Address);

            var txtJobAction = convertView.FindViewById<TextView>(Resource.Id.txtJobAction);
            // The action line always shows both separators even when the container or material
            // description is empty.
            txtJobAction.Text = string.Format("{0}: {1}, {2}", job.ActionDescription, job.ContainerTypeDescription,
                job.MaterialDescription);
            return convertView;
        }

        #endregion BaseAdapter<JobEntity> overrides
    }
}
