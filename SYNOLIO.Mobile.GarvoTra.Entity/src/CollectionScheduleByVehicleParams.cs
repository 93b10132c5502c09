/*
 * Serializable parameters pairing an optional vehicle id with a flag for the by-vehicle schedule
 * mode.
 */
using System;

namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    [Serializable]
    public class CollectionScheduleByVehicleParams
    {
        public int? VehicleId { get; set; }
        public bool IsByVehicleEnabled { get; set; }
    }
}
