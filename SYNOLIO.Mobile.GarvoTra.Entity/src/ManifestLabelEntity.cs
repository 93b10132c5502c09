/*
 * Models a manifest label on the device: identifying ids and display texts for site, material
 * profile, material and container type, plus weight, quantity, scan and deletion data.
 * HasBeenScanned is derived from ScannedDate, not stored. The sync overrides give the label's id
 * from ManifestLabelId, the VehicleParent sync type, and true for both arrival notification and
 * persistence.
 */
using SYNOLIO.Mobile.Entity;
using System;

namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    public class ManifestLabelEntity : MobileEntity
    {
        public int ManifestLabelId { get; set; }
        public int? CustomerSiteId { get; set; }
        public string SiteName { get; set; }
        public int? ManifestMaterialProfileId { get; set; }
        public string ManifestMaterialProfile { get; set; }
        public int? MaterialId { get; set; }
        public string Material { get; set; }
        public int? ContainerTypeId { get; set; }
        public string ContainerType { get; set; }
        public string LabelId { get; set; }
        public decimal? NetWeight { get; set; }
        /// <summary>
        /// A scan only counts when ScannedDate has a value whose year is after 2000. For example,
        /// DateTime.MinValue (year 1) or any date in 2000 gives false, while any date in 2001 or
        /// later gives true.
        /// </summary>
        public bool HasBeenScanned
        {
            get
            {
                if (ScannedDate.HasValue)
                {
                    return ScannedDate.Value.Year > 2000;
                }

                return false;
            }
        }
        public int? JobId { get; set; }
        public DateTime? ScannedDate { get; set; }
        public bool IsDeleted { get; set; }
        public int? ManifestContainerTypeId { get; set; }
        public UnitOfMeasurement UnitOfMeasurement { get; set; }
        public string ManifestContainerTypeDescription { get; set; }
        public decimal? TrackingQuantity { get; set; }
        public int? SysUserDeletedById { get; set; }
        public DateTime? DeletedDate { get; set; }
        public string ManifestContainerTypeCode { get; set; }
        public DateTime? EditedDate { get; set; }
        public int Number { get; set; }
        public override int GetId()
        {
            return ManifestLabelId;
        }

        public override void SetId(int id)
        {
            ManifestLabelId = id;
        }

        public override SyncTypeEnum GetSyncType()
        {
            return SyncTypeEnum.VehicleParent;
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
