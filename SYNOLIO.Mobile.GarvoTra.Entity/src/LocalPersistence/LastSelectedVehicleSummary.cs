/*
 * Stores a vehicle id with the time this record was created.
 */
using System;

namespace SYNOLIO.Mobile.GarvoTra.Entity.LocalPersistence
{
    public class LastSelectedVehicleSummary
    {
        public int VehicleId { get; set; }

        public DateTime CreationTimestamp { get; set; }
    }
}
