/*
 * Wraps a container type entity from a route visit as a map marker. The constructor sets a
 * predefined container icon and passes the source entity to the inherited OverwriteWith. The
 * marker members then read this instance's own inherited container and site order item properties.
 * The id, info window and position are computed on each read rather than stored.
 */
using System.Collections.Generic;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Entity.Mapping;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.MapEntity
{
    public class ContainerEntityMapMarker : RouteVisitAssociatedContainerTypeEntity, IMarker
    {
        public string MarkerId
        {
            get
            {
                // Joins the runtime type name with both ids. For example, ContainerId 5 and
                // ContainerTypeId 2 give "ContainerEntityMapMarker_5_2", so the same container
                // under two types gets two distinct ids.
                return $"{this.GetType().Name}_{ContainerId.ToString()}_{ContainerTypeId.ToString()}";
            }
        }

        public ContainerEntityMapMarker(RouteVisitAssociatedContainerTypeEntity entity)
        {
            MarkerOptions = new MarkerOptions
            {
                Icon = MarkerIcon.Container,
                IconType = MarkerIconType.Predefined
            };

            OverwriteWith(entity);
        }

        public Dictionary<string, string> InfoWindowDictionary 
        { 
            get
            {
                var infoWindow = new Dictionary<string, string>();
                infoWindow.Add("Material", MaterialDescription);
                return infoWindow;
            }
        }

        public string InfoWindowString { get; set; }

        public string InfoWindowTitle
        {
            get
            {
                return ContainerTypeDescription;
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
                    SiteOrderItemLatitude,
                    SiteOrderItemLongitude);
            }

            // Assignments are discarded, and the position is always derived from the site order
            // item coordinates.
            set
            {

            }
        }
    }
}
