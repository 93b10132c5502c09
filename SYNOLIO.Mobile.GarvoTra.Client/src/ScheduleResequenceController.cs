/*
 * Lets the user reorder the jobs of either a schedule or a route. On initialisation each original
 * entity is copied into JobsCopy, so moves only change the copies. Move up and move down swap the
 * Position values of neighbouring copies, and RefreshView sorts them and hands them to the view.
 * On save, every copy whose Position differs from its original is broadcast as a reposition post,
 * and the updated original is saved. Whenever OriginalScheduleJobs is set it takes priority, and
 * OriginalRouteJobs is ignored in every branch.
 */
using SYNOLIO.Mobile.GarvoTra.Client.Util;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client.Broadcast.Entity;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SYNOLIO.Mobile.GarvoTra.Client
{
    public class ScheduleResequenceController : GarvoTraBaseController<View.IScheduleResequenceView>
    {
        /// <summary>
        /// Captured in OnDeactivated and given back to the view in OnActivated, so the selection
        /// survives the view being hidden.
        /// </summary>
        private object _selectedJob;

        public ScheduleEntity Schedule { get; set; }

        public IList<JobEntity> OriginalScheduleJobs { get; set; }

        public IList<RouteJobEntity> OriginalRouteJobs { get; set; }

        /// <summary>
        /// Typed dynamic so that the same move and save code can read JobId, RouteJobId and
        /// Position from either entity type, with members resolved at run time.
        /// </summary>
        public IList<dynamic> JobsCopy { get; set; }
        protected List<ActionEntity> Actions { get; set; }
        protected List<MaterialEntity> Materials { get; set; }

        public ScheduleResequenceController(SYNOLIO.Broadcast.IBroadcastController broadcastController, Mobile.Client.IToaster toaster)
            : base(broadcastController, toaster)
        {
            Actions = new List<ActionEntity>();
            Materials = new List<MaterialEntity>();
        }

        public override void AttachView(View.IScheduleResequenceView viewType)
        {
            viewType.Save += OnSave;
            viewType.Cancel += OnCancel;
            viewType.MoveUp += OnMoveUp;
            viewType.MoveDown += OnMoveDown;
        }

        private void OnSave()
        {

            if (OriginalScheduleJobs != null)
            {
                // Add any re-sequenced jobs
                foreach (var job in JobsCopy)
                {
                    // Copies with no matching original, or whose Position is unchanged, produce no
                    // messages.
                    JobEntity j = OriginalScheduleJobs.FirstOrDefault(j => j.JobId == job.JobId);
                    if (j != null && j.Position != job.Position)
                    {
                        var jobReposition = new JobRepositionEntity();
                        jobReposition.JobId = job.JobId;
                        jobReposition.Position = (int)job.Position;
                        Broadcast(new PostEntityMessage<JobRepositionEntity>(jobReposition));

                        var originalJob = OriginalScheduleJobs.FirstOrDefault(j => j.JobId == job.JobId);
                        // The original is updated in place so the save message and CloseResult
                        // carry the new position. Job subtypes other than collection and container
                        // throw.
                        originalJob.Position = job.Position;

                        if (originalJob is CollectionJobEntity)
                            Broadcast(new SaveEntityMessage<CollectionJobEntity>(originalJob as CollectionJobEntity));
                        else if (originalJob is ContainerJobEntity)
                            Broadcast(new SaveEntityMessage<ContainerJobEntity>(originalJob as ContainerJobEntity));
                        else
                            throw new NotImplementedException();
                    }
                }

                // The caller receives the originals sorted by their new positions. The route
                // branch sets no CloseResult.
                CloseResult = OriginalScheduleJobs.OrderBy(j => j.Position).ToList();
            }
            else if (OriginalRouteJobs != null)
            {
                // Add any re-sequenced jobs
                foreach (var job in JobsCopy)
                {

                    RouteJobEntity j = OriginalRouteJobs.FirstOrDefault(j => j.RouteJobId == job.RouteJobId);
                    if (j != null && j.Position != job.Position)
                    {
                        var jobReposition = new JobRepositionEntity();
                        jobReposition.JobId = job.RouteJobId;
                        jobReposition.Position = job.Position;
                        Broadcast(new PostEntityMessage<JobRepositionEntity>(jobReposition));

                        var originalJob = OriginalRouteJobs.FirstOrDefault(j => j.RouteJobId == job.RouteJobId);
                        originalJob.Position = job.Position;

                        Broadcast(new SaveEntityMessage<RouteJobEntity>(originalJob));
                    }
                }
            }

            // As they are updating in the background there might not be a valid reference to the original OnClosed callback, therefore just close the view on save.
            Close();
            // Both the controller and its view are closed.
            View.Close();

        }

        private void OnCancel()
        {
            Close();
        }


        private void OnMoveDown()
        {
            object job = null;

            if (OriginalScheduleJobs != null)
                job = View.GetSelectedJob<JobEntity>();
            else if (OriginalRouteJobs != null)
                job = View.GetSelectedJob<RouteJobEntity>();

            // IndexOf returns -1 when the selected job is not in JobsCopy or nothing is selected,
            // and then no swap happens. The last item and items with a non-positive Position are
            // not moved. For example, with positions 1, 2, 3 and index 0 selected, the swap gives
            // 2, 1, 3.
            int oldPosition = JobsCopy.IndexOf(job);
            if ((oldPosition >= 0) && (oldPosition < JobsCopy.Count - 1) && ((int)JobsCopy[oldPosition].Position > 0))
            {
                int oldPos = (int)JobsCopy[oldPosition].Position;
                JobsCopy[oldPosition].Position = (int)JobsCopy[oldPosition + 1].Position;
                JobsCopy[oldPosition + 1].Position = oldPos;

                // Route copies are re-sorted here because RefreshView only sorts in schedule mode.
                if (OriginalRouteJobs != null)
                    JobsCopy = JobsCopy.OrderBy(o => o.Position).ToList();
            }

            RefreshView();
        }

        private void RefreshView()
        {
            if (OriginalScheduleJobs != null)
            {
                // The callbacks fill Actions and Materials through SetActions and SetMaterials.
                Broadcast(new GetAllEntitiesMessage<ActionEntity>((actions) => SetActions(actions)));
                MaterialHelper.GetMaterials(this, false, false, (materials) => SetMaterials(materials));

                // Sorting by Position turns the swapped values into the displayed order. Each copy
                // then has its details refreshed before the list goes to the view.
                JobsCopy = JobsCopy.OrderBy(j => j.Position).ToList();
                for (int i = 0; i < JobsCopy.Count; ++i)
                    // The following dynamic call can be replaced by the static type. When we move to decouple on only entity projects, the dynamic call will need to be used.
                    JobHelper.RefreshJobDetails(this, JobsCopy[i]);
            }

            View.SetJobs(JobsCopy);
        }

        private void OnMoveUp()
        {
            object job = null;

            if (OriginalScheduleJobs != null)
                job = View.GetSelectedJob<JobEntity>();
            else if (OriginalRouteJobs != null)
                job = View.GetSelectedJob<RouteJobEntity>();

            int oldPosition = JobsCopy.IndexOf(job);
            // Moving up needs a previous item, and both the selected item and its neighbour must
            // have a positive Position. For example, with positions 1, 2, 3 and index 2 selected,
            // the result is 1, 3, 2, which sorts to put that job second.
            if ((oldPosition > 0) && ((int)JobsCopy[oldPosition].Position > 0) && ((int)JobsCopy[oldPosition - 1].Position > 0))
            {
                int oldPos = (int)JobsCopy[oldPosition].Position;
                JobsCopy[oldPosition].Position = JobsCopy[oldPosition - 1].Position;
                JobsCopy[oldPosition - 1].Position = oldPos;

                if (OriginalRouteJobs != null)
                    JobsCopy = JobsCopy.OrderBy(o => o.Position).ToList();
            }
            RefreshView();
        }

        protected override void OnInitialised(object sender, EventArgs e)
        {
            base.OnInitialised(sender, e);

            // Rebuilt on every initialisation. If neither original list is set, it stays empty.
            JobsCopy = new List<object>();
            if (OriginalScheduleJobs != null)
            {
                View.SetTitle(true);

                foreach (JobEntity OriginalJob in OriginalScheduleJobs)
                {
                    JobEntity job = null;

                    if (OriginalJob is CollectionJobEntity)
                        job = new CollectionJobEntity();
                    else if (OriginalJob is ContainerJobEntity)
                        job = new ContainerJobEntity();
                    else
                        throw new NotImplementedException();

                    // Edits go to the copy, so the originals stay unchanged until save or are left
                    // untouched on cancel.
                    Mobile.Entity.Util.CopyHelper.CopyEntity(OriginalJob, job);
                    JobsCopy.Add(job);
                }
            }
            else if (OriginalRouteJobs != null)
            {
                View.SetTitle(false);

                foreach (RouteJobEntity OriginalJob in OriginalRouteJobs)
                {
                    RouteJobEntity job = new RouteJobEntity();
                    Mobile.Entity.Util.CopyHelper.CopyEntity(OriginalJob, job);
                    JobsCopy.Add(job);
                }
            }
        }

        protected override void OnActivated(object sender, EventArgs e)
        {
            base.OnActivated(sender, e);
            RefreshView();
            // The selection is restored after RefreshView, because SetJobs replaces the view's
            // list.
            View.SetSelectedJob(_selectedJob);
        }

        protected override void OnDeactivated(object sender, EventArgs e)
        {
            base.OnDeactivated(sender, e);

            if (OriginalScheduleJobs != null)
                _selectedJob = View.GetSelectedJob<JobEntity>();
            else if (OriginalRouteJobs != null)
                _selectedJob = View.GetSelectedJob<RouteJobEntity>();
        }

        /// <summary>
        /// The list is cleared before adding, so repeated refreshes replace the actions instead of
        /// piling them up.
        /// </summary>
        public void SetActions(IList<ActionEntity> actions)
        {
            Actions.Clear();
            Actions.AddRange(actions);
        }

        public void SetMaterials(IList<MaterialEntity> materials)
        {
            // The list is cleared before adding, so each refresh keeps only the latest materials.
            Materials.Clear();
            Materials.AddRange(materials);
        }
    }
}
