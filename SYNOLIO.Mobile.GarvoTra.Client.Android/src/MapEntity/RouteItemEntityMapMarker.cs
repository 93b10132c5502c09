/*
 * Turns route items into driver-map markers. There are three ways to build one. An active route
 * item gets a drop icon, coloured by its most severe information flag when it is a collection. A
 * completed route item is always gray. CreateCustomerSiteAreaMarker places a marker at the
 * customer site area and links back to the item through ParentMarkerId and ParentMarkerType. The
 * info window lists the position (unless the items are proximity ordered), the site and the
 * address.
 */
using SYNOLIO.GPSMatching;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Entity.Mapping;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.MapEntity
{
    public class RouteItemEntityMapMarker : IMarker
    {
        /// <summary>
        /// Only the constructors and the factory can assign this; the parameterless constructor
        /// leaves it null.
        /// </summary>
        public string MarkerId { get; private set; }
        public bool IsProximityOrderedItems { get; set; }
        public string MarkerGuid { get; set; }
        public int? ParentMarkerId { get; set; }
        public WorkItemType? ParentMarkerType { get; set; }
        public WorkItemType MarkerType { get; set; }
        public List<RouteItemFlagEntity> InfoFlags { get; set; }
        public int Position { get; set; }
        public string CustomerSiteName { get; set; }
        public string CustomerName { get; set; }
        public string Address { get; set; }
        public double? Latitude { get; set; }
        public double? Longitude { get; set; }
        /// <summary>
        /// Gets a fresh Guid on every call, unlike the constructors, which reuse the item's
        /// MarkerGuid. The "_SiteArea_" infix keeps the id apart from the item's own marker: item
        /// 42 gives "RouteItemEntityMapMarker_SiteArea_42" rather than
        /// "RouteItemEntityMapMarker_42". MarkerType is Undefined and SetMapColor is not called, so
        /// no colour is set.
        /// </summary>
        public static RouteItemEntityMapMarker CreateCustomerSiteAreaMarker(IRouteItemEntity routeItem)
        {
            RouteItemEntityMapMarker marker = new RouteItemEntityMapMarker
            {
                MarkerOptions = new MarkerOptions
                {
                    IconType = MarkerIconType.CustomDrawable,
                    Icon = MarkerIcon.RouteContainerArea,
                },

                ParentMarkerId = routeItem.RouteItemId,
                ParentMarkerType = routeItem.WorkItemType,
                MarkerGuid = Guid.NewGuid().ToString(),
                MarkerId = typeof(RouteItemEntityMapMarker).Name + "_SiteArea_" + routeItem.RouteItemId,
                MarkerType = WorkItemType.Undefined,
                Latitude = routeItem.CustomerSiteAreaLatitude.GetValueOrDefault(),
                Longitude = routeItem.CustomerSiteAreaLongitude.GetValueOrDefault(),
                CustomerSiteName = routeItem.CustomerSiteAreaDescription,
                Position = routeItem.Position,
                CustomerName = routeItem.CustomerName,
                Address = string.IsNullOrEmpty(routeItem.HouseNumber) ? routeItem.Address : $"{routeItem.HouseNumber} {routeItem.Address}",
                InfoFlags = routeItem.InformationFlags
            };
            return marker;
        }
        /// <summary>
        /// The parameter shares the property's name, which is why the assignment below needs
        /// "this.". With a null routeItem, only MarkerOptions is set.
        /// </summary>
        public RouteItemEntityMapMarker(IRouteItemEntity routeItem, bool IsProximityOrderedItems = false)
        {
            MarkerOptions = new MarkerOptions()
            {
                IconType = MarkerIconType.CustomDrawable,
                Icon = MarkerIcon.DriverBlueDrop,
            };


            if (routeItem != null)
            {
                MarkerGuid = routeItem.MarkerGuid.ToString();
                MarkerId = GetType().Name + "_" + routeItem.RouteItemId;
                MarkerType = routeItem.WorkItemType;
                Position = routeItem.Position;
                CustomerSiteName = routeItem.CustomerSiteName;
                CustomerName = routeItem.CustomerName;
                Address = string.IsNullOrEmpty(routeItem.HouseNumber) ? routeItem.Address : $"{routeItem.HouseNumber} {routeItem.Address}";
                Latitude = routeItem.Latitude.GetValueOrDefault();
                Longitude = routeItem.Longitude.GetValueOrDefault();
                this.IsProximityOrderedItems = IsProximityOrderedItems;
                InfoFlags = routeItem.InformationFlags;
                // Must run after MarkerType and InfoFlags are assigned, because it reads both.
                SetMapColor();
            }
        }

        /// <summary>
        /// Only Collection items are coloured; every other type keeps the default colour from
        /// MarkerOptions.
        /// </summary>
        private void SetMapColor()
        {
            var markerType = MarkerType;
            switch (markerType)
            {
                case WorkItemType.Collection:
                    // A null InfoFlags makes the comparison false, so an item without flags is
                    // skipped just like an empty list.
                    if (InfoFlags?.Count > 0)
                    {
                        // Takes the flag with the highest Level; among equal levels, First keeps
                        // the earliest one in the list.
                        RouteItemFlagEntity flag = InfoFlags.OrderByDescending(f => f.Level).First();
                        // Levels other than Orange, Red and Information leave the colour
                        // unchanged.
                        switch (flag.Level)
                        {
                            case FlagLevel.Orange:
                                MarkerOptions.Color = MapColor.Orange;
                                break;
                            case FlagLevel.Red:
                                MarkerOptions.Color = MapColor.Red;
                                break;
                            case FlagLevel.Information:
                                MarkerOptions.Color = MapColor.Green;
                                break;
                        }
                    }
                    break;
            }
        }
        /// <summary>
        /// Gray is set up front and SetMapColor is never called. The id comes from
        /// routeItem.MarkerId, the address is used without a house number, the coordinates stay
        /// nullable and InfoFlags is not set.
        /// </summary>
        public RouteItemEntityMapMarker(CompletedRouteItem routeItem)
        {
            MarkerOptions = new MarkerOptions()
            {
                IconType = MarkerIconType.CustomDrawable,
                Icon = MarkerIcon.DriverBlueDrop,
                Color = MapColor.Gray
            };

            if (routeItem != null)
            {
                MarkerGuid = routeItem.MarkerGuid.ToString();
                MarkerId = GetType().Name + "_" + routeItem.MarkerId;
                MarkerType = routeItem.WorkItemType;
                Position = routeItem.Position;
                CustomerSiteName = routeItem.CustomerSiteName;
                CustomerName = routeItem.CustomerName;
                Address = routeItem.Address;
                Latitude = routeItem.Latitude;
                Longitude = routeItem.Longitude;
                IsProximityOrderedItems = routeItem.IsProximityOrderedItems;
            }
        }
        /// <summary>
        /// Ensures MarkerOptions is never null, even for a marker built through an object
        /// initializer.
        /// </summary>
        public RouteItemEntityMapMarker()
        {
            MarkerOptions = new MarkerOptions();
        }
        public Dictionary<string, string> InfoWindowDictionary
        {
            get
            {
                Dictionary<string, string> info = new Dictionary<string, string>();
                // Position is left out for proximity-ordered items or when it is not positive. For
                // example, position 3 in a non-proximity route gives Position "3", then Site and
                // Address.
                if (!IsProximityOrderedItems && Position > 0)
                    info.Add("Position", Position.ToString());
                info.Add("Site", CustomerSiteName);
                info.Add("Address", Address);
                return info;
            }
        }
        public string InfoWindowString { get; set; }

        public string InfoWindowTitle => CustomerSiteName;

        public InfoWindowContentsType InfoWindowType => InfoWindowContentsType.Basic;

        public MarkerOptions MarkerOptions { get; set; }

        /// <summary>
        /// A missing latitude or longitude becomes 0, so the map point is never null; the empty
        /// setter ignores any assignment.
        /// </summary>
        public GPSCoordinate MapCoordinate { get => new(Latitude.GetValueOrDefault(), Longitude.GetValueOrDefault()); set { } }
    }
}
