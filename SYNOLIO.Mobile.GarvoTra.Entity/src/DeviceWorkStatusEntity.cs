using SYNOLIO.Mobile.Entity;
using System;

namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    /// <summary>
    /// Device work status report sent to the server and never stored locally.
    /// </summary>
    public class DeviceWorkStatusEntity : MobileEntity
    {
        /// <summary>
        /// Numbers follow the progress of a job; DeviceWorkStatusTypeId holds one of these values.
        /// </summary>
        public enum DeviceWorkItemStatusType
        {
            Awaiting = 1, // No transmission of data yet
            Transmitted = 2, // Data has been transmitted from the device, received at server
            Received = 3, // Data has been retrieved into handheld app
            OnRoute = 4, // Departed customer site
            OnSite = 5, // Arrived at customer site
            Disposal = 6, // Arrived at disposal site
            Completed = 7, // Disposal is complete
            CompletedDisposal = 8,
            InProgress = 9
        }

        public override bool Persist()
        {
            return false; // Never store this item in the local database
        }

        public override bool NotifyOnArrival()
        {
            return false;
        }

        public int DeviceWorkStatusId { get; set; }


        public int? VehicleId { get; set; }


        public int? ScheduleId { get; set; }


        public int? JobId { get; set; }


        public int? RouteId { get; set; }


        public int? RouteVisitId { get; set; }


        public int? CustomerSiteId { get; set; }


        public int? DisposalSiteId { get; set; }


        public int DeviceWorkStatusTypeId { get; set; }


        public string HandheldUniqueId { get; set; }


        public DateTime? TimeStamp { get; set; }

        public override int GetId()
        {
            return DeviceWorkStatusId;
        }

        public override void SetId(int id)
        {
            DeviceWorkStatusId = id;
        }

        public override SyncTypeEnum GetSyncType()
        {
            return SyncTypeEnum.Deliverable;
        }
    }
}
