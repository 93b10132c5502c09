// Stand-in of Xamarin.GooglePlayServices.Location/Base/Tasks (Android.Gms.Location, .Common, .Tasks): locations come from the host; geofence transitions are worked out from them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using Android.App;
using Android.Content;
using Android.OS;
using Android.StandIn;

namespace Android.Gms.Common
{
    public static class ConnectionResult
    {
        public const int Success = 0;
        public const int ServiceMissing = 1;
    }

    public class GoogleApiAvailability : Java.Lang.Object
    {
        public static GoogleApiAvailability Instance { get; } = new GoogleApiAvailability();

        /// <summary>
        /// The context is ignored and the result is always Success, whereas the library reports the
        /// device's actual Play services state, such as ServiceMissing.
        /// </summary>
        public virtual int IsGooglePlayServicesAvailable(Context context) => ConnectionResult.Success;
    }
}

namespace Android.Gms.Tasks
{
    public interface IOnCompleteListener
    {
        void OnComplete(Task task);
    }

    // A finished task; listeners are told on the UI loop.
    public class Task : Java.Lang.Object
    {
        internal Task() { }

        /// <summary>
        /// Every task is already complete and successful, so a listener never sees a pending,
        /// failed or canceled task as it can with the library's tasks.
        /// </summary>
        public bool IsComplete => true;

        public bool IsSuccessful => true;

        public bool IsCanceled => false;

        public Task AddOnCompleteListener(IOnCompleteListener listener)
        {
            UiLoop.Post(() => listener.OnComplete(this));
            return this;
        }
    }
}

namespace Android.Gms.Location
{
    using Location = global::Android.Locations.Location;
    using Task = global::Android.Gms.Tasks.Task;

    public class LocationRequest : Java.Lang.Object
    {
        public const int PriorityHighAccuracy = 100;
        public const int PriorityBalancedPowerAccuracy = 102;
        public const int PriorityLowPower = 104;
        public const int PriorityNoPower = 105;

        public static LocationRequest Create() => new LocationRequest();

        public long Interval { get; private set; } = 3600000;

        public long FastestInterval { get; private set; } = 600000;

        public int Priority { get; private set; } = PriorityBalancedPowerAccuracy;

        public LocationRequest SetInterval(long millis)
        {
            Interval = millis;
            return this;
        }

        public LocationRequest SetFastestInterval(long millis)
        {
            FastestInterval = millis;
            return this;
        }

        public LocationRequest SetPriority(int priority)
        {
            Priority = priority;
            return this;
        }
    }

    public sealed class LocationResult : Java.Lang.Object
    {
        private LocationResult(IList<Location> locations) { Locations = locations; }

        public IList<Location> Locations { get; }

        public Location LastLocation => Locations.LastOrDefault();

        public static LocationResult Create(IList<Location> locations) => new LocationResult(locations);
    }

    public abstract class LocationCallback : Java.Lang.Object
    {
        public virtual void OnLocationResult(LocationResult result) { }
    }

    public interface IFusedLocationProviderClient
    {
        System.Threading.Tasks.Task RequestLocationUpdatesAsync(LocationRequest request, LocationCallback callback, Looper looper);

        System.Threading.Tasks.Task RemoveLocationUpdatesAsync(LocationCallback callback);
    }

    public interface IGeofencingClient
    {
        Task AddGeofences(GeofencingRequest geofencingRequest, PendingIntent pendingIntent);

        Task RemoveGeofences(IList<string> geofenceRequestIds);

        Task RemoveGeofences(PendingIntent pendingIntent);
    }

    public static class LocationServices
    {
        public static IFusedLocationProviderClient GetFusedLocationProviderClient(Context context) => FusedLocationProviderClient.Instance;

        public static IGeofencingClient GetGeofencingClient(Context context) => GeofencingClient.Instance;
    }

    // Each request polls the host's location at its interval and reports it on the UI loop.
    internal sealed class FusedLocationProviderClient : Java.Lang.Object, IFusedLocationProviderClient
    {
        internal static readonly FusedLocationProviderClient Instance = new FusedLocationProviderClient();

        private readonly Dictionary<LocationCallback, Timer> timers = new Dictionary<LocationCallback, Timer>();

        public System.Threading.Tasks.Task RequestLocationUpdatesAsync(LocationRequest request, LocationCallback callback, Looper looper)
        {
            lock (timers)
            {
                timers.Remove(callback, out var old);
                old?.Dispose();
                // Only Interval sets the polling period; Priority, FastestInterval and the looper
                // argument are ignored, and results are always posted to the UI loop rather than
                // to the given looper.
                var period = Math.Max(1, request.Interval);
                timers[callback] = new Timer(_ =>
                {
                    // A fix of the host's location taken now, as a receiver's fix carries the time of its update.
                    var location = Screen.Location is { } typed ? new Location(typed.Provider) { Latitude = typed.Latitude, Longitude = typed.Longitude } : null;
                    if (location != null)
                    {
                        UiLoop.Post(() => callback.OnLocationResult(LocationResult.Create(new[] { location })));
                    }
                }, null, 0, period);
            }

            return System.Threading.Tasks.Task.CompletedTask;
        }

        public System.Threading.Tasks.Task RemoveLocationUpdatesAsync(LocationCallback callback)
        {
            lock (timers)
            {
                if (timers.Remove(callback, out var timer))
                {
                    timer.Dispose();
                }
            }

            return System.Threading.Tasks.Task.CompletedTask;
        }
    }

    // Registered geofences are checked against the host's location each second; a transition
    // sends the geofence's pending intent with the event in its extras.
    internal sealed class GeofencingClient : Java.Lang.Object, IGeofencingClient
    {
        internal static readonly GeofencingClient Instance = new GeofencingClient();

        private readonly List<(GeofenceBuilder.Fence Fence, PendingIntent Intent, int Trigger)> fences = new List<(GeofenceBuilder.Fence, PendingIntent, int)>();
        private readonly Dictionary<string, DateTime> inside = new Dictionary<string, DateTime>();
        private readonly HashSet<string> dwelling = new HashSet<string>();
        private Timer timer;

        public Task AddGeofences(GeofencingRequest geofencingRequest, PendingIntent pendingIntent)
        {
            lock (fences)
            {
                foreach (GeofenceBuilder.Fence fence in geofencingRequest.Geofences)
                {
                    fences.RemoveAll(f => f.Fence.RequestId == fence.RequestId);
                    fences.Add((fence, pendingIntent, geofencingRequest.InitialTrigger));
                }

                // InitialTrigger is stored but never read, and ExpirationDuration is never
                // checked, so a fence found inside on any check is treated as entered whatever the
                // initial trigger, and fences stay until removed, unlike the library.
                timer ??= new Timer(_ => Check(), null, 1000, 1000);
            }

            return new Task();
        }

        public Task RemoveGeofences(IList<string> geofenceRequestIds)
        {
            lock (fences)
            {
                fences.RemoveAll(f => geofenceRequestIds.Contains(f.Fence.RequestId));
            }

            return new Task();
        }

        public Task RemoveGeofences(PendingIntent pendingIntent)
        {
            lock (fences)
            {
                fences.RemoveAll(f => f.Intent == pendingIntent || f.Intent?.Intent?.ComponentType == pendingIntent?.Intent?.ComponentType);
            }

            return new Task();
        }

        private void Check()
        {
            var location = Screen.Location;
            if (location == null)
            {
                return;
            }

            lock (fences)
            {
                foreach (var (fence, intent, trigger) in fences.ToList())
                {
                    bool isInside = Distance(location.Latitude, location.Longitude, fence.Latitude, fence.Longitude) <= fence.Radius;
                    bool wasInside = inside.TryGetValue(fence.RequestId, out var since);
                    if (isInside && !wasInside)
                    {
                        inside[fence.RequestId] = DateTime.UtcNow;
                        Send(fence, intent, Geofence.GeofenceTransitionEnter, location);
                    }
                    else if (!isInside && wasInside)
                    {
                        inside.Remove(fence.RequestId);
                        dwelling.Remove(fence.RequestId);
                        Send(fence, intent, Geofence.GeofenceTransitionExit, location);
                    }
                    else if (isInside && !dwelling.Contains(fence.RequestId) && (DateTime.UtcNow - since).TotalMilliseconds >= fence.LoiteringDelay)
                    {
                        dwelling.Add(fence.RequestId);
                        Send(fence, intent, Geofence.GeofenceTransitionDwell, location);
                    }
                }
            }
        }

        private static void Send(GeofenceBuilder.Fence fence, PendingIntent pendingIntent, int transition, Location location)
        {
            if ((fence.TransitionTypes & transition) == 0 || pendingIntent?.Intent == null)
            {
                return;
            }

            var intent = pendingIntent.Intent;
            GeofencingEvent.Put(intent, new GeofencingEvent(transition, new List<IGeofence> { fence }, location));
            Screen.SendBroadcast(intent);
        }

        private static double Distance(double lat1, double lon1, double lat2, double lon2)
        {
            const double EarthRadius = 6371000;
            double dLat = (lat2 - lat1) * Math.PI / 180;
            double dLon = (lon2 - lon1) * Math.PI / 180;
            double a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) + Math.Cos(lat1 * Math.PI / 180) * Math.Cos(lat2 * Math.PI / 180) * Math.Sin(dLon / 2) * Math.Sin(dLon / 2);
            return EarthRadius * 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
        }
    }

    public interface IGeofence
    {
        string RequestId { get; }
    }

    public static class Geofence
    {
        public const int GeofenceTransitionEnter = 1;
        public const int GeofenceTransitionExit = 2;
        public const int GeofenceTransitionDwell = 4;
        public const long NeverExpire = -1;
    }

    public sealed class GeofenceBuilder : Java.Lang.Object
    {
        private readonly Fence fence = new Fence();

        public GeofenceBuilder SetRequestId(string requestId)
        {
            fence.RequestId = requestId;
            return this;
        }

        public GeofenceBuilder SetCircularRegion(double latitude, double longitude, float radius)
        {
            fence.Latitude = latitude;
            fence.Longitude = longitude;
            fence.Radius = radius;
            return this;
        }

        public GeofenceBuilder SetTransitionTypes(int transitionTypes)
        {
            fence.TransitionTypes = transitionTypes;
            return this;
        }

        public GeofenceBuilder SetExpirationDuration(long durationMillis)
        {
            fence.ExpirationDuration = durationMillis;
            return this;
        }

        public GeofenceBuilder SetLoiteringDelay(int loiteringDelayMs)
        {
            fence.LoiteringDelay = loiteringDelayMs;
            return this;
        }

        /// <summary>
        /// Build makes no checks and returns the builder's single fence, so later setter calls
        /// change a geofence already built; the library throws when the request id, region or
        /// transition types are missing.
        /// </summary>
        public IGeofence Build() => fence;

        internal sealed class Fence : Java.Lang.Object, IGeofence
        {
            public string RequestId { get; set; }
            public double Latitude { get; set; }
            public double Longitude { get; set; }
            public float Radius { get; set; }
            public int TransitionTypes { get; set; }
            public long ExpirationDuration { get; set; }
            public int LoiteringDelay { get; set; }
        }
    }

    public sealed class GeofencingRequest : Java.Lang.Object
    {
        public const int InitialTriggerEnter = 1;
        public const int InitialTriggerExit = 2;
        public const int InitialTriggerDwell = 4;

        private GeofencingRequest(IList<IGeofence> geofences, int initialTrigger)
        {
            Geofences = geofences;
            InitialTrigger = initialTrigger;
        }

        public IList<IGeofence> Geofences { get; }

        public int InitialTrigger { get; }

        public sealed class Builder : Java.Lang.Object
        {
            private readonly List<IGeofence> geofences = new List<IGeofence>();
            private int initialTrigger = InitialTriggerEnter | InitialTriggerDwell;

            public Builder SetInitialTrigger(int initialTrigger)
            {
                this.initialTrigger = initialTrigger;
                return this;
            }

            public Builder AddGeofence(IGeofence geofence)
            {
                geofences.Add(geofence);
                return this;
            }

            public Builder AddGeofences(IList<IGeofence> geofences)
            {
                this.geofences.AddRange(geofences);
                return this;
            }

            /// <summary>
            /// An empty list is accepted here, while the library throws when no geofence has been
            /// added.
            /// </summary>
            public GeofencingRequest Build() => new GeofencingRequest(geofences.ToList(), initialTrigger);
        }
    }

    public sealed class GeofencingEvent : Java.Lang.Object
    {
        private static readonly ConditionalWeakTable<Intent, Queue<GeofencingEvent>> events = new ConditionalWeakTable<Intent, Queue<GeofencingEvent>>();

        internal GeofencingEvent(int transition, IList<IGeofence> triggeringGeofences, Location triggeringLocation)
        {
            GeofenceTransition = transition;
            TriggeringGeofences = triggeringGeofences;
            TriggeringLocation = triggeringLocation;
        }

        /// <summary>
        /// ErrorCode is never set, so HasError is always false.
        /// </summary>
        public bool HasError => ErrorCode != 0;

        public int ErrorCode { get; }

        public int GeofenceTransition { get; }

        public IList<IGeofence> TriggeringGeofences { get; }

        public Location TriggeringLocation { get; }

        // Events ride with the broadcast intent, in the order the broadcasts were sent.
        public static GeofencingEvent FromIntent(Intent intent)
        {
            // The event lives in a side table keyed by the intent object, not in its extras, and
            // each sent event is handed out once, so a second call for the same broadcast returns
            // null, unlike the library, which parses the extras on each call.
            if (intent == null || !events.TryGetValue(intent, out var queue))
            {
                return null;
            }

            lock (queue)
            {
                return queue.Count > 0 ? queue.Dequeue() : null;
            }
        }

        internal static void Put(Intent intent, GeofencingEvent e)
        {
            var queue = events.GetOrCreateValue(intent);
            lock (queue)
            {
                queue.Enqueue(e);
            }
        }
    }
}
