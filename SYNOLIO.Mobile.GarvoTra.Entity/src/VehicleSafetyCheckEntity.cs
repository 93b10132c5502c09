/*
 * Defines one safety check item for a vehicle type, with short and full descriptions and start,
 * end and mandatory flags. It is deletable and syncs as ContainerData with arrival notification
 * and persistence on.
 */
using SYNOLIO.Mobile.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    /// <summary>
    /// Stores information about a Vehicle Safety check
    /// </summary>
    public class VehicleSafetyCheckEntity : MobileEntity, IDeletableEntity
    {
        public int VehicleSafetyCheckId { get; set; }

        public int VehicleTypeId { get; set; }

        public string Description { get; set; }

        public string FullDescription { get; set; }

        /// <summary>
        /// IsStartCheck and IsEndCheck are independent, so one item can be flagged for both or for
        /// neither.
        /// </summary>
        public bool IsStartCheck { get; set; }

        public bool IsEndCheck { get; set; }

        public bool IsMandatory { get; set; }

        public bool IsDeleted { get; set; }

        public override int GetId()
        {
            return VehicleSafetyCheckId;
        }

        public override void SetId(int id)
        {
            this.VehicleSafetyCheckId = id;
        }

        public override SyncTypeEnum GetSyncType()
        {
            return SyncTypeEnum.ContainerData;
        }
        public override bool NotifyOnArrival()
        {
            return true;
        }
        public override bool Persist()
        {
            return true;
        }

        /// <summary>
        /// Returns the short Description, not FullDescription.
        /// </summary>
        public override string GetDescription()
        {
            return Description;
        }
    }
}
