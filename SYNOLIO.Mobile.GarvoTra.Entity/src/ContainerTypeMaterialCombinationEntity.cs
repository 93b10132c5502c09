using System;
using SYNOLIO.Mobile.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    /// <summary>
    /// Expected and actual material quantities per container type for a job.
    /// </summary>
    [Serializable]
    public class ContainerTypeMaterialCombinationEntity : MobileEntity, IDeletableEntity
    {
        public int ContainerTypeMaterialCombinationId { get; set; }

        public int ContainerTypeId { get; set; }

        public int MaterialId { get; set; }

        public int ExpectedQuantity { get; set; }

        /// <summary>
        /// Null until the driver records an actual quantity.
        /// </summary>
        public int? ActualQuantity { get; set; }

        public decimal TotalWeight { get; set; }

        public double FillLevel { get; set; }

        /// <summary>
        /// Indicates if this Container Type Material Combination remained uncollected when navigating away.
        /// </summary>
        public bool IsUncollected { get; set; }

        public bool IsDeleted { get; set; }

        /// <summary>
        /// The context that this combination is relevent for in the UI.
        /// </summary>
        public MaterialCombinationType MaterialCombinationType { get; set; }

        /// <summary>
        /// Used for UI listing.
        /// </summary>
        public string ContainerTypeDescription { get; set; }

        /// <summary>
        /// Used for UI listing.
        /// </summary>
        public string MaterialDescription { get; set; }

        /// <summary>
        /// The combination id is the identity used by the sync layer.
        /// </summary>
        public override void SetId(int id)
        {
            ContainerTypeMaterialCombinationId = id;
        }

        public override int GetId()
        {
            return ContainerTypeMaterialCombinationId;
        }

        public override SyncTypeEnum GetSyncType()
        {
            return SyncTypeEnum.Once;
        }

        public override bool NotifyOnArrival()
        {
            return true;
        }

        public override bool Persist()
        {
            return true;
        }
    }
}
