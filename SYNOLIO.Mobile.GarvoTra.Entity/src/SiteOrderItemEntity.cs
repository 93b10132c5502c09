/*
 * Carries only a site order item id, which serves as the entity id. It is marked for driver sync
 * and persistence, with no notification on arrival and no description override.
 */
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    public class SiteOrderItemEntity : SYNOLIO.Mobile.Entity.MobileEntity
    {
        public int SiteOrderItemId { get; set; }

        public override int GetId()
        {
            return SiteOrderItemId;
        }

        public override SyncTypeEnum GetSyncType()
        {
            return SyncTypeEnum.DriverSync;
        }

        public override bool NotifyOnArrival()
        {
            return false;
        }

        public override bool Persist()
        {
            return true;
        }

        public override void SetId(int id)
        {
            SiteOrderItemId = id;
        }
    }
}
