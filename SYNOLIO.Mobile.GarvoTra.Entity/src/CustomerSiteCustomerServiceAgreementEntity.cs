/*
 * Links a CustomerSiteId to a CustomerServiceAgreementId under its own id, with an IsDeleted flag;
 * the overrides key it by that own id and report it Receivable, notified on arrival and persisted.
 */
using SYNOLIO.Mobile.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    public class CustomerSiteCustomerServiceAgreementEntity : MobileEntity
    {
        public int CustomerSiteCustomerServiceAgreementId { get; set; }
        public int CustomerSiteId { get; set; }
        public int CustomerServiceAgreementId { get; set; }
        public bool IsDeleted { get; set; }

        public override int GetId()
        {
            return CustomerSiteCustomerServiceAgreementId;
        }

        public override SyncTypeEnum GetSyncType()
        {
            return SyncTypeEnum.Receivable;
        }

        public override bool NotifyOnArrival()
        {
            return true;
        }

        public override bool Persist()
        {
            return true;
        }

        /// <summary>
        /// SetId replaces only the link's own id; CustomerSiteId and CustomerServiceAgreementId
        /// stay as they are.
        /// </summary>
        public override void SetId(int id)
        {
            CustomerSiteCustomerServiceAgreementId = id;
        }
    }
}
