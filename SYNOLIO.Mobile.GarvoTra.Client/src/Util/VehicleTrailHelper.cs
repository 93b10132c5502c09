/*
 * Turns location updates into throttled vehicle trail records and posts them through the owning
 * controller. A lazily created singleton is wired up by Start, which subscribes to the location
 * manager's LocationUpdated event and resets the throttle. Stop unsubscribes and clears every
 * dependency. Each accepted update becomes a VehicleTrailEntity carrying the location and the
 * vehicle code and id from the application manager. The owner id and type are added when
 * SetTrailOwnerDetails has supplied details.
 */
using System;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Broadcast.Entity;
using SYNOLIO.Mobile.Client.Controller;
using SYNOLIO.Mobile.Entity;
using SYNOLIO.Mobile.GarvoTra.Client.Extensions;
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.Util
{
    public class VehicleTrailHelper
    {
        private static VehicleTrailHelper instance = null;
        private static readonly object singletonLock = new object();

        public static VehicleTrailHelper Instance
        {
            get
            {
                // The lock makes concurrent first callers share a single instance.
                lock (singletonLock)
                {
                    if (instance == null)
                    {
                        instance = new VehicleTrailHelper();
                    }
                    return instance;
                }
            }
        }

        private IController owner;
        private ILocationManager locationManager;
        private IApplicationManager applicationManager;
        private int frequencyInMilliseconds;
        /// <summary>
        /// MinValue lets the first update after Start always pass the throttle.
        /// </summary>
        private DateTime lastTrailTimeStamp = DateTime.MinValue;
        private EntityOwnerDetails trailOwnerDetails;

        private VehicleTrailHelper()
        {
        }

        public void Start(IController owner, ILocationManager locationManager,
                          IApplicationManager applicationManager, int frequencyInMilliseconds)
        {
            this.owner = owner;
            this.locationManager = locationManager;
            this.locationManager.LocationUpdated += OnLocationUpdated;
            this.applicationManager = applicationManager;
            this.frequencyInMilliseconds = frequencyInMilliseconds;
            this.lastTrailTimeStamp = DateTime.MinValue;
        }

        public void Stop()
        {
            if (this.locationManager != null)
            {
                this.locationManager.LocationUpdated -= OnLocationUpdated;
            }
            this.owner = null;
            this.locationManager = null;
            this.applicationManager = null;
            this.trailOwnerDetails = null;
        }

        public void SetTrailOwnerDetails(EntityOwnerDetails trailOwnerDetails)
        {
            this.trailOwnerDetails = trailOwnerDetails;
        }

        private void OnLocationUpdated(SYNOLIO.Mobile.Client.Request.Location.Location location)
        {
            // For example, with a frequency of 5000 ms and the last trail at 10:00:00, an update
            // stamped 10:00:04 is dropped. One stamped 10:00:05 is kept and becomes the new
            // reference time.
            if (location == null || location.TimeStampUTC < lastTrailTimeStamp.AddMilliseconds(frequencyInMilliseconds))
            {
                return;
            }
            lastTrailTimeStamp = location.TimeStampUTC;

            var trail = new VehicleTrailEntity
            {
                TimeStamp = location.TimeStampUTC,
                VehicleTrailSource = VehicleTrailSource.GarvoTra
            }
            .SetLocation(location)
            .SetVehicleCode(applicationManager)
            .SetVehicleId(applicationManager);

            // The field is read once into a local, so a concurrent SetTrailOwnerDetails or Stop
            // cannot change it between the null check and its use.
            var ownerDetails = trailOwnerDetails;
            if (ownerDetails != null)
            {
                trail.SetOwnerId(ownerDetails).SetOwnerType(ownerDetails);
            }

            owner.Broadcast(new PostEntityMessage<VehicleTrailEntity>(trail));
        }
    }
}
