using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SYNOLIO.Location.Geography;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Broadcast.Dialog;
using SYNOLIO.Mobile.Client.Broadcast.Map;
using SYNOLIO.Mobile.Client.Controller;
using SYNOLIO.Mobile.Client.Request.Location;
using SYNOLIO.Mobile.Client.View;
using SYNOLIO.Mobile.Entity;
using SYNOLIO.Mobile.Entity.Mapping;
using SYNOLIO.Mobile.GarvoTra.Client.Resources;
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.View
{
    public interface INavigateView : IView
    {
        void InitialiseMap(string hostUrl, int initialZoom, string defaultCentre, int debuggingPort);
        bool TrackingEnabled { get; set; }
        void SetVehicleLocation(Position coordinate, double? bearing);
        void SetJobDetails(JobEntity job);
        void SetDisposalDetails(DisposalSupplierSiteEntity disposalSite);
    }
}
