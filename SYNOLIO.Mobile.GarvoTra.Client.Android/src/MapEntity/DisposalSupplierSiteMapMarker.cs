/*
 * Shows a disposal supplier site as a yellow predefined marker. The constructor passes the site to
 * the inherited OverwriteWith. The members then read this instance's inherited supplier site id,
 * name, address and coordinates. The info window holds only the address, with the site name as its
 * title.
 */
using System.Collections.Generic;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Entity.Mapping;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.MapEntity
{
    public class DisposalSupplierSiteMapMarker : DisposalSupplierSiteEntity, IMarker
    {
        public string MarkerId
        {
            get
            {
                // For example, SupplierSiteId 7 gives "DisposalSupplierSiteMapMarker_7".
                return this.GetType().Name + "_" + this.SupplierSiteId.ToString();
            }
        }

        public DisposalSupplierSiteMapMarker(DisposalSupplierSiteEntity site)
        {
            this.MarkerOptions = new MarkerOptions
            {
                Icon = MarkerIcon.DefaultYellowMarker,
                IconType = MarkerIconType.Predefined
            };

            OverwriteWith(site);
        }

        public Dictionary<string, string> InfoWindowDictionary
        {
            get
            {
                var infoWindow = new Dictionary<string, string>();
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
                // Only coordinates that pass CoordinateHelper.ValidateCoordinate produce a
                // position. Otherwise the getter returns null, so callers must handle a marker
                // without a location.
                if (SYNOLIO.GPSMatching.CoordinateHelper.ValidateCoordinate(this.Latitude, this.Longitude))
                {
                    return new GPSCoordinate(
                        this.Latitude.Value,
                        this.Longitude.Value);
                }

                return null;
            }

            // Assignments have no effect, and the position is always derived from Latitude and
            // Longitude.
            set
            {

            }
        }
    }
}
