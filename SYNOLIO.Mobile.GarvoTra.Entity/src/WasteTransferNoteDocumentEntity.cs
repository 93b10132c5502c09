/*
 * Carries a waste transfer note document with an optional job, route and waste flow number. It
 * syncs as ContainerData with arrival notification and persistence off.
 */
using SYNOLIO.Mobile.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    public class WasteTransferNoteDocumentEntity : MobileEntity
    {
        public int? JobId { get; set; }

        public int? RouteId { get; set; }

        public override int GetId()
        {
            // The id comes from WasteFlowNumberId and is 0 when that is null.
            return WasteFlowNumberId.GetValueOrDefault();
        }

        public override SyncTypeEnum GetSyncType()
        {
            return SyncTypeEnum.ContainerData;
        }

        public override bool NotifyOnArrival()
        {
            return false;
        }

        public override bool Persist()
        {
            return false;
        }

        public override void SetId(int id)
        {
        }

        public int? WasteFlowNumberId { get; set; }

        public string WasteFlowNumber { get; set; }

        public DocumentProcessorEntity Document { get; set; }
    }
}
