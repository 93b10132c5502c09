/*
 * Exposes a vehicle entity as a map marker labelled by its VehicleCode. Unlike the other markers,
 * MapCoordinate is a plain auto-property that the entity does not fill in. It stays null until a
 * caller assigns a position.
 */
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Entity.Mapping;
using System.Collections.Generic;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.MapEntity
{
    public class VehicleEntityMapMarker : VehicleEntity, IMarker
    {
        public VehicleEntityMapMarker(VehicleEntity vehicleEntity)
        {
            MarkerOptions = new MarkerOptions();
            OverwriteWith(vehicleEntity);
        }
        public string MarkerId { get { return GetType().Name + "_" + VehicleId; } }
        public Dictionary<string, string> InfoWindowDictionary => new Dictionary<string, string>
            {
                {"Truck Code", VehicleCode }
            };
        public string InfoWindowString { get; set; }

        public string InfoWindowTitle => VehicleCode;

        public InfoWindowContentsType InfoWindowType => InfoWindowContentsType.Basic;

        public MarkerOptions MarkerOptions { get; set; }

        public GPSCoordinate MapCoordinate { get; set; }
    }
}
