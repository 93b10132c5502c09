/*
 * Describes an extra that can be applied to work items, with a description, a priority and a
 * pricing basis. It is deletable and syncs as ContainerData with arrival notification and
 * persistence on.
 */
using SYNOLIO.Mobile.Entity;
using Newtonsoft.Json;

namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    public class WorkItemExtraEntity : MobileEntity, IDeletableEntity
    {
        public int WorkItemExtraId { get; set; }

        public string Description { get; set; }

        public int Priority { get; set; }

        public bool IsDeleted { get; set; }

        /// <summary>
        /// Left out of Newtonsoft JSON output, so it reads as 0 after a JSON round trip.
        /// </summary>
        [JsonIgnore]
        public decimal ChargesTobeCreatedCount { get; set; }

        public string PricingBasis { get; set; }

        public override int GetId()
        {
            return WorkItemExtraId;
        }

        public override void SetId(int id)
        {
            WorkItemExtraId = id;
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

    }
}
