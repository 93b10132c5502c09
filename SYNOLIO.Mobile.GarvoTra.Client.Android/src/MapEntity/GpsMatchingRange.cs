/*
 * Describes a half-transparent circle drawn around a route item to show its GPS matching range and
 * outcome. For a planned route item, the circle is placed only when a valid customer site area or
 * item coordinate exists, preferring the area. It is then coloured by matching status through
 * SetMapColor. For a completed route item, the circle is placed without validation and is always
 * white. The position, radius and colours go to the base Circle.
 */
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Entity.Mapping;
using SYNOLIO.GPSMatching;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.MapEntity
{
    public class GpsMatchingRange : Circle
    {
        public string MarkerGuid { get; set; }
        /// <summary>
        /// Neither constructor assigns this property or Latitude and Longitude; the range is
        /// written to the base Radius instead.
        /// </summary>
        public double GPSMatchingRange { get; set; }
        public GPSMatchingRangeStatusEnum GPSMatchingRangeStatus { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }

        public GpsMatchingRange(IRouteItemEntity routeItem)
        {
            base.Opacity = 0.5f;
            base.StrokeWidth = 3.0f;

            // A null item, or one without any valid coordinate, leaves the id, radius, position
            // and colours unset. Only opacity and stroke width are applied.
            if (routeItem != null)
            {
                if (CoordinateHelper.ValidateCoordinate(routeItem.CustomerSiteAreaLatitude, routeItem.CustomerSiteAreaLongitude) ||
                    CoordinateHelper.ValidateCoordinate(routeItem.Latitude, routeItem.Longitude))
                {
                    this.MarkerGuid = routeItem.MarkerGuid.ToString();
                    this.Radius = (double)routeItem.GPSMatchingRange;

                    // The area coordinate is checked again to choose the centre. For example, an
                    // invalid area but a valid item coordinate centres the circle on the item.
                    if (CoordinateHelper.ValidateCoordinate(routeItem.CustomerSiteAreaLatitude, routeItem.CustomerSiteAreaLongitude))
                    {
                        base.Position = new GPSCoordinate(routeItem.CustomerSiteAreaLatitude.Value, routeItem.CustomerSiteAreaLongitude.Value);
                    }
                    else
                    {
                        base.Position = new GPSCoordinate(routeItem.Latitude.Value, routeItem.Longitude.Value);
                    }

                    this.GPSMatchingRangeStatus = routeItem.GPSMatchingRangeStatus;
                    this.SetMapColor();
                }
            }
        }

        public GpsMatchingRange(CompletedRouteItem routeItem)
        {
            base.Opacity = 0.5f;
            base.StrokeWidth = 3.0f;

            if (routeItem != null)
            {
                this.MarkerGuid = routeItem.MarkerGuid.ToString();
                this.Radius = routeItem.GPSMatchingRange;
                base.Position = new GPSCoordinate(routeItem.Latitude, routeItem.Longitude);
                this.GPSMatchingRangeStatus = routeItem.GPSMatchingRangeStatus;
                base.FillColor = MapColor.White;
                base.StrokeColor = MapColor.White;
            }
        }

        private void SetMapColor()
        {
            MapColor mapColor;

            switch (this.GPSMatchingRangeStatus)
            {
                case GPSMatchingRangeStatusEnum.Matched:
                    mapColor = MapColor.Green;
                    break;
                case GPSMatchingRangeStatusEnum.Inconclusive:
                    mapColor = MapColor.Orange;
                    break;
                case GPSMatchingRangeStatusEnum.Failed:
                    mapColor = MapColor.Red;
                    break;
                case GPSMatchingRangeStatusEnum.NotEnabled:
                    mapColor = MapColor.White;
                    break;
                // Any status not listed above also falls back to white, the same as NotEnabled.
                default:
                    mapColor = MapColor.White;
                    break;
            }

            base.FillColor = mapColor;
            base.StrokeColor = mapColor;
        }
    }
}
