/*
 * Builds event records for route jobs and sites, stamping each with the logged-in vehicle and
 * driver from the application manager, a geofence marker when the event came from a geofence, and,
 * for job events, the current position when one is valid. Job events are either posted on their
 * own as a PostEntityMessage, or wrapped in a TimedEvent that is appended to the job's TimedEvents
 * list and persisted by broadcasting a SaveEntityMessage for the whole job. Site events are only
 * built here and are not broadcast.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Broadcast.Entity;
using SYNOLIO.Mobile.Entity;
using Newtonsoft.Json;

namespace SYNOLIO.Mobile.GarvoTra.Client.Services
{

    public class EventService : IEventService   
    {
        /// <summary>
        /// Supplies the logged-in vehicle, driver id and name, and the Broadcast channel that every
        /// post and save goes through.
        /// </summary>
        private readonly IApplicationManager applicationManager;
        private readonly ILocationManager locationManager;

        public EventService(IApplicationManager applicationManager, ILocationManager locationManager)
        {
            this.applicationManager = applicationManager;
            this.locationManager = locationManager;
        }

        /// <summary>
        /// Returns the same event object that was broadcast, so the caller keeps a reference to
        /// what was posted whatever the callback does.
        /// </summary>
        public EventEntity CreateAndPostJobEvent(RouteJobEntity job, DateTime timestamp, EventEntityTypeEnum eventType,
            Action callback, EventSource eventSource = EventSource.Button)
        {
            var jobEvent = CreateJobEvent(job, timestamp, eventType, eventSource);

            applicationManager.Broadcast(new PostEntityMessage<EventEntity>(jobEvent, callback));

            return jobEvent;
        }

        /// <summary>
        /// Same as the overload above, with a null callback.
        /// </summary>
        public EventEntity CreateAndPostJobEvent(RouteJobEntity job, DateTime timestamp, EventEntityTypeEnum eventType, EventSource source)
            => CreateAndPostJobEvent(job, timestamp, eventType, null, source);

        /// <summary>
        /// Unlike the three-argument overload below, this one does not close the job's previous
        /// timed event; it only appends and saves.
        /// </summary>
        public EventEntity CreateTimeEvent(RouteJobEntity job, EventEntity jobEvent, DateTime startTime, DateTime? endTime = null, Action callback = null)
        {
            var timedEvent = new TimedEvent(jobEvent)
            {
                StartTime = startTime
            };
            // When endTime is null, the EndTime set by the TimedEvent constructor is kept.
            timedEvent.EndTime = endTime ?? timedEvent.EndTime;

            // The job is changed in place, and the save message carries the whole job including
            // this new entry.
            job.TimedEvents.Add(timedEvent);

            applicationManager.Broadcast(new SaveEntityMessage<RouteJobEntity>(job, callback, null));

            return timedEvent;
        }

        /// <summary>
        /// The event type is the job's current Status and the time is UtcNow, so a job whose Status
        /// is Arrived gives an Arrived event stamped with the current UTC time.
        /// </summary>
        public EventEntity CreateAndPostJobEvent(RouteJobEntity job, Action callback, EventSource eventSource = EventSource.Button)
        {
            var jobEvent = CreateJobEvent(job, DateTime.UtcNow, job.Status, eventSource);

            applicationManager.Broadcast(new PostEntityMessage<EventEntity>(jobEvent, callback));

            return jobEvent;
        }

        /// <summary>
        /// With an empty TimedEvents list nothing is changed, but the save message is still
        /// broadcast.
        /// </summary>
        public void UpdateLastTimeEvent(RouteJobEntity job, DateTime endTime, Action callback = null)
        {
            if (job.TimedEvents.Count > 0)
                job.TimedEvents.Last().EndTime = endTime;

            applicationManager.Broadcast(new SaveEntityMessage<RouteJobEntity>(job, callback, null));
        }

        /// <summary>
        /// A site event has no owner fields and no coordinates; it reads LoggedInVehicle, so a
        /// vehicle must be logged in.
        /// </summary>
        public EventEntity CreateSiteEvent(DateTime timestamp, EventEntityTypeEnum eventType, EventSource eventSource = EventSource.Button)
        {
            var siteEvent = new EventEntity()
            {
                Timestamp = timestamp,
                EventType = eventType,
                VehicleCode = applicationManager.LoggedInVehicle.VehicleCode,
                VehicleId = applicationManager.LoggedInVehicle.VehicleId,
                DriverId = applicationManager.LoggedInUserId,
                DriverName = applicationManager.LoggedInUsername,
            };
            // Only the Geofence source adds AdditionalInfo; the default Button source leaves it
            // unset.
            if (eventSource == EventSource.Geofence)
            {
                siteEvent.AdditionalInfo = JsonConvert.SerializeObject(new EventAdditionalInfo
                {
                    EventSource = "Geofence"
                });
            }

            return siteEvent;
        }

        public EventEntity CreateJobEvent(RouteJobEntity job, DateTime timestamp, EventEntityTypeEnum eventType, EventSource eventSource = EventSource.Button)
        {
            // The owner id, GUID and RouteJob owner type tie the event to this job.
            var jobEvent = new EventEntity()
            {
                Timestamp = timestamp,
                OwnerId = job.GetId(),
                OwnerGUID = job.GUID,
                OwnerType = EntityOwnerType.RouteJob,
                EventType = eventType,
                VehicleCode = applicationManager.LoggedInVehicle.VehicleCode,
                VehicleId = applicationManager.LoggedInVehicle.VehicleId,
                DriverId = applicationManager.LoggedInUserId,
                DriverName = applicationManager.LoggedInUsername,
            };

            if (eventSource == EventSource.Geofence)
            {
                jobEvent.AdditionalInfo = JsonConvert.SerializeObject(new EventAdditionalInfo
                {
                    EventSource = "Geofence"
                });
            }

            // Without a valid location, Latitude and Longitude keep their default values.
            if (locationManager.HasValidLocation())
            {
                jobEvent.Latitude = locationManager.GetCurrentLocation().Location.Latitude;
                jobEvent.Longitude = locationManager.GetCurrentLocation().Location.Longitude;
            }

            return jobEvent;
        }
        /// <summary>
        /// Closes the previous timed event at the new event's timestamp and marks it complete
        /// before appending the new one, so consecutive intervals meet: an entry started at 08:00
        /// followed by an event stamped 08:30 ends at 08:30.
        /// </summary>
        public EventEntity CreateTimeEvent(RouteJobEntity job, EventEntity jobEvent, Action callback)
        {
            if (job.TimedEvents.Count > 0)
            {
                job.TimedEvents.Last().EndTime = jobEvent.Timestamp;
                job.TimedEvents.Last().IsComplete = true;
            }

            var timedEvent = new TimedEvent(jobEvent);

            job.TimedEvents.Add(timedEvent);

            // One save message persists both the closing of the previous entry and the new entry.
            applicationManager.Broadcast(new SaveEntityMessage<RouteJobEntity>(job, callback, null));

            return timedEvent;
        }
    }
}
