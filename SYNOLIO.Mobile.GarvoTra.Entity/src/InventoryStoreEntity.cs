/*
 * Represents an inventory store, optionally tied to a company outlet, that can be flagged as
 * deleted through IDeletableEntity. It syncs by Equal, is persisted, and asks for notification on
 * arrival. Its Description is also what GetDescription returns.
 */
using SYNOLIO.Mobile.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Entity
{
	public class InventoryStoreEntity : MobileEntity, IDeletableEntity
    {
        public int InventoryStoreId { get; set; }
		public string Description { get; set; }
		public bool IsDeleted { get; set; }
		public int? CompanyOutletId { get; set; }

		public override int GetId()
		{
			return InventoryStoreId;
		}

		public override void SetId(int id)
		{
			InventoryStoreId = id;
		}

		public override string GetDescription()
		{
			return Description;
		}

		public override SyncTypeEnum GetSyncType()
		{
			return SyncTypeEnum.Equal;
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
