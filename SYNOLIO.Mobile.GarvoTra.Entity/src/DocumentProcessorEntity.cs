/*
 * Carries one document as bytes, with a description, a free-text document type and a MimeType,
 * under an integer Id. The overrides use Id as the key and report the UploadData sync type,
 * persistence on and no notification on arrival.
 */
using SYNOLIO.Mobile.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    public class DocumentProcessorEntity : MobileEntity, IDocumentProcessEntity
    {
        public int Id { get; set; }

        public string Description { get; set; }

        public byte[] Content { get; set; }
        
        public string DocumentType { get; set; }

        public MimeType MimeType { get; set; }

        public override int GetId()
        {
            return Id;
        }

        public override SyncTypeEnum GetSyncType()
        {
            return SyncTypeEnum.UploadData;
        }

        public override bool NotifyOnArrival()
        {
            return false;
        }

        public override bool Persist()
        {
            return true;
        }

        public override void SetId(int id)
        {
            Id = id;
        }
    }
}
