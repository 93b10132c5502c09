/*
 * Describes one container item of an audited site order: its container type and id, material,
 * serial number, tag and route, with SiteOrderId pointing back to the order. SiteOrderItemId is
 * its entity id. The overrides mark it for driver sync, persistence and notification on arrival,
 * and it has no GetDescription override.
 */
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    public class SiteOrderItemAuditEntity : SYNOLIO.Mobile.Entity.MobileEntity
    {
        public int SiteOrderItemId { get; set; }

        public int ContainerTypeId { get; set; }

        public int SiteOrderId { get; set; }

        public string ContainerType { get; set; }

        public int ContainerId { get; set; }

        public int MaterialId { get; set; }

        public string Material { get; set; }

        public string SerialNo { get; set; }

        public string Tag { get; set; }

        public string Route { get; set; }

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
            return true;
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
