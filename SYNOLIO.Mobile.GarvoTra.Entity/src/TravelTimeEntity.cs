/*
 * Records a travel time span for a user against an owner given by type and id, on top of the time
 * range inherited from TimeRangeMobileEntity. It syncs as NonContainerData, persists, and does not
 * notify on arrival.
 */
using System;
using SYNOLIO.Mobile.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    [Serializable]
    public class TravelTimeEntity : TimeRangeMobileEntity
    {
        public int TravelTimeId { get; set; }
        public int SysUserId { get; set; }

        private bool _IsTravelToWork = false;
        public bool IsTravelToWork
        {
            get { return _IsTravelToWork; }
            set
            {
                // Raises the change notice only when the value really changes, so repeated
                // assignments of the same value raise nothing.
                if (_IsTravelToWork != value)
                {
                    _IsTravelToWork = value;
                    NotifyChange(nameof(IsTravelToWork));
                }
            }
        }

        public int OwnerType { get; set; }

        public int OwnerId { get; set; }

        public override int GetId()
        {
            return this.TravelTimeId;
        }

        public override void SetId(int id)
        {
            this.TravelTimeId = id;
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
        public override string GetDescription()
        {
            // OwnerType is cast to EntityOwnerType to print its name. With IsTravelToWork false
            // the text starts with a space, and the base description follows OwnerId with no
            // separator.
            return $"{(IsTravelToWork ? "(To Work)" : "")} OwnerType={((EntityOwnerType)OwnerType).ToString()}, OwnerId={OwnerId.ToString()}" + base.GetDescription();
        }
    }
}
