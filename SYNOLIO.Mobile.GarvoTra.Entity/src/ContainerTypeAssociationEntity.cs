/*
 * Links a container type to a parent container type by id, with a deleted flag.
 * ContainerTypeAssociationId backs both GetId and SetId, sync runs Once, and arrival notification
 * and persistence are on.
 */
using SYNOLIO.Mobile.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    public class ContainerTypeAssociationEntity : MobileEntity, IDeletableEntity
    {
        public int ContainerTypeAssociationId { get; set; }

        /// <summary>
        /// Id of the container type on the parent side of this link. ContainerTypeId below is the
        /// other side.
        /// </summary>
        public int ParentContainerTypeId { get; set; }

        public int ContainerTypeId { get; set; }

        public bool IsDeleted { get; set; }

        public override int GetId()
        {
            return ContainerTypeAssociationId;
        }

        public override void SetId(int id)
        {
            ContainerTypeAssociationId = id;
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
