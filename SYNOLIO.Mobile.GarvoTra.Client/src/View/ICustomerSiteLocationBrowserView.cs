/*
 * Search screen for customer site locations, shown both in a list and on a map. The view raises
 * Search, SubmitSelection, Cancel and the imperial-units toggle. The driving code reads the
 * criteria, proximity, selection and unit mode through the getters and pushes state back through
 * the setters. List results and map results are set separately.
 */
using SYNOLIO.Location.Geography;
using SYNOLIO.Mobile.Client.View;
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.View
{
    public interface ICustomerSiteLocationBrowserView : IView
    {
        void SetSubmitLabel(string submitButtonLabel);
        void InitialiseMap(string hostUrl, int initialZoom, string defaultCentre, int debuggingPort);
        void SetMapVehicleLocation(Position vehicleLocation);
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
        /// <summary>
        /// Proximity is a plain double with no unit fixed here, and the unit mode is read on its
        /// own through GetDisplayUnitsInImperial.
        /// </summary>
        double GetSearchProximity();
        CustomerSiteLocationEntity GetSelectedCustomerSite();
        bool GetDisplayUnitsInImperial();
    }
}
