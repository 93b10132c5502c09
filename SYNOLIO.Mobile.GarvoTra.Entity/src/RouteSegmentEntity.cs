/*
 * Stores one point of a route segment: its Position number with a latitude and longitude. It is
 * keyed by RouteSegmentId, persisted, notifies on arrival and syncs under WorkItemManager.
 */
namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    using SYNOLIO.Mobile.Entity;
    using System;
    using System.Runtime.CompilerServices;

    [Serializable]
    public class RouteSegmentEntity : MobileEntity
    {
        public int RouteSegmentId { get; set; }

        public int Position { get; set; }

        public double Latitude { get; set; }

        public double Longitude { get; set; }

        public override int GetId() =>
            this.RouteSegmentId;

        public override bool NotifyOnArrival() =>
            true;

        public override bool Persist() =>
            true;

        public override void SetId(int id)
        {
            this.RouteSegmentId = id;
        }

        public override SyncTypeEnum GetSyncType() =>
            SyncTypeEnum.WorkItemManager;
    }
}
