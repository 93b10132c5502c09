/*
 * Works out how many photos a work item may have: route visits scale the per-quantity limit by
 * PlannedQuantity, and other items use the per-job limit.
 */
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.GarvoTra.Client.Util;

namespace SYNOLIO.Mobile.GarvoTra.Client.Util
{
    public static class RouteExtensions
    {
        public static int GetPhotoLimit(this IWorkItemEntity routeItem)
        {
            return routeItem is RouteVisitEntity routeVisit
                ? GetRouteVisitPhotoLimit(routeVisit)
                : GarvoTraConfigurationCollection.Instance.PerJobPhotoLimit;
        }

        private static int GetRouteVisitPhotoLimit(RouteVisitEntity routeVisit)
        {
            // With PlannedQuantity 3 and a per-quantity limit of 5 the limit is 15; a quantity of
            // zero or less gives 5.
            return routeVisit.PlannedQuantity > 0
                ? (int)routeVisit.PlannedQuantity * GarvoTraConfigurationCollection.Instance.VisitPhotoLimitPerQuantity
                : GarvoTraConfigurationCollection.Instance.VisitPhotoLimitPerQuantity;
        }
    }
}
