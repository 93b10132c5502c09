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
    public interface IDropContainerJobEditorView : IContainerJobEditorView
    {
        void SetDeliveredTag(string tag);
        Action<MaterialEntity> SelectedMaterialChanged { get; set; }
        Action<ContainerTypeEntity> SelectedContainerTypeChanged { get; set; }
        void SetDeliveredSerialNo(string serialNo);
    }
}
