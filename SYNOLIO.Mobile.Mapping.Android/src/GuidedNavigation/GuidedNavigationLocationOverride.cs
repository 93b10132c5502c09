/*
 * Holds the latest location passed to UpdateLocation and raises OnLocationChanged with it. The
 * value is stored even when nothing is subscribed.
 */
using SYNOLIO.Mobile.Entity.Mapping;

namespace SYNOLIO.Mobile.Mapping.Android.GuidedNavigation
{
	public class GuidedNavigationLocationOverride : WebPortalComponent.ILocationOverride
	{
		public WebPortalComponent.Location LastLocation { get; private set; }

		public event WebPortalComponent.LocationOverrideEventHandler OnLocationChanged;

		public void UpdateLocation(WebPortalComponent.Location location)
		{
			LastLocation = location;
			OnLocationChanged?.Invoke(LastLocation);
		}
	}
}
