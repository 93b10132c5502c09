using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Broadcast.Entity;
using SYNOLIO.Mobile.Client.View;
using SYNOLIO.Mobile.Entity;
using SYNOLIO.Mobile.GarvoTra.Client.HardwareIntegration;
using SYNOLIO.Mobile.GarvoTra.Client.LocalPersistence;
using SYNOLIO.Mobile.GarvoTra.Client.Services;
using SYNOLIO.Mobile.GarvoTra.Client.Util;
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.View
{
    public interface IManualLiftEventView : IView
    {
        Action Save { get; set; }
        Action Cancel { get; set; }
        decimal GetWeight();
        void SetRouteVisit(RouteVisitEntity routeVisit);
    }
}
