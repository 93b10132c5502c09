/*
 * Abstract base for a dated schedule of work. It holds ids, description, notes, flags for
 * start-time recording, manifests and vehicle use, a job count, history records, disposal units
 * and expected crew member ids. The id is ScheduleId, GetDescription returns Description, and it
 * is persisted, notifies on arrival and syncs under WorkItemManager. Derived types can start from
 * another schedule's values through the protected copy constructor.
 */
namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    using SYNOLIO.Mobile.Entity;
    using System;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;

    public abstract class ScheduleEntity : StatusAwareMobileEntity
    {
        protected ScheduleEntity()
        {
        }

        protected ScheduleEntity(ScheduleEntity schedule)
        {
            // Copies the given schedule's values onto this new instance through the inherited
            // OverwriteWith, typed as ScheduleEntity.
            base.OverwriteWith<ScheduleEntity>(schedule);
        }

        public int ScheduleId { get; set; }

        public int ScheduleTransmissionLogId { get; set; }

        public DateTime ScheduledDate { get; set; }

        public string Description { get; set; }

        public bool IsStartTimeRecorded { get; set; }

        public bool IsManifestRequired { get; set; }

        public bool IsForVehicle { get; set; }

        public string Notes { get; set; }

        public int? RejectedScheduleReasonId { get; set; }

        public int JobsCount { get; set; }

        public List<WorkItemHistoryRecordEntity> HistoricalJobRecords { get; set; }

        public List<UnitOfMeasurement> DisposalUOMs { get; set; }

        public List<int> ExpectedCrewMemberIds { get; set; }

        public override int GetId() =>
            this.ScheduleId;

        public override bool NotifyOnArrival() =>
            true;

        public override bool Persist() =>
            true;

        public override void SetId(int id)
        {
            this.ScheduleId = id;
        }

        public override SyncTypeEnum GetSyncType() =>
            SyncTypeEnum.WorkItemManager;

        /// <summary>
        /// Returns Description unchanged, so a schedule with no description gives null here.
        /// </summary>
        public override string GetDescription() =>
            this.Description;
    }
}
