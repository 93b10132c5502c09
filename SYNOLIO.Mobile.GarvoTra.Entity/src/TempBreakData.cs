/*
 * Holds a break's start time, owner, break type, position and vehicle. Unlike SysUserBreakEntity
 * it has no id or end time and is not a MobileEntity.
 */
using SYNOLIO.Mobile.Entity;
using System;

namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    public class TempBreakData
    {
        public DateTime StartTimestamp { get; set; }

        public EntityOwnerType OwnerType { get; set; }

        public int OwnerId { get; set; }

        public BreakTypeEnum BreakType { get; set; }

        public double Latitude { get; set; }

        public double Longitude { get; set; }

        public int VehicleId { get; set; }
    }
}
