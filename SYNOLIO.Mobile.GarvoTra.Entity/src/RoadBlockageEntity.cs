/*
 * Models a reported road blockage: a user, a description, optional photo bytes and an owner, on
 * top of the time range from its base type. The overrides give RoadBlockageId as the id, the
 * SystemParent sync type, no arrival notification, and persistence.
 */
namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    using System;

    [Serializable]
    public class RoadBlockageEntity : TimeRangeMobileEntity
    {
        public int RoadBlockageId { get; set; }

        public int SysUserId { get; set; }

        public String Description { get; set; }

        public byte[] PhotoBytes { get; set; }

        public int OwnerType { get; set; }
        public int OwnerId { get; set; }

        public override int GetId()
        {
            return RoadBlockageId;
        }

        public override void SetId(int id)
        {
            RoadBlockageId = id;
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
        /// OwnerType is cast to EntityOwnerType only for display, so an unnamed value prints as its
        /// number. PhotoBytes is left out of this text.
        /// </summary>
        public override string GetDescription()
        {
            return Description + ", OwnerType=" + ((SYNOLIO.Mobile.Entity.EntityOwnerType)OwnerType) + ", OwnerId=" + OwnerId + ", " + base.GetDescription();
        }
    }
}
