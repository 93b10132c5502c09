/*
 * Carries list-wide display settings and selection state from the adapter to each view holder's
 * Bind. IsNavigationEnabled is not stored; it reads the configuration singleton on every access.
 */
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Adapter.WorkItems.ViewHolders;

public class WorkItemAdapterParameters
{
    public bool IsProximityOrdered { get; set; }
    
    public bool IsJobStatusEnabled { get; set; }
    
    public bool IsGoogleMapsEnabled { get; set; }
    
    public bool ShowRouteVisitContainerDetails { get; set; }
    
    public IWorkItemEntity? ClosestWorkItem { get; set; }
    
    public IWorkItemEntity? SecondClosestWorkItem { get; set; }
    
    public int SelectedPosition { get; set; }
    
    public bool IsNavigationEnabled
    {
        get
        {
            return GarvoTraConfigurationCollection.Instance.EnableNavigation;
        }
    }
    
    public bool HasCalloutRejectReasons { get; set; }
}
