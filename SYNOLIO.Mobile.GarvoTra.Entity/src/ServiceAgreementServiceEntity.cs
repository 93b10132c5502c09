/*
 * Links a service to a service agreement by their ids and carries an IsDeleted flag, with
 * ServiceAgreementServiceId as its entity id. The overrides mark it for driver sync, persistence
 * and notification on arrival. It does not override GetDescription.
 */
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    public class ServiceAgreementServiceEntity : SYNOLIO.Mobile.Entity.MobileEntity
    {
        public int ServiceAgreementServiceId { get; set; }

        public int ServiceAgreementId { get; set; }

        public int ServiceId { get; set; }

        public bool IsDeleted { get; set; }

        public override int GetId()
        {
            return ServiceAgreementServiceId;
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
            ServiceAgreementServiceId = id;
        }
    }
}
