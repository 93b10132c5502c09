/*
 * Exposes a route segment entity as a map marker with default options. The constructor passes the
 * source to OverwriteWith, and the marker's id, position text and coordinate are read from the
 * inherited RouteSegmentId, Position, Latitude and Longitude. The info window title is always
 * "Route Segment".
 */
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Entity.Mapping;
using System.Collections.Generic;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.MapEntity
{
    public class RouteSegmentEntityMapMarker : RouteSegmentEntity, IMarker
    {
        public RouteSegmentEntityMapMarker(RouteSegmentEntity routeSegment)
        {
            MarkerOptions = new MarkerOptions();
            OverwriteWith(routeSegment);
        }

        /// <summary>
        /// For example, segment 7 gives "RouteSegmentEntityMapMarker_7".
        /// </summary>
        public string MarkerId { get { return GetType().Name + "_" + RouteSegmentId; } }
        public Dictionary<string, string> InfoWindowDictionary => new Dictionary<string, string>
            {
                {"Position", Position.ToString() }
            };

        public string InfoWindowString { get; set; }

        public string InfoWindowTitle => "Route Segment";

        public InfoWindowContentsType InfoWindowType => InfoWindowContentsType.Basic;

        public MarkerOptions MarkerOptions { get; set; }

        public GPSCoordinate MapCoordinate
        { get => new GPSCoordinate(Latitude, Longitude); set { } }
    }
}
