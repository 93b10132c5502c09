/*
 * Describes a service agreement tied to a company outlet, with ServiceAgreementId as its entity id
 * and Description as its description text. The overrides mark it for driver sync, persistence and
 * notification on arrival.
 */
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    public class ServiceAgreementEntity : SYNOLIO.Mobile.Entity.MobileEntity
    {
		public int ServiceAgreementId { get; set; }

		public string Description { get; set; }

		public int CompanyOutletId { get; set; }

		public bool IsDeleted { get; set; }
		
		public override int GetId()
		{
			return ServiceAgreementId;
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
			ServiceAgreementId = id;
		}

        public override string GetDescription()
		{
            return Description;
		}
	}
}
