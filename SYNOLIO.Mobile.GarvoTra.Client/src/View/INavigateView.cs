/*
 * Navigation map showing the vehicle position with an optional bearing, and the target job or
 * disposal site.
 */
using SYNOLIO.Location.Geography;
using SYNOLIO.Mobile.Client.View;
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.View
{
    public interface INavigateView : IView
    {
        /// <summary>
        /// The new modifier hides an inherited Close member and redeclares it here as a settable
        /// Action.
        /// </summary>
        new Action Close { get; set; }
        void InitialiseMap(string hostUrl, int initialZoom, string defaultCentre, int debuggingPort);
        bool TrackingEnabled { get; set; }
        void SetVehicleLocation(Position coordinate, double? bearing);
        void SetJobDetails(JobEntity job);
        void SetDisposalDetails(DisposalSupplierSiteEntity disposalSite);
    }
}
