/*
 * Holds one priced line of a service agreement, naming the action, service, container and pricing
 * basis. Description joins the first three into display text, and the other overrides report the
 * id, sync type and storage flags to the base entity.
 */
using System;

namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    public class ServiceAgreementPriceEntity : SYNOLIO.Mobile.Entity.MobileEntity
    {
        public ServiceAgreementPriceEntity()
        { }

        public int? ServiceAgreementPriceId { get; set; }

        public int? ServiceAgreementId { get; set; }

        public int ServiceId { get; set; }

        public string Action { get; set; }

        public string Container { get; set; }
        
        public string Service { get; set; }

        public int PricingBasisId { get; set; }

        public string PricingBasis { get; set; }

        public bool IsDeleted { get; set; }

        public string Description
        {
            get
            {
                // Joins the parts with single spaces in the order action, service, container. A
                // null part becomes empty text, so a missing Container leaves a trailing space.
                return Action + " " + Service + " " + Container;
            }
        }

        /// <summary>
        /// Reads the nullable id with .Value, so calling this before an id is set throws
        /// InvalidOperationException.
        /// </summary>
        public override int GetId()
        {
            return ServiceAgreementPriceId.Value;
        }

        public override void SetId(int id)
        {
            ServiceAgreementPriceId = id;
        }

        public override SYNOLIO.Mobile.Entity.SyncTypeEnum GetSyncType()
        {
            return SYNOLIO.Mobile.Entity.SyncTypeEnum.DriverSync;
        }

        public override bool NotifyOnArrival()
        {
            return true;
        }

        public override bool Persist()
        {
            return true;
        }

        public override string GetDescription()
        {
            return Description;
        }
    }
}
