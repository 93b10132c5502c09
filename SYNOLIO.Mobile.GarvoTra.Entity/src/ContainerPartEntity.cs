/*
 * Holds a synced container part with a name and the container type ids it belongs to.
 * ContainerPartId backs both GetId and SetId, and Name serves as the description. Sync runs Once,
 * and arrival notification and persistence are on.
 */
using System;
using System.Collections.Generic;
using SYNOLIO.Mobile.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    [Serializable]
    public class ContainerPartEntity : MobileEntity, IDeletableEntity
    {
        public int ContainerPartId { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// Ids of container types this part is associated with, matched against ContainerTypeId
        /// values.
        /// </summary>
        public List<int> ContainerTypeIds { get; set; }

        public bool IsDeleted { get; set; }

        public override int GetId()
        {
            return ContainerPartId;
        }

        public override void SetId(int id)
        {
            ContainerPartId = id;
        }

        public override string GetDescription()
        {
            return Name;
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
