/*
 * Wraps a point-of-interest entity as a map marker. The constructor picks a custom drawable icon
 * from the point's type and then passes the source entity to OverwriteWith. The marker's id, info
 * window and coordinate are then read from the inherited properties. MapCoordinate is null
 * whenever CoordinateHelper.ValidateCoordinate rejects the latitude/longitude pair.
 */
using SYNOLIO.GPSMatching;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Entity.Mapping;
using System.Collections.Generic;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.MapEntity
{
    public class PointOfInterestMapMarker : PointOfInterestEntity, IMarker
    {
        public PointOfInterestMapMarker(PointOfInterestEntity pointOfInterest)
        {
            MarkerIcon markerIcon;
            // Only DangerousGoods, Depot, Parking and WeighBridge get a dedicated icon; any other
            // type, including values added to the enum later, falls to MarkerIcon.Normal.
            switch (pointOfInterest.Type)
            {
                case PointOfInterestType.DangerousGoods:
                    markerIcon = MarkerIcon.DangerousGoods;
                    break;
                case PointOfInterestType.Depot:
                    markerIcon = MarkerIcon.Depot;
                    break;
                case PointOfInterestType.Parking:
                    markerIcon = MarkerIcon.Parking;
                    break;
                case PointOfInterestType.WeighBridge:
                    markerIcon = MarkerIcon.WeighBridge;
                    break;
                default:
                    markerIcon = MarkerIcon.Normal;
                    break;
            }
            MarkerOptions = new MarkerOptions()
            {
                Icon = markerIcon,
                IconType = MarkerIconType.CustomDrawable
            };

            OverwriteWith(pointOfInterest);
        }

        /// <summary>
        /// Uses the runtime type name, so a point with id 12 gives "PointOfInterestMapMarker_12",
        /// and a subclass would get its own prefix.
        /// </summary>
        public string MarkerId { get { return GetType().Name + "_" + PointOfInterestId; } }
        /// <summary>
        /// A new dictionary is built on every read, so it always shows the current Address1.
        /// </summary>
        public Dictionary<string, string> InfoWindowDictionary => new Dictionary<string, string>
            {
                {"Address", Address1 }
            };
        public string InfoWindowString { get; set; }

        public string InfoWindowTitle => Description;

        public InfoWindowContentsType InfoWindowType => InfoWindowContentsType.Basic;

        public MarkerOptions MarkerOptions { get; set; }

        /// <summary>
        /// Latitude.Value and Longitude.Value are read only after the validation passes; the empty
        /// setter discards any assigned value.
        /// </summary>
        public GPSCoordinate MapCoordinate
        { get => CoordinateHelper.ValidateCoordinate(Latitude, Longitude) ? new GPSCoordinate(Latitude.Value, Longitude.Value) : null; set { } }
    }
}
