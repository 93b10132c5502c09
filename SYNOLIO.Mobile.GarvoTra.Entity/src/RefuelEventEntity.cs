/*
 * Models a refuel event: a user, a supplier site, a volume and an owner, on top of the time range
 * and vehicle id from its base type. The overrides give RefuelEventId as the id, the SystemParent
 * sync type, no arrival notification, and persistence.
 */
namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    using System;

    [Serializable]
    public class RefuelEventEntity : TimeRangeMobileEntity
    {
        public int RefuelEventId { get; set; }

        public int SysUserId { get; set; }

        public int SupplierSiteId { get; set; }

        public decimal Volume { get; set; }

        public int OwnerType { get; set; }
        public int OwnerId { get; set; }

        public override int GetId()
        {
            return RefuelEventId;
        }

        public override void SetId(int id)
        {
            RefuelEventId = id;
        }

        public override SYNOLIO.Mobile.Entity.SyncTypeEnum GetSyncType()
        {
            return SYNOLIO.Mobile.Entity.SyncTypeEnum.SystemParent;
        }

        public override bool NotifyOnArrival()
        {
            return false;
        }

        public override bool Persist()
        {
            return true;
        }

        /// <summary>
        /// VehicleId comes from the base type. OwnerType is cast to EntityOwnerType only for
        /// display, so an unnamed value prints as its number. The base description is appended
        /// last.
        /// </summary>
        public override string GetDescription()
        {
            return "OwnerType=" + ((SYNOLIO.Mobile.Entity.EntityOwnerType)OwnerType) + ", OwnerId=" + OwnerId + ", VehicleId=" + VehicleId + ", SupplierSiteId=" + SupplierSiteId + ", Volume=" + Volume + ", " + base.GetDescription();
        }
    }
}
