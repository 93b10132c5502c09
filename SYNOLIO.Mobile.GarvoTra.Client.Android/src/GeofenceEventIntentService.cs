/*
 * Receives geofence broadcasts from Google Play services and turns confirmed site visits into site
 * and job events. OnReceive decodes the geofencing event and the JSON metadata list carried in the
 * intent, then GenerateEvent matches each triggering geofence to its metadata by request id. An
 * enter only records a timestamp in the static previousEnterEvents cache. A later dwell on that
 * entry creates the access-site event, and an exit creates an exit event only if a dwell was
 * recorded. CreateEvent and ProcessEvent then save and toast the event and, for customer sites,
 * update trip and time events through static fields shared by all receiver instances.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Content;
using Android.Gms.Location;
using Android.Locations;
using Android.Runtime;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.GarvoTra.Client.Services;
using SYNOLIO.Mobile.GarvoTra.Client.Util;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Android;
using SYNOLIO.Mobile.Client.Broadcast.Entity;
using SYNOLIO.Mobile.Entity;
using Newtonsoft.Json;


namespace SYNOLIO.Mobile.GarvoTra.Client.Android
{
    using Location = global::Android.Locations.Location;

    [Register("com.amcsgroup.garvotra.GeofenceEventIntentService")]
    [BroadcastReceiver (Exported = false)]
    public class GeofenceEventIntentService : BroadcastReceiver
    {
        /// <summary>
        /// Last StartTrip job event posted on a customer-site dwell, or a held pre-trip event that
        /// was later adopted; OnCustomerSiteExit checks its type and owner to decide whether to
        /// update the running time event.
        /// </summary>
        private static EventEntity lastDrivingEvent;
        /// <summary>
        /// Last exit-site event; its timestamp becomes the arrival time of the next customer-site
        /// dwell. It is replaced on each exit and is not reset by ClearCache.
        /// </summary>
        private static EventEntity lastExitEvent;
        /// <summary>
        /// StartTrip job event created but not posted when a dwell happens before the job was
        /// started; a following exit for the same job posts it, and every customer-site exit resets
        /// it to null.
        /// </summary>
        private static EventEntity lastEnterEventTripNotStarted;
        private Context context;
        /// <summary>
        /// Keyed by geofence id, this holds the metadata of an enter until an exit removes it, and
        /// the dwell time is stored on that same object. Being static, it keeps its state across
        /// broadcasts and receiver instances.
        /// </summary>
        static Dictionary<string, GeofenceEventMetadata> previousEnterEvents = new Dictionary<string, GeofenceEventMetadata>();
        /// <summary>
        /// Per-instance id of the last processed exit, and below it the last processed enter, which
        /// CreateEvent uses to drop a repeat for the same geofence; unlike the static cache these
        /// belong to this receiver object only.
        /// </summary>
        private string previousExitDataId { get; set; }

        private string previousEnterDataId { get; set; }

        /// <summary>
        /// Called from GoogleGeofenceEventTracker.ClearGeofence so old enters cannot pair with
        /// dwells after geofences are registered again. Only the enter cache is cleared; the static
        /// last-event fields keep their values.
        /// </summary>
        public static void ClearCache()
        {
            previousEnterEvents.Clear();
        }

        public override void OnReceive(Context context, Intent intent)
        {
            try
            {
                // Kept for CreateEvent, which reads string resources from it; GenerateEvent does
                // nothing while it is null.
                this.context = context;
                var geofencingEvent = GeofencingEvent.FromIntent(intent);
                // An errored event has no usable transition, so the user is notified and nothing
                // is processed.
                if (geofencingEvent.HasError)
                {
                    ApplicationManager.Instance.Broadcast(new NotificationMessage(context.Resources.GetString(GarvoTra.Client.Android.Resource.String.could_not_track_geofence), true));
                    return;
                }
                var triggeringLocation = geofencingEvent.TriggeringLocation;
                var triggeringLocationTransition = geofencingEvent.GeofenceTransition;
                // The extra holds the tracker's list of every registered geofence; a missing or
                // blank extra, or an empty list, ends processing without a message.
                var json = intent.GetStringExtra("GeofenceData");

                if (string.IsNullOrWhiteSpace(json))
                {
                    return;
                }

                var data = JsonConvert.DeserializeObject<List<GeofenceEventMetadata>>(json);

                if (data == null || data.Count <= 0)
                {
                    return;
                }

                // If this is a enter transition.
                if (triggeringLocationTransition == Geofence.GeofenceTransitionEnter)
                {
                    GenerateEvent(GeofenceEventType.Enter, geofencingEvent.TriggeringGeofences.ToList(), data, triggeringLocation);
                }

                // The three checks are independent, but a geofencing event carries a single
                // transition, so at most one branch runs.
                if (triggeringLocationTransition == Geofence.GeofenceTransitionDwell)
                {
                    GenerateEvent(GeofenceEventType.Dwell, geofencingEvent.TriggeringGeofences.ToList(), data, triggeringLocation);

                }

                if (triggeringLocationTransition == Geofence.GeofenceTransitionExit)
                {
                    GenerateEvent(GeofenceEventType.Exit, geofencingEvent.TriggeringGeofences.ToList(), data, triggeringLocation);
                }
            }
            catch (System.Exception ex)
            {
                // Any failure, including malformed JSON in the extra, is reported as a
                // notification and does not escape the receiver.
                ApplicationManager.Instance.Broadcast(new NotificationMessage(ex, "OnReceive"));
            }
        }

        /// <summary>
        /// Geofences whose request id has no metadata entry are skipped. Example: an enter for id A
        /// caches A with EnterTimestamp; a dwell for A stamps DwellTimestamp and creates an access
        /// event timed at the enter; an exit for A creates an exit event and removes A from the
        /// cache.
        /// </summary>
        private void GenerateEvent(GeofenceEventType eventType, List<IGeofence> geofences, List<GeofenceEventMetadata> metadata, Location location)
        {
            if (context != null)
            {
                foreach (var geoEvent in geofences)
                {
                    var eventMetadata = metadata.FirstOrDefault(x => x.Id == geoEvent.RequestId);
                    if (eventMetadata != null)
                    {
                        // ProcessEvent reads this field, not the eventType passed to CreateEvent,
                        // to pick the customer dwell or exit handler.
                        eventMetadata.GeofenceEventType = eventType;
                        switch (eventType)
                        {
                            case GeofenceEventType.Enter:

                                // Updating global event with new event.
                                eventMetadata.EnterTimestamp = System.DateTime.UtcNow;

                                // If there is an existing enter event this should mean we have a double enter event.
                                // In this case we can do nothing. Otherwise we will need to add it to the cache.
                                if (!previousEnterEvents.ContainsKey(eventMetadata.Id))
                                {
                                    // On a repeated enter the cached object keeps its first
                                    // EnterTimestamp, since each broadcast deserializes new
                                    // metadata objects.
                                    previousEnterEvents.Add(eventMetadata.Id, eventMetadata);
                                }

                                // Do nothing as we should want to wait for dwell event to determine if the user has dwelled on the job.
                                break;
                            case GeofenceEventType.Dwell:

                                // If there is a previous enter then we know that the user has dwelled on the geofence.
                                // The system will wait until the dwell is triggered before it creates an event.
                                if (previousEnterEvents.ContainsKey(eventMetadata.Id) && previousEnterEvents[eventMetadata.Id].EnterTimestamp.HasValue)
                                {
                                    // The dwell time goes on the cached object because the exit
                                    // check reads it from the cache, not from the freshly
                                    // deserialized metadata.
                                    previousEnterEvents[eventMetadata.Id].DwellTimestamp = DateTime.UtcNow;
                                    // Enter is passed so the saved event is typed as access site
                                    // and timed at the original enter, while the metadata still
                                    // says Dwell.
                                    CreateEvent(eventMetadata, GeofenceEventType.Enter, location, previousEnterEvents[eventMetadata.Id].EnterTimestamp.Value);
                                }
                                else
                                {
                                    // This shouldn't happen unless dwell is misconfigured.
                                    ApplicationManager.Instance.Broadcast(new NotificationMessage("Received a dwell event but no enter event has raised"));
                                }
                                break;
                            case GeofenceEventType.Exit:

                                // Possibilites:
                                // 1. Exited the geo before dwelled.
                                // 2. Exited the geo but didnt trigger enter (has to be before potential?).
                                // 3. Exited the geo without enter or going on any events or without dwell.

                                if (previousEnterEvents.ContainsKey(eventMetadata.Id))
                                {
                                    if (previousEnterEvents[eventMetadata.Id].DwellTimestamp.HasValue)
                                    {
                                        // An exit only counts after a confirmed dwell.
                                        CreateEvent(eventMetadata, eventType, location, DateTime.UtcNow);
                                    }
                                    // The entry is removed on any exit, which resets this
                                    // geofence for its next visit.
                                    previousEnterEvents.Remove(eventMetadata.Id);
                                }
                                else
                                {
                                    // An exit with no cached enter creates no event; it only
                                    // notifies.
                                    ApplicationManager.Instance.Broadcast(new NotificationMessage("Received an exit event but no enter event has raised"));
                                }
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// ProcessEvent calls this for every non-customer site event it receives, enter or exit,
        /// and the created site exit event becomes lastExitEvent.
        /// </summary>
        private void OnNonCustomerSiteExit(EventService eventService)
        {
            // We arent going to need to do any sort of checks for non customer sites.
            lastExitEvent = eventService.CreateSiteEvent(DateTime.UtcNow, EventEntityTypeEnum.Type_22_ExitSite, EventSource.Geofence);
        }

        /// <summary>
        /// For a started job, this first posts an access-site event at the last exit time when one
        /// exists, then posts a StartTrip event at now and keeps it as lastDrivingEvent. Time
        /// events are added when the job is a started non-trip job or the route tracks time. For a
        /// job not yet started, the StartTrip event is only created and held in
        /// lastEnterEventTripNotStarted.
        /// </summary>
        private void OnCustomerSiteDwell(RouteJobEntity routeJob, bool routeJobTripStarted, bool routeJobNotTripButStarted, bool timeTrackingEnabled, EventService eventService)
        {
            var timeStamp = DateTime.UtcNow;
            var hasExitEvent = lastExitEvent != null;

            if (routeJobTripStarted || routeJobNotTripButStarted)
            {
                ApplicationManager.Instance.Broadcast(new NotificationMessage("Processing customer site dwell event"));

                // If an exit event is found we need to complete the "leaving site" and create "accessing site" event with arrival time.
                // Preiously just posted without arrival/departure and arrival time.
                if (hasExitEvent)
                {
                    var exitTimestamp = lastExitEvent.Timestamp;
                    var siteEvent = eventService.CreateAndPostJobEvent(routeJob, exitTimestamp, EventEntityTypeEnum.Type_13_AccessSite,source: EventSource.Geofence);

                    if (routeJobNotTripButStarted || timeTrackingEnabled)
                    {
                        routeJob.Status = EventEntityTypeEnum.Type_01_StartTrip;
                        // The time event runs from the last exit to this dwell, e.g. an exit at
                        // 10:00 and a dwell at 10:25 give 25 minutes.
                        eventService.CreateTimeEvent(routeJob, siteEvent, exitTimestamp, timeStamp);
                    }
                }

                // Kept so the next exit for this job recognizes it as the latest driving event.
                lastDrivingEvent = eventService.CreateAndPostJobEvent(routeJob, timeStamp, EventEntityTypeEnum.Type_01_StartTrip, source: EventSource.Geofence);

                if (routeJobNotTripButStarted || timeTrackingEnabled)
                {
                    // This time event starts now and is later updated with the exit time by
                    // UpdateLastTimeEvent in OnCustomerSiteExit.
                    eventService.CreateTimeEvent(routeJob, lastDrivingEvent, timeStamp);
                }
            }
            else
            {
                ApplicationManager.Instance.Broadcast(new NotificationMessage("Customer site dwell event but trip not started"));

                lastEnterEventTripNotStarted = eventService.CreateJobEvent(routeJob, timeStamp, EventEntityTypeEnum.Type_01_StartTrip, EventSource.Geofence);
            }
        }

        /// <summary>
        /// For a started job, this either updates the last time event when the latest driving event
        /// belongs to this job, or posts the held pre-trip StartTrip event with a time event up to
        /// now. In every case it drops the held event and records a new exit site event whose
        /// timestamp the next dwell uses.
        /// </summary>
        private void OnCustomerSiteExit(RouteJobEntity routeJob, bool routeJobTripStarted, bool routeJobNotTripButStarted, bool timeTrackingEnabled, EventService eventService)
        {
            var timeStamp = DateTime.UtcNow;
            // True only when the latest driving event is a StartTrip owned by this same job; a
            // dwell at another job's site makes it false.
            var drivingIsLast = lastDrivingEvent != null && lastDrivingEvent.EventType == EventEntityTypeEnum.Type_01_StartTrip && lastDrivingEvent.OwnerId == routeJob.GetId();

            if (routeJobTripStarted || routeJobNotTripButStarted)
            {
                if (drivingIsLast)
                {
                    ApplicationManager.Instance.Broadcast(new NotificationMessage("Updating driving event"));
                    if (routeJobNotTripButStarted || timeTrackingEnabled)
                    {
                        routeJob.Status = EventEntityTypeEnum.Type_13_AccessSite;
                        eventService.UpdateLastTimeEvent(routeJob, timeStamp);
                    }
                }
                else if (lastEnterEventTripNotStarted != null && lastEnterEventTripNotStarted.OwnerId == routeJob.GetId())
                {
                    ApplicationManager.Instance.Broadcast(new NotificationMessage("On site event occurred before trip was started"));

                    // Since this is the same driving event being overwritten we need to rework the entity so new posts are posted
                    lastDrivingEvent = lastEnterEventTripNotStarted;
                    ApplicationManager.Instance.Broadcast(new PostEntityMessage<EventEntity>(lastDrivingEvent));
                    // The time event runs from the held dwell time to this exit, e.g. a dwell at
                    // 09:00 and an exit at 09:40 give 40 minutes.
                    eventService.CreateTimeEvent(routeJob, lastDrivingEvent, lastDrivingEvent.Timestamp, timeStamp);
                }
            }

            lastEnterEventTripNotStarted = null;
            lastExitEvent = eventService.CreateSiteEvent(DateTime.UtcNow, EventEntityTypeEnum.Type_22_ExitSite, EventSource.Geofence);
        }

        /// <summary>
        /// Builds the site event from the metadata, the triggering location and the logged-in
        /// vehicle and driver; missing owner and parent ids become 0, and any type other than Enter
        /// is typed as exit site. The event is passed on only when its id differs from the last
        /// processed one of the same kind.
        /// </summary>
        private void CreateEvent(GeofenceEventMetadata metadata, GeofenceEventType eventType, Location location, DateTime time)
        {
            var geofenceEvent = new EventEntity
            {
                Timestamp = time,
                OwnerId = metadata.OwnerId.GetValueOrDefault(),
                OwnerGUID = metadata.OwnerGUID,
                ParentId = metadata.ParentId.GetValueOrDefault(),
                ParentGUID = metadata.ParentGUID,
                OwnerType = metadata.OwnerType,
                Latitude = location.Latitude,
                Longitude = location.Longitude,
                VehicleCode = ApplicationManager.Instance.LoggedInVehicle.VehicleCode,
                VehicleId = ApplicationManager.Instance.LoggedInVehicle.VehicleId,
                DriverId = ApplicationManager.Instance.LoggedInUserId,
                DriverName = ApplicationManager.Instance.LoggedInUsername,
                AdditionalInfo = metadata.AdditionalInformation,
                EventType = eventType == GeofenceEventType.Enter ? EventEntityTypeEnum.Type_21_AccessSite : EventEntityTypeEnum.Type_22_ExitSite
            };

            // Enter and exit keep separate last ids, so enter A, exit A, enter A processes all
            // three, while two enters for A in a row process only the first.
            if (eventType == GeofenceEventType.Enter && previousEnterDataId != metadata.Id)
            {
                previousEnterDataId = metadata.Id;
                ProcessEvent(metadata, geofenceEvent, context.Resources.GetString(GarvoTra.Client.Android.Resource.String.entered_site));
            }
            else if (eventType == GeofenceEventType.Exit && previousExitDataId != metadata.Id)
            {
                previousExitDataId = metadata.Id;
                ProcessEvent(metadata, geofenceEvent, context.Resources.GetString(GarvoTra.Client.Android.Resource.String.left_site));
            }
        }

        /// <summary>
        /// Loads the job named by the metadata and hands customer-site dwells and exits to their
        /// handlers with the trip state and the route's time-tracking flag. A customer site with no
        /// JobId or no found job skips that handling. The event is then always saved and toasted,
        /// and the application's GeofenceEvent is raised with the metadata.
        /// </summary>
        private void ProcessEvent(GeofenceEventMetadata metadata, EventEntity geofenceEvent, string message)
        {
            var siteKind = metadata.SiteKind;
            var eventService = new EventService(ApplicationManager.Instance, SYNOLIO.Mobile.Client.LocationManager.Instance);
            RouteJobEntity routeJob = null;
            if (metadata.JobId > 0)
            {
                routeJob = RouteItemHelper.GetRouteJob(ApplicationManager.Instance, metadata.JobId.GetValueOrDefault());
            }

            if (siteKind != SiteKind.Customer)
            {
                OnNonCustomerSiteExit(eventService);
            }
            else if (routeJob != null)
            {
                // The two flags exclude each other: a trip job counts as started through
                // IsTripStarted, any other job through a set StartTime.
                var routeJobTripStarted = RouteItemHelper.IsTrip(routeJob.RouteGroup) && routeJob.IsTripStarted;
                var routeJobNotTripButStarted = !RouteItemHelper.IsTrip(routeJob.RouteGroup) && routeJob.StartTime.HasValue;
                // Route lookup and handler calls run inside the callback given to
                // GetAllEntitiesMessage, so they happen whenever that broadcast invokes it.
                ApplicationManager.Instance.Broadcast(new GetAllEntitiesMessage<CollectionRouteEntity>(routes =>
                {
                    var route = routes.Where(r => r.RouteId == routeJob.RouteId).FirstOrDefault();

                    if (metadata.GeofenceEventType == GeofenceEventType.Dwell)
                    {
                        // If no route matches the job's RouteId, time tracking is treated as off.
                        OnCustomerSiteDwell(routeJob, routeJobTripStarted, routeJobNotTripButStarted, route != null && route.TimeTracking != 0, eventService);
                    }
                    else if (metadata.GeofenceEventType == GeofenceEventType.Exit)
                    {
                        OnCustomerSiteExit(routeJob, routeJobTripStarted, routeJobNotTripButStarted, route != null && route.TimeTracking != 0, eventService);
                    }
                }));
            }

            SaveEventAndShowToastMessage(geofenceEvent, message);

            ApplicationManager.Instance.GeofenceEvent?.Invoke(this, metadata);
        }

        /// <summary>
        /// The upload request is broadcast on a thread-pool task, so this method returns without
        /// waiting for it, and a long success toast is shown on the current thread.
        /// </summary>
        private void SaveEventAndShowToastMessage(EventEntity geofenceEvent, string message)
        {
            Task.Run(() => ApplicationManager.Instance.Broadcast(new SendImmediateOutboundRequestMessage<EventEntity>(geofenceEvent)));
            new Toaster().ShowToast(message, SYNOLIO.Mobile.Client.IToastDuration.Long, SYNOLIO.Mobile.Client.IToastType.Success);
            
        }

    }
}
