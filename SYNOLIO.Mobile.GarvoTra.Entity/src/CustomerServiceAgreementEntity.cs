/*
 * Links a customer to a service agreement. Unlike the deletable entities it carries no deleted
 * flag. CustomerServiceAgreementId backs both GetId and SetId, sync runs Once, and arrival
 * notification and persistence are on.
 */
using SYNOLIO.Mobile.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    public class CustomerServiceAgreementEntity : MobileEntity
    {
        public int CustomerServiceAgreementId { get; set; }

        public int CustomerId { get; set; }

        public int ServiceAgreementId { get; set; }

        /// <summary>
        /// When true, the agreement covers every site of the customer.
        /// </summary>
        public bool IsForAllSites { get; set; }

        public override int GetId()
        {
            return CustomerServiceAgreementId;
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

        public override void SetId(int id)
        {
            CustomerServiceAgreementId = id;
        }
    }
}
