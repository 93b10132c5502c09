/*
 * Models a picture with its raw image bytes, a type and a source, and an owner that is identified
 * by type name plus an optional int id and/or Guid. The overrides give a 0 id when no PictureId is
 * set, the SystemParent sync type, and false for both arrival notification and persistence.
 * GetDescription builds its text from the owner fields.
 */
namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    using System;
    using SYNOLIO.Mobile.Entity;

    [Serializable]
    public class PictureEntity : MobileEntity
    {
        public int? PictureId { get; set; }

        public PictureTypeEnum PictureType { get; set; }

        public PictureSourceEnum PictureSource { get; set; }

        public byte[] ImageContent { get; set; }

        public string Description { get; set; }

        public string OwnerTypeName { get; set; }

        public int? OwnerId { get; set; }

        public Guid? OwnerGUID { get; set; }

        public string Filename { get; set; }

        /// <summary>
        /// A picture without an id reports 0 rather than throwing.
        /// </summary>
        public override int GetId()
        {
            return PictureId.GetValueOrDefault(0);
        }

        public override void SetId(int id)
        {
            PictureId = id;
        }

        public override SYNOLIO.Mobile.Entity.SyncTypeEnum GetSyncType()
        {
            return SYNOLIO.Mobile.Entity.SyncTypeEnum.SystemParent;
        }

        public override bool NotifyOnArrival()
        {
            return false;
        }

        public override bool Persist()
        {
            return false;
        }

        /// <summary>
        /// The text grows only with the parts that are present. For example, OwnerTypeName "Job"
        /// with OwnerId 7 and no Guid gives "&lt;type&gt; of Job #7". Adding a Guid appends "
        /// (OwnerGUID=...)".
        /// </summary>
        public override string GetDescription()
        {
            string s = string.Format("{0} of {1}", PictureType.ToString(), OwnerTypeName);
            if (OwnerId.HasValue)
            {
                s += " #" + OwnerId.Value;
            }
            if (OwnerGUID.HasValue)
            {
                s += " (OwnerGUID=" + OwnerGUID + ")";
            }
            return s;
        }
    }
}
