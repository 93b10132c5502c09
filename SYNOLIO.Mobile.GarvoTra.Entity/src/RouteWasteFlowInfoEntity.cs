/*
 * Holds a waste flow number for a route together with its disposal supplier site and document. It
 * is keyed by the nullable WasteFlowNumberId, persisted and synced under WorkItemManager, and
 * raises no arrival notification.
 */
using System;
using SYNOLIO.Mobile.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    [Serializable]
    public class RouteWasteFlowInfoEntity : MobileEntity
    {
        #region Entity Properties
        public int? WasteFlowNumberId { get; set; }
        public DisposalSupplierSiteEntity DisposalSupplierSite { get; set; }
        public DocumentProcessorEntity Document { get; set; }
        public string WasteFlowNumber { get; set; }

        #endregion

        #region MobileEntity Implementation

        public override int GetId()
        {
            // Reading .Value throws InvalidOperationException while WasteFlowNumberId is null, so
            // SetId or the property must be set before GetId is called.
            return WasteFlowNumberId.Value;
        }

        public override SyncTypeEnum GetSyncType()
        {
            return SyncTypeEnum.WorkItemManager;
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
            WasteFlowNumberId = id;
        }

        #endregion
    }
}
