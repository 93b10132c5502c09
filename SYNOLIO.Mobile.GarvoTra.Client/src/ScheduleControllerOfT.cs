/*
 * Drives one schedule screen. AttachView wires every view event to a handler. OnInitialised sets
 * up the map and reads two system configuration values, and each OnActivated reloads the job list,
 * completes queued jobs whose grace period has passed, and reloads messages. All storage and
 * navigation work goes out as broadcast messages, with results returned in callbacks. Job and
 * schedule actions branch on the entity's concrete type, container or collection, to choose the
 * generic message type. The cached scheduleJobs list and the view's PendingJobs and QueuedJobs are
 * rebuilt by RefreshJobs and read by resequencing and auto-completion.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.GarvoTra.Client.Breaks;
using SYNOLIO.Mobile.GarvoTra.Client.Util;
using SYNOLIO.Mobile.GarvoTra.Client.View;
using SYNOLIO.Mobile.GarvoTra.Client.Weighing;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.BluetoothPrinter;
using SYNOLIO.Mobile.Client.Broadcast.Bluetooth;
using SYNOLIO.Mobile.Client.Broadcast.Controller;
using SYNOLIO.Mobile.Client.Broadcast.Dialog;
using SYNOLIO.Mobile.Client.Broadcast.Entity;
using SYNOLIO.Mobile.Client.Request.Dialog;
using SYNOLIO.Mobile.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client
{
    /// <summary>
    /// Screen controller for one schedule: its job list, the job editors, schedule start, events,
    /// breaks, messages and history. Schedule must be set before initialisation.
    /// </summary>
    public abstract class ScheduleController<ViewType> : GarvoTraBaseController<ViewType>
        where ViewType : IScheduleView
    {
        /// <summary>
        /// Read by nearly every handler without a null check; its concrete type, container or
        /// collection schedule, decides which job type is loaded and which entity messages are
        /// sent.
        /// </summary>
        public ScheduleEntity Schedule { get; set; }

        /// <summary>
        /// Set from the view's SelectJob event and handed back to the view after each job list
        /// refresh.
        /// </summary>
        public JobEntity SelectedJob { get; set; }

        /// <summary>
        /// The system configuration switch "MobileJobDocketPrinting", read when the screen opens.
        /// </summary>
        protected bool MobileJobDocketPrinting { get; private set; }

        /// <summary>
        /// Every job returned for the schedule, sorted by Position, including complete and rejected
        /// ones; replaced on each RefreshJobs result and copied for the resequence screen.
        /// </summary>
        private List<JobEntity> scheduleJobs = new List<JobEntity>();

        protected ScheduleController(IBroadcastController broadcastController, IToaster toaster)
            : base(broadcastController, toaster)
        {
        }

        /// <summary>
        /// The two open events differ only in the editor page passed to OpenJob, and the five
        /// record events differ only in the screen type passed to ShowEventController. Each call
        /// adds another subscription with +=, so handlers are not replaced.
        /// </summary>
        public override void AttachView(ViewType viewType)
        {
            viewType.SelectJob += OnSelectJob;
            viewType.OpenJob += job => OpenJob(job, JobEditorController.Page_Job);
            viewType.OpenJobForImages += job => OpenJob(job, JobEditorController.Page_Images);
            viewType.CompleteJob += OnCompleteJob;
            viewType.PreviewPrintJob += job => View.ShowPrintPreviewDialog(JobTicketPrintHelper.GetPrinterLines(job, this));
            viewType.PrintJob += OnPrintJob;
            viewType.RejectJob += OnRejectJob;
            viewType.RecordJobStartTime += OnRecordJobStartTime;
            viewType.RecordJobEndTime += OnRecordJobEndTime;
            // Changing the search text reloads jobs through a broadcast rather than refiltering
            // the cached list.
            viewType.FilterJobs += RefreshJobs;
            viewType.StartSchedule += OnStartSchedule;
            viewType.CompleteSchedule += OnCompleteSchedule;
            viewType.RejectSchedule += OnRejectSchedule;
            viewType.UnQueueJob += OnUnQueueJob;
            viewType.SaveAndPostJobs += OnSaveAndPostJobs;
            viewType.Resequence += OnResequence;
            viewType.ShowHistory += OnShowHistory;
            viewType.OnBreak += OnStartBreak;
            viewType.RecordEvent += () => ShowEventController(typeof(EventTypeSelectorController));
            viewType.RecordBlockageEvent += () => ShowEventController(typeof(RoadBlockageController));
            viewType.RecordDisposalEvent += () => ShowEventController(typeof(DisposalTripController));
            viewType.RecordMiscEvent += () => ShowEventController(typeof(MiscTimeSinkController));
            viewType.RecordRefuelEvent += () => ShowEventController(typeof(RefuelEventController));
            viewType.RefreshMessages += RefreshMessages;
            viewType.SendMessage += OnSendMessage;
            viewType.ViewMessages += OnViewMessages;
            viewType.Logout += OnLogout;
            viewType.Close += Close;
        }

        protected override void OnInitialised(object sender, EventArgs e)
        {
            // The base runs first, before the map and configuration setup.
            base.OnInitialised(sender, e);

            View.InitialiseMap(GarvoTraConfigurationCollection.Instance.MapHostUrl,
                GarvoTraConfigurationCollection.Instance.InitialZoom,
                GarvoTraConfigurationCollection.Instance.DefaultCentre,
                GarvoTraConfigurationCollection.Instance.MapDebuggingPort);

            // Names are trimmed before matching. Docket printing is on only when the value equals
            // "true" ignoring case, so "TRUE" turns it on and "yes" does not. A grace period that
            // does not parse as an int leaves the view's value unchanged, and if a key appears
            // twice, the last entry wins.
            Broadcast(new GetAllEntitiesMessage<SystemConfigurationEntity>(true, sysconfigs =>
            {
                foreach (SystemConfigurationEntity sysconfig in sysconfigs)
                {
                    if (sysconfig.Name.Trim() == SystemConfigurationEntity.Key_MobileJobDocketPrinting)
                    {
                        MobileJobDocketPrinting = sysconfig.Value.ToLower() == Boolean.TrueString.ToLower();
                    }
                    else if (sysconfig.Name.Trim() == SystemConfigurationEntity.Key_MobileAcceptedWorkItemGracePeriod && int.TryParse(sysconfig.Value, out var gracePeriod))
                    {
                        // OnSaveAndPostJobs compares this against whole seconds since the driver
                        // queued a job.
                        View.QueuedJobGracePeriod = gracePeriod;
                    }
                }
            }));

            View.SetSchedule(Schedule);
            // Hands the view whatever MobileJobDocketPrinting holds at this point; it is false
            // until the configuration callback sets it.
            View.SetJobDocketPrinting(MobileJobDocketPrinting);
        }

        protected override void OnActivated(object sender, EventArgs e)
        {
            // Runs on every activation, so returning from an editor or other screen reloads jobs
            // and messages.
            base.OnActivated(sender, e);

            RefreshJobs();
            // Works from View.QueuedJobs as set by the latest RefreshJobs result.
            OnSaveAndPostJobs();
            RefreshMessages();
        }

        /// <summary>
        /// Opens the editor for the job on the given page.
        /// </summary>
        protected abstract void OpenJob(JobEntity job, string initialPage);

        /// <summary>
        /// Stamps the time the job was started, unless it already has one, and saves the job.
        /// </summary>
        protected void SetJobStartTime(JobEntity job)
        {
            // An existing start time is kept, so a second call neither changes the time nor saves
            // again.
            if (!job.TimeInCustomerSite.HasValue)
            {
                job.TimeInCustomerSite = DateTime.Now;
                SaveJob(job);
            }
        }

        /// <summary>
        /// Posts the job's work status for this schedule to the server.
        /// </summary>
        protected void SaveJobStatus(JobEntity job, DeviceWorkStatusEntity.DeviceWorkItemStatusType status)
        {
            // Only the schedule and job IDs go on the entity; the status travels separately to
            // DeviceWorkStatusHelper.
            var workStatusEntity = new DeviceWorkStatusEntity
            {
                ScheduleId = Schedule.ScheduleId,
                JobId = job.JobId
            };
            new DeviceWorkStatusHelper(this).SaveWorkStatus(workStatusEntity, status);
        }

        /// <summary>
        /// Picks the save message by the job's concrete type; a job that is neither a container nor
        /// a collection job is not saved.
        /// </summary>
        private void SaveJob(JobEntity job)
        {
            if (job is ContainerJobEntity containerJob)
            {
                Broadcast(new SaveEntityMessage<ContainerJobEntity>(containerJob));
            }
            else if (job is CollectionJobEntity collectionJob)
            {
                Broadcast(new SaveEntityMessage<CollectionJobEntity>(collectionJob));
            }
        }

        private void RefreshJobs()
        {
            Action<IEnumerable<JobEntity>> showJobs = jobs =>
            {
                // A null result is treated as an empty job list.
                scheduleJobs = (jobs ?? Enumerable.Empty<JobEntity>()).OrderBy(j => j.Position).ToList();

                // Jobs are matched on the search text in their description or reference.
                string filter = View.GetSearchFilter();
                // Complete and rejected jobs are dropped, and an empty filter lets every other job
                // through. The match ignores case and a null description counts as empty, so
                // filter "main" matches "12 Main St".
                var openJobs = scheduleJobs.Where(j => j.SendStatus != SendStatusEnum.Complete && j.SendStatus != SendStatusEnum.Rejected &&
                    (string.IsNullOrEmpty(filter) || (j.GetDescription() ?? string.Empty).IndexOf(filter, StringComparison.OrdinalIgnoreCase) >= 0)).ToList();

                // Open jobs split on the driver's queue timestamp: without one they are pending,
                // with one they are queued and waiting for the grace period.
                View.PendingJobs = openJobs.Where(j => !j.QueuedByDriverTimestamp.HasValue).ToList();
                View.QueuedJobs = openJobs.Where(j => j.QueuedByDriverTimestamp.HasValue).ToList();
                // Only pending jobs with valid coordinates go on the map, so queued jobs disappear
                // from it.
                View.MappableJobs = View.PendingJobs.Where(j => j.HasValidCoordinates).ToList();
                View.RefreshJobs();

                if (SelectedJob != null)
                {
                    View.SetSelectedJob(SelectedJob);
                }
            };

            // Any schedule that is not a container schedule loads collection jobs.
            if (Schedule is ContainerScheduleEntity)
            {
                Broadcast(new GetEntitiesByParentTemplateMessage<ContainerJobEntity>(Schedule, jobs => showJobs(jobs)));
            }
            else
            {
                Broadcast(new GetEntitiesByParentTemplateMessage<CollectionJobEntity>(Schedule, jobs => showJobs(jobs)));
            }
        }

        private void OnSelectJob(JobEntity job)
        {
            SelectedJob = job;
        }

        /// <summary>
        /// Unlike SetJobStartTime, this always overwrites the start time, then reports the device
        /// as on site and reloads.
        /// </summary>
        private void OnRecordJobStartTime(JobEntity job)
        {
            job.TimeInCustomerSite = DateTime.Now;
            SaveJob(job);
            SaveJobStatus(job, DeviceWorkStatusEntity.DeviceWorkItemStatusType.OnSite);
            RefreshJobs();
        }

        /// <summary>
        /// Stamps the leave time, reports the device as on route again, and reloads.
        /// </summary>
        private void OnRecordJobEndTime(JobEntity job)
        {
            job.TimeOutCustomerSite = DateTime.Now;
            SaveJob(job);
            SaveJobStatus(job, DeviceWorkStatusEntity.DeviceWorkItemStatusType.OnRoute);
            RefreshJobs();
        }

        /// <summary>
        /// Nothing changes unless the driver answers Yes; then the job is completed by type,
        /// reported as completed, and the list reloaded.
        /// </summary>
        private void OnCompleteJob(JobEntity job)
        {
            Broadcast(new ShowChoiceDialogMessage(this, Resources.strings.Complete, Resources.strings.AreYouSure, false, choice =>
            {
                if (choice == DialogChoice.Yes)
                {
                    // A leave time recorded earlier is kept; only a missing one is stamped now.
                    if (!job.TimeOutCustomerSite.HasValue)
                    {
                        job.TimeOutCustomerSite = DateTime.Now;
                    }
                    if (job is ContainerJobEntity containerJob)
                    {
                        Broadcast(new CompleteEntityMessage<ContainerJobEntity>(containerJob));
                    }
                    else if (job is CollectionJobEntity collectionJob)
                    {
                        Broadcast(new CompleteEntityMessage<CollectionJobEntity>(collectionJob));
                    }
                    SaveJobStatus(job, DeviceWorkStatusEntity.DeviceWorkItemStatusType.Completed);
                    RefreshJobs();
                }
            }, true));
        }

        /// <summary>
        /// Prints the job's ticket, as the preview showed it, on the configured Bluetooth printer.
        /// </summary>
        private void OnPrintJob(JobEntity job)
        {
            // The ticket is formatted from the same printer lines the preview uses before
            // connecting; the bytes are written only after the connect callback reports success.
            var data = new TicketFormatter().FormatTicketRequest(JobTicketPrintHelper.GetPrinterLines(job, this), new AblePrinterFormatter());
            Broadcast(new BluetoothConnectMessage(this, GarvoTraConfigurationCollection.Instance.BluetoothPrinterDeviceAddress, null, connected =>
            {
                if (connected)
                {
                    Broadcast(new BluetoothWriteMessage(this, data, null));
                    // The docket is flagged printed and saved only when the printer connected; a
                    // failed connection shows an error and leaves the flag as it was.
                    job.IsDocketPrinted = true;
                    SaveJob(job);
                }
                else
                {
                    Broadcast(new ShowMessageDialogMessage(this, Resources.strings.Error, Resources.strings.PrinterNoBluetooth));
                }
            }, null));
        }

        /// <summary>
        /// Opens the reason selector with the job, the job-rejection category and the outlet ID,
        /// using 0 when the job has none.
        /// </summary>
        private void OnRejectJob(JobEntity job)
        {
            var parameters = new Dictionary<string, object>
            {
                { "Job", job },
                { "ReasonCategory", ReasonCategoryEnum.JobRejection },
                { "CompanyOutletId", job.CompanyOutletId ?? 0 }
            };

            Broadcast(new ShowControllerMessage<JobReasonSelectorController>(this, parameters, false, (s, e) =>
            {
                var reason = e.ControllerResult as ReasonEntity;
                // A null result or a ReasonId of 0 or less leaves the job untouched and the list
                // not reloaded.
                if (reason != null && reason.ReasonId > 0)
                {
                    job.RejectedReasonId = reason.ReasonId;
                    if (job is ContainerJobEntity containerJob)
                    {
                        Broadcast(new RejectEntityMessage<ContainerJobEntity>(containerJob));
                    }
                    else if (job is CollectionJobEntity collectionJob)
                    {
                        Broadcast(new RejectEntityMessage<CollectionJobEntity>(collectionJob));
                    }
                    RefreshJobs();
                }
            }));
        }

        /// <summary>
        /// After a Yes, completes the schedule by type and closes the screen; a schedule of neither
        /// type sends nothing, but the screen still closes.
        /// </summary>
        private void OnCompleteSchedule()
        {
            Broadcast(new ShowChoiceDialogMessage(this, Resources.strings.CompleteSchedule, Resources.strings.AreYouSure, false, choice =>
            {
                if (choice == DialogChoice.Yes)
                {
                    if (Schedule is ContainerScheduleEntity containerSchedule)
                    {
                        Broadcast(new CompleteEntityMessage<ContainerScheduleEntity>(containerSchedule));
                    }
                    else if (Schedule is CollectionScheduleEntity collectionSchedule)
                    {
                        Broadcast(new CompleteEntityMessage<CollectionScheduleEntity>(collectionSchedule));
                    }
                    Close();
                }
            }, true));
        }

        /// <summary>
        /// Uses the schedule-rejection category and, unlike job rejection, passes no entity to the
        /// selector.
        /// </summary>
        private void OnRejectSchedule()
        {
            var parameters = new Dictionary<string, object>
            {
                { "ReasonCategory", ReasonCategoryEnum.ScheduleRejection }
            };

            Broadcast(new ShowControllerMessage<ReasonSelectorController>(this, parameters, false, (s, e) =>
            {
                var reason = e.ControllerResult as ReasonEntity;
                // Without a reason whose ReasonId is above 0, the schedule is not rejected and the
                // screen stays open.
                if (reason != null && reason.ReasonId > 0)
                {
                    Schedule.RejectedScheduleReasonId = reason.ReasonId;
                    if (Schedule is ContainerScheduleEntity containerSchedule)
                    {
                        Broadcast(new RejectEntityMessage<ContainerScheduleEntity>(containerSchedule));
                    }
                    else if (Schedule is CollectionScheduleEntity collectionSchedule)
                    {
                        Broadcast(new RejectEntityMessage<CollectionScheduleEntity>(collectionSchedule));
                    }
                    Close();
                }
            }));
        }

        /// <summary>
        /// Completes and sends the queued jobs whose grace period has passed; with no grace period,
        /// as soon as the driver queues them.
        /// </summary>
        private void OnSaveAndPostJobs()
        {
            // RefreshJobs fills QueuedJobs only with jobs that have a queue timestamp, so .Value
            // is set. Elapsed seconds are truncated: with a grace period of 60, a job queued 59.9
            // seconds ago waits and one queued 60.2 seconds ago is completed.
            var dueJobs = (View.QueuedJobs ?? new List<JobEntity>()).Where(j => (int)(DateTime.Now - j.QueuedByDriverTimestamp.Value).TotalSeconds >= View.QueuedJobGracePeriod).ToList();
            foreach (var job in dueJobs)
            {
                if (job is ContainerJobEntity containerJob)
                {
                    Broadcast(new CompleteEntityMessage<ContainerJobEntity>(containerJob));
                }
                else if (job is CollectionJobEntity collectionJob)
                {
                    Broadcast(new CompleteEntityMessage<CollectionJobEntity>(collectionJob));
                }
                // Unlike OnCompleteJob, no leave time is stamped here.
                SaveJobStatus(job, DeviceWorkStatusEntity.DeviceWorkItemStatusType.Completed);
            }
            // Reloads only when something was completed, so an activation with nothing due loads
            // the jobs once.
            if (dueJobs.Any())
            {
                RefreshJobs();
            }
        }

        private void OnUnQueueJob(JobEntity job)
        {
            // Clearing the timestamp moves the job from QueuedJobs back to PendingJobs, and onto
            // the map when it has coordinates, on the refresh.
            job.QueuedByDriverTimestamp = null;
            SaveJob(job);
            RefreshJobs();
        }

        private void OnStartSchedule()
        {
            // The flag is set before saving, so the saved schedule carries it.
            Schedule.IsStartTimeRecorded = true;
            if (Schedule is ContainerScheduleEntity containerSchedule)
            {
                Broadcast(new SaveEntityMessage<ContainerScheduleEntity>(containerSchedule));
            }
            else if (Schedule is CollectionScheduleEntity collectionSchedule)
            {
                Broadcast(new SaveEntityMessage<CollectionScheduleEntity>(collectionSchedule));
            }

            // No JobId is set, so the on-route status applies to the schedule as a whole.
            var workStatusEntity = new DeviceWorkStatusEntity { ScheduleId = Schedule.ScheduleId };
            new DeviceWorkStatusHelper(this).SaveWorkStatus(workStatusEntity, DeviceWorkStatusEntity.DeviceWorkItemStatusType.OnRoute);

            // The schedule is passed again so the view shows the started state.
            View.SetSchedule(Schedule);
            View.RefreshMenu();
        }

        private void OnResequence()
        {
            var parameters = new Dictionary<string, object>
            {
                { "Schedule", Schedule },
                { "OriginalScheduleJobs", new List<JobEntity>(scheduleJobs) }
            };

            Broadcast(new ShowControllerMessage(this, typeof(ScheduleResequenceController), parameters, false, null,
                (s, e) => RefreshJobs()));
        }

        private void OnShowHistory()
        {
            var parameters = new Dictionary<string, object>
            {
                { "ParentId", Schedule.ScheduleId },
                { "ParentType", Schedule is ContainerScheduleEntity ? HistoryOwnerType.ContainerSchedule : HistoryOwnerType.CollectionSchedule }
            };

            Broadcast(new ShowControllerMessage(this, typeof(WorkItemHistoryController), parameters));
        }

        private void OnStartBreak()
        {
            // Starts a break owned by this schedule through BreakControllerHelper.
            BreakControllerHelper.CreateBreakControllerMessage(this,
                BreakTypeEnum.Break,
                EntityOwnerType.Schedule, Schedule.ScheduleId);
        }

        private void ShowEventController(Type controllerType)
        {
            // Each event screen gets the schedule as its owner.
            var parameters = new Dictionary<string, object>
            {
                { "OwnerType", EntityOwnerType.Schedule },
                { "OwnerId", Schedule.ScheduleId }
            };

            // The controller type chosen in AttachView decides which event screen opens.
            Broadcast(new ShowControllerMessage(this, controllerType, parameters));
        }

        private void OnSendMessage(ScheduleMessageEntity message)
        {
            // The shown message list does not change here; it updates on the next RefreshMessages.
            Broadcast(new PostCopyEntityMessage<ScheduleMessageEntity>(message));
        }

        private void OnViewMessages()
        {
            var parameters = new Dictionary<string, object>
            {
                { "ScheduleId", Schedule.ScheduleId }
            };

            Broadcast(new ShowControllerMessage<ScheduleMessageBrowserController>(this, parameters));
        }

        private void RefreshMessages()
        {
            Broadcast(new GetAllEntitiesMessage<ScheduleMessageEntity>(scheduleMessages =>
            {
                // All schedule messages are loaded and filtered here by owner ID.
                var messages = scheduleMessages.Where(m => m.OwnerId == Schedule.ScheduleId).ToList();

                View.SetMessages(messages);
                // The badge counts only unread office-to-mobile messages, so 3 unread incoming and
                // 2 unread outgoing show 2.
                View.SetMessagesUnreadCount(messages.Count(m => !m.IsRead && m.MessageDirection == MessageDirectionEnum.OfficeToMobile));
            }));
        }
    }
}
