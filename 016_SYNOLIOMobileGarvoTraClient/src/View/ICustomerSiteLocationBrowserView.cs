using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SYNOLIO.Broadcast;
using SYNOLIO.GPSMatching;
using SYNOLIO.Location;
using SYNOLIO.Location.Geography;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Broadcast.Controller;
using SYNOLIO.Mobile.Client.Broadcast.Dialog;
using SYNOLIO.Mobile.Client.Broadcast.Entity;
using SYNOLIO.Mobile.Client.Broadcast.Location;
using SYNOLIO.Mobile.Client.Controller;
using SYNOLIO.Mobile.Client.GPS;
using SYNOLIO.Mobile.Client.Request.Location;
using SYNOLIO.Mobile.Client.View;
using SYNOLIO.Mobile.Entity;
using SYNOLIO.Mobile.Entity.Mapping;
using SYNOLIO.Mobile.GarvoTra.Client.Resources;
using SYNOLIO.Mobile.GarvoTra.Client.Util;
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.View
{
    public interface ICustomerSiteLocationBrowserView : IView
    {
        void SetSubmitLabel(string submitButtonLabel);
        void InitialiseMap(string hostUrl, int initialZoom, string defaultCentre, int debuggingPort);
        void SetMapVehicleLocation(Geography.Position vehicleLocation);
        Action Search { get; set; }
        Action SubmitSelection { get; set; }
        Action Cancel { get; set; }
        Action ToggleUnitsInImperial { get; set; }
        void SetDisplayUnitsInImperial(bool displayUnitsInImperial);
        void SetSearchCriteria(string criteria);
        void SetSearchProximity(double proximity);
        void SetListSearchResults(IList<CustomerSiteLocationEntity> listSearchResults);
        void SetMapSearchResults(IList<CustomerSiteLocationEntity> mapSearchResults);
        void SetSelectedCustomerSite(CustomerSiteLocationEntity selectedSite);
        string GetSearchCriteria();
        double GetSearchProximity();
        CustomerSiteLocationEntity GetSelectedCustomerSite();
        bool GetDisplayUnitsInImperial();
    }
}
