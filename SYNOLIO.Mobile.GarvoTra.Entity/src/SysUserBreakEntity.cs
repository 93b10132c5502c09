/*
 * Records one break taken by a user: its type, start and end times, the owner it relates to
 * through OwnerType and OwnerId, its position and its vehicle. It reports the DriverSend sync type
 * with persistence and arrival notification both off, and uses SysUserBreakId as its entity id.
 */
using System;

namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    public class SysUserBreakEntity : SYNOLIO.Mobile.Entity.MobileEntity
    {
        public int SysUserBreakId { get; set; }

        public int SysUserBreakTypeId { get; set; }

        public int SysUserId { get; set; }

        public DateTime StartTimestamp { get; set; }

        public DateTime EndTimestamp { get; set; }

        public int OwnerType { get; set; }

        public int OwnerId { get; set; }

        public double Latitude { get; set; }

        public double Longitude { get; set; }

        public int VehicleId { get; set; }

        public override bool NotifyOnArrival()
        {
            return false;
        }

        public override bool Persist()
        {
            return false;
        }

        public override int GetId()
        {
            return SysUserBreakId;
        }

        public override void SetId(int id)
        {
            SysUserBreakId = id;
        }

        public override SYNOLIO.Mobile.Entity.SyncTypeEnum GetSyncType()
        {
            return SYNOLIO.Mobile.Entity.SyncTypeEnum.DriverSend;
        }
    }
}
