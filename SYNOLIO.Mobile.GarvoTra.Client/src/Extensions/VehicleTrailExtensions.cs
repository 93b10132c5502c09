/*
 * Fluent setters that fill a vehicle trail from a location, owner details and the logged-in
 * vehicle. Each writes into the trail passed in and returns that same instance, so calls can be
 * chained.
 */
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Entity;
using System;

namespace SYNOLIO.Mobile.GarvoTra.Client.Extensions
{
    public static class VehicleTrailExtensions
    {
        /// <summary>
        /// Copies position, altitude, bearing, speed and precision; other trail fields are left
        /// unchanged.
        /// </summary>
        public static VehicleTrailEntity SetLocation(this VehicleTrailEntity trail, global::SYNOLIO.Mobile.Client.Request.Location.Location location)
        {
            trail.Latitude = location.Latitude;
            trail.Longitude = location.Longitude;
            trail.Altitude = location.Altitude;
            trail.Bearing = location.Bearing;
            trail.Speed = location.Speed;
            trail.Precision = location.Precision;
            return trail;
        }

        /// <summary>
        /// Copies only the owner id; the owner type is set separately by SetOwnerType.
        /// </summary>
        public static VehicleTrailEntity SetOwnerId(this VehicleTrailEntity trail, EntityOwnerDetails vehicleTrailOwnerDetails)
        {
            trail.OwnerId = vehicleTrailOwnerDetails.OwnerId;
            return trail;
        }

        public static VehicleTrailEntity SetVehicleCode(this VehicleTrailEntity trail, IApplicationManager applicationManager)
        {
            if (applicationManager == null)
            {
                throw new Exception("Application manager null");
            }

            // Without a logged-in vehicle the code becomes an empty string, while SetVehicleId
            // leaves the id null in the same case; a null manager throws in both.
            trail.VehicleCode = applicationManager.LoggedInVehicle != null ? applicationManager.LoggedInVehicle.VehicleCode : string.Empty;
            return trail;
        }

        public static VehicleTrailEntity SetVehicleId(this VehicleTrailEntity trail, IApplicationManager applicationManager)
        {
            if (applicationManager == null)
            {
                throw new Exception("Application manager null");
            }

            trail.VehicleId = applicationManager.LoggedInVehicle?.VehicleId;
            return trail;
        }

        public static VehicleTrailEntity SetOwnerType(this VehicleTrailEntity trail, EntityOwnerDetails vehicleTrailOwnerDetails)
        {
            // Only Route and Resource have a matching trail owner type; any other owner type, such
            // as RouteJob, becomes Undefined.
            switch (vehicleTrailOwnerDetails.OwnerType)
            {
                case EntityOwnerType.Route:
                    trail.OwnerType = VehicleTrailOwnerType.Route;
                    break;
                case EntityOwnerType.Resource:
                    trail.OwnerType = VehicleTrailOwnerType.Resource;
                    break;
                default:
                    trail.OwnerType = VehicleTrailOwnerType.Undefined;
                    break;
            }
            return trail;
        }
    }
}
