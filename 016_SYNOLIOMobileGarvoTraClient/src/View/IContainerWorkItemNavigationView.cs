using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SYNOLIO.Broadcast;
using SYNOLIO.GPSMatching;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Broadcast.Dialog;
using SYNOLIO.Mobile.Client.Configuration;
using SYNOLIO.Mobile.Client.Request.Location;
using SYNOLIO.Mobile.Client.View;
using SYNOLIO.Mobile.Entity;
using SYNOLIO.Mobile.Entity.Mapping;
using SYNOLIO.Mobile.GarvoTra.Client.Settings;
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.View
{
    public interface IContainerWorkItemNavigationView : IView
    {
        void SetSelectedItem(ContainerWorkEntity selectedItem);
        void SetRouteJob(RouteJobEntity routeJob);
        void RefreshCurrentLocation(LocationSettings location);
    }
}
