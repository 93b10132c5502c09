/*
 * Describes a tip location for the mobile interface, with an optional outlet and a
 * primary-location flag. It is deletable and syncs as ContainerData with arrival notification and
 * persistence on.
 */
using SYNOLIO.Mobile.Entity;
using SYNOLIO.Mobile.Entity.Util;

namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    public class TipLocationEntity : MobileEntity, IDeletableEntity
    {
        public int TipLocationId { get; set; }
        public string Description { get; set; }
        public bool IsDeleted { get; set; }
        public int? CompanyOutletId { get; set; }
        /// <summary>
        /// Nullable, so "not stated" is kept apart from false.
        /// </summary>
        public bool? IsPrimaryLocation { get; set; }

        public override int GetId()
        {
            return TipLocationId;
        }

        public override SyncTypeEnum GetSyncType()
        {
            return SyncTypeEnum.ContainerData;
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
            TipLocationId = id;
        }

        /// <summary>
        /// Returns Description as is, which may be null.
        /// </summary>
        public override string GetDescription()
        {
            return Description;
        }
    }
}
