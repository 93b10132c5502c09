/*
 * Records a user's last logon time for the mobile interface. It syncs as NonContainerData and
 * turns off both arrival notification and persistence.
 */
using System;
using SYNOLIO.Mobile.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    [Serializable]
    public class UserActivityLogEntity : MobileEntity
    {
        public int UserActivityLogId { get; set; }
        public int SysUserId { get; set; }
        /// <summary>
        /// Not nullable, so an unset value reads as DateTime.MinValue.
        /// </summary>
        public DateTime LastLogonDateTime { get; set; }

        public override int GetId()
        {
            return UserActivityLogId;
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
        public override void SetId(int id)
        {
            this.UserActivityLogId = id;
        }
    }
}
