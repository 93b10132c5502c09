/*
 * Display-only contract with no user callbacks that receives the selected container work item, its
 * route job and current location updates.
 */
using SYNOLIO.Mobile.Client.View;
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
