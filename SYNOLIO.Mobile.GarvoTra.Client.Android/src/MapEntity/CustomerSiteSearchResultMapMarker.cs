/*
 * Presents one customer site search hit as a red map marker whose info window depends on the kind
 * of search. The constructor stores the caller's row labels, search type and term. It then copies
 * the public settable properties of the given audit entity onto this instance through the private
 * OverwriteWith. InfoWindowDictionary labels the address, containers and a detail line, and
 * FormattedDetailLine chooses that detail by search type. MapCoordinate returns null when the site
 * lacks a full position.
 */
using System;
using System.Collections.Generic;
using SYNOLIO.Location;
using SYNOLIO.Location.Geography;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Entity.Mapping;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.MapEntity
{
    public class CustomerSiteSearchResultMapMarker : CustomerSiteAuditEntity, IMarker
    {
        private readonly string addressLineLabel;
        private readonly string containerLabel;
        private readonly string detailLineLabel;
        /// <summary>
        /// A value of 0 shows the search term, 1 the tags, 2 the serial numbers and 3 the distance.
        /// Any other value leaves the detail line empty.
        /// </summary>
        private readonly int searchType;
        private readonly string searchTerm;

        public string MarkerId
        {
            get
            {
                return $"{this.GetType().Name}_{CustomerSiteId.ToString()}_{CustomerId.ToString()}";
            }
        }

        public CustomerSiteSearchResultMapMarker(CustomerSiteAuditEntity site, string addressLineLabel, string containerLabel, string detailLineLabel, int searchType, string searchTerm)
        {
            this.MarkerOptions = new MarkerOptions
            {
                Icon = MarkerIcon.DefaultRedMarker,
                IconType = MarkerIconType.Predefined
            };

            this.addressLineLabel = addressLineLabel;
            this.detailLineLabel = detailLineLabel;
            this.containerLabel = containerLabel;
            this.searchType = searchType;
            this.searchTerm = searchTerm;

            OverwriteWith(site);
        }

        public Dictionary<string, string> InfoWindowDictionary
        {
            get
            {
                var infoWindow = new Dictionary<string, string>();
                // The labels come from the caller, so two equal labels or a null label make
                // Dictionary.Add throw.
                infoWindow.Add(this.addressLineLabel, this.AddressLine);
                infoWindow.Add(this.containerLabel, this.Containers);
                infoWindow.Add(this.detailLineLabel, this.FormattedDetailLine);

                return infoWindow;
            }
        }

        private string FormattedDetailLine
        {
            get
            {
                var strDetailLine = string.Empty;
                if (this.searchType == 0)
                {
                    strDetailLine = this.searchTerm;
                }
                else if (this.searchType == 1)
                {
                    strDetailLine = this.Tags;
                }
                else if (this.searchType == 2)
                {
                    strDetailLine = this.SerialNumbers;
                }
                else if (this.searchType == 3)
                {
                    // The distance is converted to miles first when the configuration asks for
                    // imperial units, in which case distanceInKm holds miles. It is then rounded
                    // to two places. For example, a metric DistanceInKM of 12.346 shows as 12.35
                    // in the current culture's number format.
                    var isImperial = GarvoTraConfigurationCollection.Instance.IsUnitsDisplayedAsImperial;
                    var distanceInKm = isImperial ? Geography.ConvertKilometersToMiles(this.DistanceInKM) : this.DistanceInKM;

                    strDetailLine = System.Math.Round(
                        distanceInKm,
                        2)
                        .ToString();
                }

                return strDetailLine;
            }
        }

        public string InfoWindowString { get; set; }

        public string InfoWindowTitle
        {
            get
            {
                return this.HeaderLine;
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
                // Both parts must be present; otherwise callers receive null instead of a
                // coordinate.
                if (this.Latitude.HasValue && this.Longitude.HasValue)
                {
                    return new GPSCoordinate(
                        this.Latitude.Value,
                        this.Longitude.Value);
                }

                return null;
            }

            set
            {

            }
        }

        private void OverwriteWith(CustomerSiteAuditEntity entity)
        {
            var sourceType = entity.GetType();
            var targetType = this.GetType();

            // Accepts only an entity whose runtime type is this type or one of its base types,
            // because IsInstanceOfType checks whether this instance is assignable to the source
            // type. Any other type throws.
            if (!targetType.Equals(sourceType) && !sourceType.IsInstanceOfType(this))
            {
                throw new Exception("The arguments type (" + sourceType.FullName + ") must be the same or in the inheritance heirarchy of the containing type (" + targetType.FullName + ")");
            }

            foreach (var property in sourceType.GetProperties())
            {
                // Only properties with a public setter are copied. When the source is itself a
                // search result marker, this also overwrites MarkerOptions and InfoWindowString.
                if (property.GetSetMethod() != null)
                {
                    var value = property.GetValue(entity, null);
                    property.SetValue(this, value, null);
                }
            }
        }
    }
}
