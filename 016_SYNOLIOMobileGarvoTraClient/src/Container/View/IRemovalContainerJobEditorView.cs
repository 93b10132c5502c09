using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Broadcast.Entity;
using SYNOLIO.Mobile.GarvoTra.Client.Util;
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.Container.View
{
    public interface IRemovalContainerJobEditorView : IContainerJobEditorView
    {
        void SetTag(string tag);
        void SetRemovedSerialNumber(string serialNo);
        void SetSelectedTipLocation(TipLocationEntity tipLocation);
        TipLocationEntity GetSelectedTipLocation();
        void SetTipLocations(IList<TipLocationEntity> tipLocations);
    }
}
