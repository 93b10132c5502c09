using System;
using SYNOLIO.Mobile.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    [Serializable]
    public class WaitingTimeEntity : TimeRangeMobileEntity
    {
        /// <summary>
        /// Row Id on Server
        /// </summary>
        public int WaitingTimeId { get; set; }
        /// <summary>
        /// Open User recording tracking
        /// </summary>
        public int SysUserId { get; set; }
        /// <summary>
        /// Define which entity/asset type the tracking really belongs to
        /// </summary>
        public WorkItemType OwnerType { get; set; }
        /// <summary>
        /// Define which entity/asset id the tracking really belongs to
        /// </summary>
        public int OwnerId { get; set; }

        /// <summary>
        /// Additional information about OwnerId
        /// When OwnerType = RouteJob(1), CustomerSiteName will be blank
        /// When OwnerType = ContainerWork(6), CustomerSiteName will be populated with name of the outlet
        /// </summary>
        public string CustomerSiteName { get; set; }

        /// <summary>
        /// WaitingTimeId is the sync identifier.
        /// </summary>
        public override int GetId()
        {
            return WaitingTimeId;
        }

        public override void SetId(int id)
        {
            this.WaitingTimeId = id;
        }

        /// <summary>
        /// Non-container sync, persisted locally, not announced.
        /// </summary>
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
        /// <summary>
        /// Example: "OwnerType=RouteJob, OwnerId=42, " followed by the base range text.
        /// </summary>
        public override string GetDescription()
        {
            return $"OwnerType={OwnerType.ToString()}, OwnerId={OwnerId.ToString()}, {base.GetDescription()}";
        }
    }
}
