/*
 * Holds the result of one safety check item within a vehicle check: its description, whether it is
 * completed and mandatory, and pass and fail flags. It syncs as NonContainerData, persists, and
 * does not notify on arrival.
 */
using System;
using SYNOLIO.Mobile.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    /// <summary>
    /// Stores the results of a Vehicle safety check
    /// </summary>
    [Serializable]
    public class VehicleCheckVehicleSafetyCheckEntity : MobileEntity
    {
        public int VehicleCheckVehicleSafetyCheckId { get; set; }

        public int VehicleSafetyCheckId { get; set; }

        public string Description { get; set; }

        public bool IsCompleted { get; set; }

        public bool IsMandatory { get; set; }

        /// <summary>
        /// CheckPassed and CheckFailed are separate flags and nothing here keeps them exclusive, so
        /// a reader must look at both.
        /// </summary>
        public bool CheckPassed { get; set; }

        public bool CheckFailed { get; set; }

        public override int GetId()
        {
            return VehicleCheckVehicleSafetyCheckId;
        }

        public override void SetId(int id)
        {
            this.VehicleCheckVehicleSafetyCheckId = id;
        }

        public override SyncTypeEnum GetSyncType()
        {
            return SyncTypeEnum.NonContainerData;
        }
        public override bool NotifyOnArrival()
        {
            return false;
        }
        public override bool Persist()
        {
            return true;
        }
    }
}
