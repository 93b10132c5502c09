/*
 * Holds one GPS trail point for a vehicle: time, position, altitude, bearing, speed, precision,
 * owner and source. It syncs as NonContainerData with both arrival notification and persistence
 * off.
 */
using System;
using SYNOLIO.Mobile.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    /// <summary>
    /// Contains details of a point on a vehicle trail represented in a GPS trace
    /// </summary>
    public class VehicleTrailEntity : MobileEntity
    {
        public int VehicleTrailId { get; set; }

        /// <summary>
        /// Nullable and separate from VehicleCode, so a point can name its vehicle by id, by code,
        /// by both or by neither.
        /// </summary>
        public int? VehicleId { get; set; }

        public string VehicleCode { get; set; }

        public DateTime TimeStamp { get; set; }

        public double Latitude { get; set; }

        public double Longitude { get; set; }

        public double Altitude { get; set; }

        public double Bearing { get; set; }

        public double Speed { get; set; }

        public double Precision { get; set; }

        public VehicleTrailOwnerType OwnerType { get; set; }

        public int? OwnerId { get; set; }

        public VehicleTrailSource VehicleTrailSource { get; set; }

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
            return VehicleTrailId;
        }

        public override void SetId(int id)
        {
            VehicleTrailId = id;
        }

        public override SyncTypeEnum GetSyncType()
        {
            return SyncTypeEnum.NonContainerData;
        }

        /// <summary>
        /// Returns VehicleCode, which is null when the point was stored without one.
        /// </summary>
        public override string GetDescription()
        {
            return VehicleCode;
        }
    }
}
