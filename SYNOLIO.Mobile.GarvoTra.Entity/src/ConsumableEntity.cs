/*
 * Holds a synced consumable with a name, extra info and deleted flag. ConsumableId backs both
 * GetId and SetId, sync runs Once, and arrival notification and persistence are on.
 */
using System;
using SYNOLIO.Mobile.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    [Serializable]
    public class ConsumableEntity : MobileEntity, IDeletableEntity
    {
        public int ConsumableId { get; set; }

        public string Name { get; set; }

        public string AdditionalInfo { get; set; }

        public bool IsDeleted { get; set; }

        public override int GetId()
        {
            return ConsumableId;
        }

        public override void SetId(int id)
        {
            ConsumableId = id;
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
