/*
 * Models a period of miscellaneous time logged by a user against a reason and an owner, on top of
 * the time range in its base type. The overrides give MiscTimeSinkId as the id, the SystemParent
 * sync type, no arrival notification, and persistence.
 */
namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    using System;

    [Serializable]
    public class MiscTimeSinkEntity : TimeRangeMobileEntity
    {
        public int MiscTimeSinkId { get; set; }

        public int SysUserId { get; set; }

        public int ReasonId { get; set; }

        public String Description { get; set; }

        public int OwnerType { get; set; }
        public int OwnerId { get; set; }

        public override int GetId()
        {
            return MiscTimeSinkId;
        }

        public override void SetId(int id)
        {
            MiscTimeSinkId = id;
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
        /// OwnerType is stored as an int and is cast to EntityOwnerType only for this text. An int
        /// that matches no named member prints as its number, for example "OwnerType=99". The base
        /// description is appended last.
        /// </summary>
        public override string GetDescription()
        {
            return Description + ", OwnerType=" + ((SYNOLIO.Mobile.Entity.EntityOwnerType)OwnerType) + ", OwnerId=" + OwnerId + ", " + base.GetDescription();
        }
    }
}
