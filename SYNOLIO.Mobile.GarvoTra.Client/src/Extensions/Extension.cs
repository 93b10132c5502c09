/*
 * Turns supplier sites, company outlets and route jobs into geofence metadata for a route, and
 * checks whether an entity has the location data those conversions need. Each conversion fills
 * identity, position, a radius with a fallback, a site kind, the owning route as parent, and a
 * JSON string of extra site details. Sites and outlets read Latitude and Longitude with .Value, so
 * a missing coordinate throws there, while route jobs fall back to 0.
 */
using SYNOLIO.GPSMatching;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Entity;
using SYNOLIO.Mobile.Entity.Util;

namespace SYNOLIO.Mobile.GarvoTra.Client.Extensions
{
    public static class Extension
    {
        /// <summary>
        /// The owner type is Resource for a RouteAndResourceRoute route and Route otherwise. A site
        /// radius above 0 wins; otherwise the default is used, so a radius of 0 with a default of
        /// 150 gives 150. IsRefuelSite switches the site kind in both the metadata and the extra
        /// info.
        /// </summary>
        public static GeofenceEventMetadata SupplierSiteToGeofenceData(this SupplierSiteEntity supplierSiteEntity, int defaultCustomerRadiusMetres, RouteEntity route, bool IsRefuelSite = false)
        {
            GeofenceEventMetadata siteGeofenceMetadata = new GeofenceEventMetadata()
            {
                Id = supplierSiteEntity.SupplierSiteId.ToString(),
                GUID = supplierSiteEntity.GUID,
                Latitude = supplierSiteEntity.Latitude.Value,
                Longitude = supplierSiteEntity.Longitude.Value,
                OwnerType = route.RouteSpecification == RouteSpecification.RouteAndResourceRoute ? EntityOwnerType.Resource : EntityOwnerType.Route,
                Name = supplierSiteEntity.SiteName,
                Radius = supplierSiteEntity.GeofenceRadius > 0 ? supplierSiteEntity.GeofenceRadius : defaultCustomerRadiusMetres,
                SiteKind = IsRefuelSite ? SiteKind.Refuel : SiteKind.Supplier,
                OwnerId = supplierSiteEntity.SupplierSiteId,
                OwnerGUID = supplierSiteEntity.GUID,
                ParentGUID = route.GUID,
                ParentId = route.RouteId,
                AdditionalInformation = new EventAdditionalInfo()
                {
                    SiteKind = (IsRefuelSite ? SiteKind.Refuel : SiteKind.Supplier).ToString(),
                    SiteGUID = supplierSiteEntity.GUID
                }.ToJsonString()
            };
            return siteGeofenceMetadata;
        }

        /// <summary>
        /// Same mapping as for supplier sites, with the site kind fixed to CompanyOutlet and the
        /// outlet's own GUID as SiteGUID.
        /// </summary>
        public static GeofenceEventMetadata CompanyOutletToGeofenceData(this CompanyOutletEntity companyOutletEntity, int defaultCustomerRadiusMetres, RouteEntity route)
        {
            GeofenceEventMetadata siteGeofenceMetadata = new GeofenceEventMetadata()
            {
                Id = companyOutletEntity.CompanyOutletId.ToString(),
                GUID = companyOutletEntity.GUID,
                OwnerType = route.RouteSpecification == RouteSpecification.RouteAndResourceRoute ? EntityOwnerType.Resource : EntityOwnerType.Route,
                Latitude = companyOutletEntity.Latitude.Value,
                Longitude = companyOutletEntity.Longitude.Value,
                Name = companyOutletEntity.CompanyOutletName,
                Radius = companyOutletEntity.GeofenceRadius > 0 ? companyOutletEntity.GeofenceRadius : defaultCustomerRadiusMetres,
                OwnerId = companyOutletEntity.CompanyOutletId,
                OwnerGUID = companyOutletEntity.GUID,
                SiteKind = SiteKind.CompanyOutlet,
                ParentId = route.RouteId,
                ParentGUID = route.GUID,
                AdditionalInformation = new EventAdditionalInfo()
                {
                    SiteKind = SiteKind.CompanyOutlet.ToString(),
                    SiteGUID = companyOutletEntity.GUID
                }.ToJsonString()
            };
            return siteGeofenceMetadata;
        }

        public static GeofenceEventMetadata RouteJobToGeofenceData(this RouteJobEntity routeJob, RouteEntity route, int defaultCustomerRadiusMetres)
        {
            // The radius is GPSMatchingRange, or the default when the range is null, and 500 when
            // that value is not positive. The ?? only covers null, so a range of 0 with a default
            // of 200 gives 500, not 200. Missing coordinates become 0.
            var data = new GeofenceEventMetadata
            {
                Id = routeJob.RouteJobId.ToString(),
                GUID = routeJob.GUID,
                Latitude = routeJob.Latitude ?? 0,
                Longitude = routeJob.Longitude ?? 0,
                OwnerType = EntityOwnerType.RouteJob,
                Name = routeJob.CustomerSiteName,
                Radius = (routeJob.GPSMatchingRange ?? defaultCustomerRadiusMetres) > 0 ? (routeJob.GPSMatchingRange ?? defaultCustomerRadiusMetres) : 500,
                SiteKind = SiteKind.Customer,
                JobGUID = routeJob.GUID,
                JobId = routeJob.RouteJobId,
                OwnerId = routeJob.RouteJobId,
                OwnerGUID = routeJob.GUID,
                ParentId = route.RouteId,
                ParentGUID = route.GUID,
            };
            // Unlike the site conversions, SiteGUID here is the customer site's GUID rather than
            // the job's own GUID.
            var eventAdditionalInfo = new EventAdditionalInfo
            {
                SiteKind = SiteKind.Customer.ToString(),
                SiteGUID = routeJob.CustomerSiteGUID,
            };
            // The schedule group GUID is added only when the job belongs to a route group.
            if (routeJob.RouteGroup != null)
            {
                eventAdditionalInfo.ScheduleGroupGUID = routeJob.RouteGroup.GUID;
            }
            data.AdditionalInformation = JsonSerialization.ToJsonString(eventAdditionalInfo);
            return data;
        }

        public static bool HasGeofenceValidSiteLocations(this SupplierSiteEntity supplierSiteEntity, int defaultCustomerRadiusMetres)
        {
            // Valid when the coordinates pass HasValidCoordinates and some radius is positive,
            // matching the radius fallback in SupplierSiteToGeofenceData.
            return supplierSiteEntity.HasValidCoordinates && (supplierSiteEntity.GeofenceRadius > 0 || defaultCustomerRadiusMetres > 0);
        }

        public static bool HasGeofenceValidOutletLocations(this CompanyOutletEntity companyOutletEntity, int defaultCustomerRadiusMetres)
        {
            // Requires both coordinates to be present, since CompanyOutletToGeofenceData reads
            // them with .Value, and requires a positive outlet or default radius.
            if (companyOutletEntity.Latitude.HasValue
              && companyOutletEntity.Longitude.HasValue
                && (companyOutletEntity.GeofenceRadius > 0 || defaultCustomerRadiusMetres > 0))
            {
                return true;
            }
            return false;
        }

        public static bool HasValidCustomerSiteLocations(this RouteJobEntity routeJob)
        {
            // Unlike the other checks, no radius is needed, since RouteJobToGeofenceData falls
            // back to 500.
            return CoordinateHelper.ValidateCoordinate(routeJob.Latitude, routeJob.Longitude);
        }

    }
}
