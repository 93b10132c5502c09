/*
 * Holds a synced charge with a name, unit of measure name and deleted flag. ChargeId backs both
 * GetId and SetId, sync runs Once, and arrival notification and persistence are on.
 */
using System;
using SYNOLIO.Mobile.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    [Serializable]
    public class ChargeEntity : MobileEntity, IDeletableEntity
    {
        public int ChargeId { get; set; }

        public string Name { get; set; }

        public string UOMName { get; set; }

        public bool IsDeleted { get; set; }

        public override int GetId()
        {
            return ChargeId;
        }

        public override void SetId(int id)
        {
            ChargeId = id;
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
