using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Broadcast.Dialog;
using SYNOLIO.Mobile.Client.Broadcast.Entity;
using SYNOLIO.Mobile.Client.Controller;
using SYNOLIO.Mobile.Client.Request.Dialog;
using SYNOLIO.Mobile.GarvoTra.Client.Resources;
using SYNOLIO.Mobile.GarvoTra.Client.Util;
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.Container.View
{
    public interface IRepairContainerJobEditorView : IPartEditableContainerJobView
    {
        Action Reclassify { get; set; }
        void SetTag(string tag);
        void SetSerialNumber(string serialNumber);
        ActionEntity GetReclassifyAction();
        void SetReclassifyActions(IList<ActionEntity> actions);
    }
}
