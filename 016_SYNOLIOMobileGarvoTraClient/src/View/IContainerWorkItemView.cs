using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Broadcast.Entity;
using SYNOLIO.Mobile.Client.View;
using SYNOLIO.Mobile.GarvoTra.Client.Resources;
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.View
{
    public interface IContainerWorkItemView : IView
    {
        System.Action<string> TagChanged { get; set; }
        System.Action<string> SerialChanged { get; set; }
        System.Action<string> ContainerNotesChanged { get; set; }
        System.Action<ContainerTypeEntity> ContainerTypeChanged { get; set; }
        System.Action<TipLocationEntity> ReturnLocationChanged { get; set; }
        void SetRouteJob(RouteJobEntity routeJob);
        void SetContainerWorkItem(ContainerWorkEntity item);
        void SetContainerTypes(List<ContainerTypeEntity> containerTypes);
        void SetReturnLocations(List<TipLocationEntity> returnLocations);
    }
}
