/*
 * Contract for the schedule screen. The Action properties are handlers assigned from outside the
 * view; the Action<JobEntity> ones receive a job and SendMessage receives a message entity. Job
 * lists, the grace period and the mappable jobs are exchanged as properties. The map, schedule,
 * printing flag, print preview and messages are pushed in through methods. GetSelectedJob and
 * GetSearchFilter read the screen's current state back.
 */
using SYNOLIO.Mobile.Client.View;
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.View
{
    public interface IScheduleView : IView
    {
        /// <summary>
        /// The reading counterpart of SetSelectedJob below.
        /// </summary>
        JobEntity GetSelectedJob();
        Action<JobEntity> SelectJob { get; set; }
        Action<JobEntity> OpenJob { get; set; }
        Action<JobEntity> OpenJobForImages { get; set; }
        Action<JobEntity> CompleteJob { get; set; }
        Action<JobEntity> PreviewPrintJob { get; set; }
        Action<JobEntity> PrintJob { get; set; }
        Action<JobEntity> RejectJob { get; set; }
        Action<JobEntity> RecordJobStartTime { get; set; }
        Action<JobEntity> RecordJobEndTime { get; set; }
        Action<JobEntity> UnQueueJob { get; set; }
        Action SaveAndPostJobs { get; set; }
        Action FilterJobs { get; set; }
        Action StartSchedule { get; set; }
        Action CompleteSchedule { get; set; }
        Action RejectSchedule { get; set; }
        Action Resequence { get; set; }
        Action ShowHistory { get; set; }
        Action OnBreak { get; set; }
        Action RecordEvent { get; set; }
        Action RecordBlockageEvent { get; set; }
        Action RecordDisposalEvent { get; set; }
        Action RecordMiscEvent { get; set; }
        Action RecordRefuelEvent { get; set; }
        Action RefreshMessages { get; set; }
        Action<ScheduleMessageEntity> SendMessage { get; set; }
        Action ViewMessages { get; set; }
        Action Logout { get; set; }
        /// <summary>
        /// Declared with new, so this Close is a separate member from any Close inherited from
        /// IView. A caller holding the view as IView reaches the inherited one, not this one.
        /// </summary>
        new Action Close { get; set; }
        List<JobEntity> PendingJobs { get; set; }
        List<JobEntity> QueuedJobs { get; set; }
        int QueuedJobGracePeriod { get; set; }
        List<JobEntity> MappableJobs { get; set; }
        void InitialiseMap(string hostUrl, int initialZoom, string defaultCentre, int debuggingPort);
        void SetSchedule(ScheduleEntity schedule);
        void SetJobDocketPrinting(bool isPrintingEnabled);
        /// <summary>
        /// PrinterLine is written with its namespace because this file imports
        /// SYNOLIO.Mobile.GarvoTra.Entity but not SYNOLIO.Mobile.Entity.
        /// </summary>
        void ShowPrintPreviewDialog(List<SYNOLIO.Mobile.Entity.PrinterLine> request);
        string GetSearchFilter();
        void RefreshJobs();
        void SetSelectedJob(JobEntity job);
        void RefreshMenu();
        void SetMessages(IList<ScheduleMessageEntity> messages);
        void SetMessagesUnreadCount(int unreadCount);
    }
}
