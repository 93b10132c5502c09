/*
 * Records an extra applied to a work item: which extra it is, the parent item by id and type, and
 * a decimal quantity. It syncs as NonContainerData with arrival notification and persistence off.
 */
using SYNOLIO.Mobile.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    public class WorkItemAppliedExtraEntity : MobileEntity
    {
        public int WorkItemAppliedExtraId { get; set; }

        public int WorkItemExtraId { get; set; }

        /// <summary>
        /// The parent is identified only by this id together with WorkItemParentType.
        /// </summary>
        public int WorkItemParentId { get; set; }

        public WorkItemType WorkItemParentType { get; set; }

        public decimal Quantity { get; set; }

        public override int GetId()
        {
            return WorkItemAppliedExtraId;
        }

        public override void SetId(int id)
        {
            WorkItemAppliedExtraId = id;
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
            return false;
        }
    }
}
