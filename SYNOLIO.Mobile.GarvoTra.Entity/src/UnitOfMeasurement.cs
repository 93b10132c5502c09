/*
 * Describes a unit of measurement with category, type, codes, a default flag, an optional pricing
 * basis and a conversion factor. It is keyed by UnitOfMeasurementId and syncs as ContainerData
 * with arrival notification and persistence on.
 */
using SYNOLIO.Mobile.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    public class UnitOfMeasurement : MobileEntity
    {
        public int UnitOfMeasurementId { get; set; }
        public UnitOfMeasureCategory Category { get; set; }
        public UnitOfMeasureType UnitOfMeasure { get; set; }
        public string Description { get; set; }
        public string Code { get; set; }
        public bool IsDefault { get; set; }
        public int? PricingBasisId { get; set; }
        public double ConversionFactor { get; set; }
        /// <summary>
        /// A plain property here: the class does not implement IDeletableEntity, so a check for
        /// that interface does not match this type.
        /// </summary>
        public bool IsDeleted { get; set; }
        public string ShortName { get; set; }

        public override int GetId()
        {
            return UnitOfMeasurementId;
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

        public override void SetId(int id)
        {
            UnitOfMeasurementId = id;
        }
    }
}
