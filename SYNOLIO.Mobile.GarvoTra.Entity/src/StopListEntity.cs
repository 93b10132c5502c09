/*
 * Wraps a block of Content text with no identity: GetId always returns 0 and SetId ignores its
 * argument. It is marked for driver sync but is neither persisted nor notified on arrival.
 */
using SYNOLIO.Mobile.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    public class StopListEntity : SYNOLIO.Mobile.Entity.MobileEntity
    {
        public string Content { get; set; }

        public override int GetId()
        {
            return 0;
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
            return false;
        }

        public override void SetId(int id)
        { }
    }
}
