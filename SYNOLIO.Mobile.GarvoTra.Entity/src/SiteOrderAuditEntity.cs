/*
 * Carries an audit view of a site order: its material, container type, whether the collection is
 * valid, and whether creating an order requires a service agreement. Its item rows are held as
 * SiteOrderItemAuditEntity objects. The entity id is SiteOrderId, so SetId overwrites the order id
 * itself.
 */
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Entity;
using System.Collections.Generic;

namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    public class SiteOrderAuditEntity : SYNOLIO.Mobile.Entity.MobileEntity
    {
        public int SiteOrderId { get; set; }

        public int MaterialId { get; set; }

        public string Material { get; set; }
        
        public int ContainerTypeId { get; set; }

        public bool IsValidCollection { get; set; }

        public bool CreateSiteOrderRestrictedToHavingServiceAgreement { get; set; }

        public List<SiteOrderItemAuditEntity> SiteOrderItems { get; set; }

        public override int GetId()
        {
            return SiteOrderId;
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
            SiteOrderId = id;
        }
    }
}
