/*
 * Lists one crew member on a vehicle check by user id and name, with forename and surname fields.
 * It syncs as NonContainerData, persists, and does not notify on arrival.
 */
using System;
using SYNOLIO.Mobile.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    [Serializable]
    public class VehicleCheckCrewMemberEntity : MobileEntity
    {
        /// <summary>
        /// Key read and written by GetId and SetId; VehicleCheckEntity holds instances of this type
        /// in its Crew list.
        /// </summary>
        public int VehicleCheckCrewMemberEntityId { get; set; }

        public int SysUserId { get; set; }

        public string SysUserName { get; set; }

        /// <summary>
        /// Filled by mobile app
        /// </summary>
        public string UserForename { get; set; }

        /// <summary>
        /// Filled by mobile app
        /// </summary>
        public string UserSurname { get; set; }

        public override int GetId()
        {
            return VehicleCheckCrewMemberEntityId;
        }

        public override void SetId(int id)
        {
            this.VehicleCheckCrewMemberEntityId = id;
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
            return true;
        }
    }
}
