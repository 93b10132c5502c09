/*
 * Form for a manual lift on a route visit; handlers for Save read the entered weight through
 * GetWeight.
 */
using SYNOLIO.Mobile.Client.View;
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
