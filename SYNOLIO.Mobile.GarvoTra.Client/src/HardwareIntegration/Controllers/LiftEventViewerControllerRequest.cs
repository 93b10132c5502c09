/*
 * Holds a collection route and an optional route visit id as request data; nothing here checks or
 * fills either property.
 */
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.HardwareIntegration.Controllers
{
    public class LiftEventViewerControllerRequest
    {
        public CollectionRouteEntity Route { get; set; }

        public int? RouteVisitId { get; set; }
    }
}
