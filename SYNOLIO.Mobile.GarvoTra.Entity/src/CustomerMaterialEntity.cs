/*
 * Links a material to a customer, keeping a copy of the material description and a deleted flag.
 * CustomerMaterialId backs both GetId and SetId, sync runs Once, and arrival notification and
 * persistence are on.
 */
using SYNOLIO.Mobile.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    public class CustomerMaterialEntity : MobileEntity, IDeletableEntity
    {
        public int CustomerMaterialId { get; set; }

        public string MaterialDescription { get; set; }

        /// <summary>
        /// Both link ids are nullable, so either side may be unset.
        /// </summary>
        public int? CustomerId { get; set; }

        public int? MaterialId { get; set; }

        public bool IsDeleted { get; set; }

        public override int GetId()
        {
            return CustomerMaterialId;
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
            CustomerMaterialId = id;
        }
    }
}
