/*
 * Detects a vehicle standing idle from its stream of location updates. Once started, each valid
 * update goes into a time-ordered queue with its distance from the previous update, and a running
 * total of those distances is kept. When the newest update is more than the idle time past the
 * oldest queued one, a total below the idle distance raises a vehicle-idle event and a toast and
 * wipes the history; otherwise records older than the idle window are dropped and their distances
 * subtracted. Pause, Reset and Stop clear the history, and Stop also unhooks the location handler.
 */
using System;
using System.Collections.Concurrent;
using SYNOLIO.GPSMatching;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Broadcast.Entity;
using SYNOLIO.Mobile.Client.Controller;
using SYNOLIO.Mobile.Client.GPS;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.GarvoTra.Client.Resources;
using SYNOLIO.Mobile.Entity.Mapping;

namespace SYNOLIO.Mobile.GarvoTra.Client.Util
{
    public class VehicleIdleHelper
    {
        private static VehicleIdleHelper instance = null;
        private static readonly object singletonLock = new object();

        /// <summary>
        /// Created lazily under a lock so concurrent first callers share one instance, and every
        /// piece of state below lives on that single object.
        /// </summary>
        public static VehicleIdleHelper Instance
        {
            get
            {
                lock (singletonLock)
                {
                    if (instance == null)
                    {
                        instance = new VehicleIdleHelper();
                    }
                    return instance;
                }
            }
        }

        private IController owner;
        private ILocationManager locationManager;
        private IApplicationManager applicationManager;
        private IToaster toaster;

        /// <summary>
        /// Enqueue does nothing unless both thresholds are above zero; they start at zero and Stop
        /// sets them back to zero.
        /// </summary>
        private int idleTimeInMinutes;
        private int idleDistanceInMetres;

        private bool isStarted;

        /// <summary>
        /// Sum of DistanceInMetres over the queued records: Enqueue adds, Dequeue subtracts what it
        /// removes, and Clear resets it to zero.
        /// </summary>
        private decimal totalDistanceInMetres;

        /// <summary>
        /// Start point for the next distance; null after Clear, so the first record after a reset
        /// adds no distance.
        /// </summary>
        private LocationRecord lastLocation = null;

        private ConcurrentQueue<LocationRecord> queue = new ConcurrentQueue<LocationRecord>();

        private VehicleIdleHelper()
        {
        }

        private bool IsConfigured()
        {
            if (idleTimeInMinutes > 0 && idleDistanceInMetres > 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Subscribed to LocationUpdated by Start, so it runs for every update, but it skips
        /// updates while not configured or not started, and skips null updates or ones whose
        /// coordinates fail validation.
        /// </summary>
        public void Enqueue(SYNOLIO.Mobile.Client.Request.Location.Location location)
        {
            if (this.IsConfigured())
            {
                if (this.isStarted && location != null 
                    && CoordinateHelper.ValidateCoordinate(location.Latitude, location.Longitude))
                {
                    LocationRecord record = new LocationRecord
                    {
                        Latitude = location.Latitude,
                        Longitude = location.Longitude,
                        Precision = location.Precision,
                        TimeStampUTC = location.TimeStampUTC
                    };

                    // Calculate distance from last location
                    if (this.lastLocation != null)
                    {
                        // The result is scaled from kilometres to metres; a NaN result leaves the
                        // record's distance unset and the total unchanged.
                        double distanceInMetres = (GPSMaths.DistanceInKM(
                        new GPSCoordinate(this.lastLocation.Latitude, this.lastLocation.Longitude),
                        new GPSCoordinate(record.Latitude, record.Longitude))*1000);

                        if (!double.IsNaN(distanceInMetres))
                        {
                            // Rounded to two decimals before conversion, so 12.3456 m is stored
                            // and summed as 12.35.
                            distanceInMetres = Math.Round(distanceInMetres, 2);
                            record.DistanceInMetres = Convert.ToDecimal(distanceInMetres);

                            // Always add the total distance to allow for GPS noise
                            this.totalDistanceInMetres += record.DistanceInMetres;
                        }
                    }

                    // Always add to keep history
                    this.queue.Enqueue(record);
                    this.lastLocation = record;

                    LocationRecord peekLocation = null;
                    if (this.queue.TryPeek(out peekLocation))
                    {
                        // The check runs only once the queue spans more than the idle time.
                        // Example: idle time 5, idle distance 50, one update a minute each 3 m
                        // apart; at minute 6 the oldest record is from minute 0, 6 is past 0 plus
                        // 5, and the total is 6 × 3 = 18 m, under 50, so the vehicle counts as
                        // idle.
                        if (record.TimeStampUTC > peekLocation.TimeStampUTC.AddMinutes(idleTimeInMinutes))
                        {
                            if (this.totalDistanceInMetres < idleDistanceInMetres)
                            {
                                // History is cleared before the event, so another idle event needs
                                // a fresh full window of updates.
                                this.Clear();
                                this.OnVehicleIdle();
                            }
                            else
                            {
                                // Enough movement, so the window is trimmed and the total covers
                                // only recent updates.
                                this.Dequeue();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The idle time is taken only from the logged-in vehicle; if it has none, the old value
        /// stays, which is zero on first use or after Stop, and then every update is ignored.
        /// </summary>
        public void Start(IController owner, ILocationManager locationManager,
                          IApplicationManager applicationManager, int idleDistance,
                          IToaster toaster)
        {
            this.owner = owner;
            this.locationManager = locationManager;
            this.locationManager.LocationUpdated += Enqueue;
            this.applicationManager = applicationManager;

            // Use vehicle setting if set
            if(applicationManager.LoggedInVehicle.IdleTime.HasValue)
            {
                this.idleTimeInMinutes = applicationManager.LoggedInVehicle.IdleTime.Value;
            }
            this.idleDistanceInMetres = idleDistance;
            this.toaster = toaster;
            this.isStarted = true;
        }

        public void Stop()
        {
            if (this.locationManager != null)
            {
                this.locationManager.LocationUpdated -= Enqueue;
            }
            this.Clear();
            this.owner = null;
            this.locationManager = null;
            this.applicationManager = null;
            this.idleTimeInMinutes = 0;
            this.idleDistanceInMetres = 0;
            this.isStarted = false;
        }

        /// <summary>
        /// Does not clear, but Pause already did, so tracking restarts from an empty history.
        /// </summary>
        public void Resume()
        {
            this.isStarted = true;
        }

        /// <summary>
        /// Unlike Stop, the handler stays attached; Enqueue just returns while isStarted is false.
        /// </summary>
        public void Pause()
        {
            this.Clear();
            this.isStarted = false;
        }

        public void Reset()
        {
            this.Clear();
        }

        /// <summary>
        /// If already started, pause and restart with the new time setting.
        /// Otherwise just start.
        /// </summary>
        public void AdjustTimeOrStart(IController owner, ILocationManager locationManager,
                                      IApplicationManager applicationManager, int idleDistance,
                                      IToaster toaster)
        {
            // The idle distance and other arguments are used only when not started; a started
            // helper keeps its existing ones.
            if (this.isStarted)
            {
                // Just change the time setting
                if (applicationManager.LoggedInVehicle?.IdleTime != null)
                {
                    // Pausing clears the history, so the new idle time applies to a fresh window.
                    this.Pause();
                    this.idleTimeInMinutes = applicationManager.LoggedInVehicle.IdleTime.Value;
                    this.Resume();
                }
            }
            else
            {
                this.Start(owner, locationManager, applicationManager, idleDistance, toaster);
            }
        }
    
        private void Clear()
        {
            lastLocation = null;
            totalDistanceInMetres = 0;
            // A new queue replaces the old one instead of being drained.
            queue = new ConcurrentQueue<LocationRecord>();
        }

        private void Dequeue()
        {
            // The cutoff comes from the device clock, not from the newest record's timestamp; head
            // records stamped at or before it are removed until a newer one or an empty queue ends
            // the loop.
            DateTime initPeekTimestamp = DateTime.UtcNow.AddMinutes(-idleTimeInMinutes);
            while (true)
            {
                LocationRecord peekLocation = null;
                if (!this.queue.TryPeek(out peekLocation) || peekLocation.TimeStampUTC > initPeekTimestamp)
                    break;

                LocationRecord locationRecord = null;
                if (!this.queue.TryDequeue(out locationRecord))
                    break;

                // Each removed record's distance was measured to it from its predecessor, so the
                // total shrinks by exactly what was added for it.
                this.totalDistanceInMetres -= locationRecord.DistanceInMetres;

            }
        }

        private void OnVehicleIdle()
        {
            EventEntity eventEntity =
                            new EventEntity
                            {
                                Timestamp = DateTime.UtcNow,
                                OwnerType = SYNOLIO.Mobile.Entity.EntityOwnerType.Vehicle,
                                EventType = EventEntityTypeEnum.VehicleIdle,
                                OwnerId = this.applicationManager.LoggedInVehicle.GetId(),
                                VehicleCode = this.applicationManager.LoggedInVehicle.VehicleCode,
                                VehicleId = this.applicationManager.LoggedInVehicle.VehicleId,
                                DriverId = this.applicationManager.LoggedInUserId,
                                DriverName = this.applicationManager.LoggedInUsername
                            };

            // Coordinates come from the location manager's current fix, not from the queued
            // records, and stay unset when there is no valid location.
            if (this.locationManager.HasValidLocation())
            {
                eventEntity.Latitude = this.locationManager.GetCurrentLocation().Location.Latitude;
                eventEntity.Longitude = this.locationManager.GetCurrentLocation().Location.Longitude;
            }
            // The event is posted through the owning controller as a broadcast message, and then
            // the driver sees a long toast.
            owner.Broadcast(new PostEntityMessage<EventEntity>(eventEntity));

            toaster.ShowToast(Resources.strings.VehicleIdleEventRaised, IToastDuration.Long);
        }
    }
}
