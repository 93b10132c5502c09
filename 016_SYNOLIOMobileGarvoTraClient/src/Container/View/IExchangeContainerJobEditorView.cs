using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Broadcast.Dialog;
using SYNOLIO.Mobile.Client.Broadcast.Entity;
using SYNOLIO.Mobile.GarvoTra.Client.Util;
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.Container.View
{
    public interface IExchangeContainerJobEditorView : IContainerJobEditorView
    {
        System.Action Reclassify { get; set; }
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
