using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SYNOLIO.Mobile.GarvoTra.Client.View;
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.RouteJob.View
{
    public interface IRouteJobRemovalView : IRouteJobView
    {
        System.Action<string> RemovedTagChanged { get; set; }
        System.Action<string> RemovedSerialNumberChanged { get; set; }
        System.Action<string> RemovedContainerNotesChanged { get; set; }
        System.Action<ContainerTypeEntity> RemovedContainerTypeChanged { get; set; }
        void SetRemovedTag(string tag);
        void SetRemovedTagHint(string formattedTag);
        void SetRemovedSerialNumber(string serialNumber);
        void SetRemovedSerialValidation(bool isValid);
    }
}
