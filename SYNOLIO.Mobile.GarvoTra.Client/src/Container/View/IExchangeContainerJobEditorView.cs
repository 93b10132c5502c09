/*
 * Extends the container job editor for an exchange, which handles two containers: removed and
 * delivered tags and serial numbers, a tip location list and selection, and reclassify actions.
 * The two IsWizardOn queries let a caller tell which scan page is showing before choosing
 * SetRemovedTag or SetDeliveredTag.
 */
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.Container.View
{
    public interface IExchangeContainerJobEditorView : IContainerJobEditorView
    {
        Action Reclassify { get; set; }
        bool IsWizardOnRemoveScanPage();
        void SetRemovedTag(string tag);
        bool IsWizardOnDeliverScanPage();
        void SetDeliveredTag(string tag);
        void SetRemovedSerialNo(string serialNo);
        void SetDeliveredSerialNo(string serialNo);
        void SetSelectedTipLocation(TipLocationEntity tipLocation);
        TipLocationEntity GetSelectedTipLocation();
        ActionEntity GetReclassifyAction();
        void SetTipLocations(IList<TipLocationEntity> tipLocations);
        void SetReclassifyActions(IList<ActionEntity> actions);
    }
}
