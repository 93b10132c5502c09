/*
 * Upload-only synced entity for a manifest container type, keyed by ManifestContainerTypeId and
 * flagged through IsDeleted for IDeletableEntity. It asks for arrival notification and
 * persistence, and reports ExtendedDescription as its description.
 */
using SYNOLIO.Mobile.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    public class ManifestContainerTypeEntity : MobileEntity, IDeletableEntity
    {
        public int ManifestContainerTypeId { get; set; }
        
        public string Code { get; set; }
        public string ExtendedDescription { get; set; }

        public bool IsDeleted { get; set; }
        
        public override void SetId(int id)
        {
            ManifestContainerTypeId = id;
        }

        public override int GetId()
        {
            return ManifestContainerTypeId;
        }

        public override SyncTypeEnum GetSyncType()
        {
            return SyncTypeEnum.UploadOnly; 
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
        /// Uses ExtendedDescription rather than Code, so a null ExtendedDescription gives null even
        /// when Code is set.
        /// </summary>
        public override string GetDescription()
        {
            return ExtendedDescription;
        }
    }
}
