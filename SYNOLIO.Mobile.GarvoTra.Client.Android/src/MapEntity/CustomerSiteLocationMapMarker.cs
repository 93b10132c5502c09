/*
 * Shows a customer site location as a red predefined marker. The constructor passes the site to
 * the inherited OverwriteWith. The marker members then read this instance's inherited site id,
 * name, address and coordinates. The id, info window and coordinate are rebuilt on every read.
 */
using System.Collections.Generic;
using SYNOLIO.Mobile.Entity.Mapping;
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.MapEntity
{
    public class CustomerSiteLocationMapMarker : CustomerSiteLocationEntity, IMarker
    {
        public string MarkerId
        {
            get
            {
                // For example, CustomerSiteId 42 gives "CustomerSiteLocationMapMarker_42".
                return this.GetType().Name + "_" + this.CustomerSiteId.ToString();
            }
        }

        public CustomerSiteLocationMapMarker(CustomerSiteLocationEntity site)
        {
            this.MarkerOptions = new MarkerOptions
            {
                Icon = MarkerIcon.DefaultRedMarker,
                IconType = MarkerIconType.Predefined
            };

            OverwriteWith(site);
        }

        public Dictionary<string, string> InfoWindowDictionary
        {
            get
            {
                // The two keys are fixed literals, so Dictionary.Add cannot hit a duplicate here.
                // Null site names or addresses are stored as null values.
                var infoWindow = new Dictionary<string, string>();
                infoWindow.Add("Site", SiteName);
                infoWindow.Add("Address", AddressAsOneLine);

                return infoWindow;
            }
        }

        public string InfoWindowString { get; set; }

        public string InfoWindowTitle
        {
            get
            {
                return SiteName;
            }
        }

        public InfoWindowContentsType InfoWindowType
        {
            get
            {
                return InfoWindowContentsType.KeyValuePair;
            }
        }

        public MarkerOptions MarkerOptions { get; set; }


        public GPSCoordinate MapCoordinate
        {
            get
            {
                return new GPSCoordinate(
                    this.Latitude,
                    this.Longitude);
            }

            // Assignments have no effect, and the coordinate always mirrors Latitude and
            // Longitude.
            set
            {

            }
        }
    }
}
