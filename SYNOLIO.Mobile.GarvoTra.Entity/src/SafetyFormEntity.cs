/*
 * Holds one safety form document: a description, its raw byte content, MIME type, document type
 * and a high-risk flag. It is keyed by Id, persisted, and raises no arrival notification.
 */
namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    using SYNOLIO.Mobile.Entity;
    using System;
    using System.Runtime.CompilerServices;

    [Serializable]
    public class SafetyFormEntity : MobileEntity, IDocumentProcessEntity
    {
        public int Id { get; set; }

        public string Description { get; set; }

        public byte[] Content { get; set; }

        public bool IsHighRisk { get; set; }

        public string DocumentType { get; set; }

        public MimeType MimeType { get; set; }

        public override int GetId() =>
            this.Id;

        public override bool NotifyOnArrival() =>
            false;

        public override bool Persist() =>
            true;

        public override void SetId(int id)
        {
            this.Id = id;
        }

        /// <summary>
        /// default(SyncTypeEnum) is whichever member of the enum has the value zero.
        /// </summary>
        public override SyncTypeEnum GetSyncType() =>
            default(SyncTypeEnum);
    }
}
