/*
 * Read-only settings for collection route behaviour: proximity checks and highlighting, map paths
 * between points, visit sync, reject auto-capture and route recalculation frequency.
 */
namespace SYNOLIO.Mobile.GarvoTra.Client.Services
{
    public interface ICollectionRouteConfiguration
	{
		int CollectionRouteProximityFrequency { get; }
		int CollectionRouteProximityFullSortIntervals { get; }
		/// <summary>
		/// The name gives the unit as meters.
		/// </summary>
		int CollectionRouteProximityHighlightDistanceMeters { get; }
        bool CollectionRouteConstantlySyncronizeRouteVisits { get; }
		bool CollectionRoutePathBetweenMapsPointsEnabled { get; }
        bool ScheduleRoutePathBetweenMapsPointsEnabled { get; }
        int CollectionRouteToggleClosestVisitsCount { get; }

        bool CollectionSchedulesByVehicle { get; }

        bool CollectionRouteVisitAutoCaptureOnReject { get; }
        int RouteCalculationUpdateFrequency { get; }
	}
}
