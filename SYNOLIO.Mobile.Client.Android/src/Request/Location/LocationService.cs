/*
 * Keeps a single process-wide tracker on top of the Google Play fused location provider.
 * StartLocationService builds a high-accuracy request, a callback, and a fresh queue and listener
 * table, then registers for updates in the background and reports the outcome through a callback.
 * Each update goes from MobileLocationCallback into OnLocationChanged, which stores the fix,
 * answers callers queued by GetCurrentLocation and pushes a converted copy to attached listeners.
 * GetCurrentLocation, GetCurrentSpeed and IsLocationServiceRunning answer from that stored fix and
 * the running flag, so the service must be started first. IsLocationHardwareEnabled grades the
 * device location settings on its own.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.Content;
using Android.Gms.Common;
using Android.Gms.Location;
using Java.Lang;
using Console = System.Console;
using SYNOLIO.Mobile.Client.Request.Location;
using SYNOLIO.Mobile.Client.Request;

namespace SYNOLIO.Mobile.Client.Android.Request.Location
{
    using Android = global::Android;
    using Location = global::Android.Locations.Location;
    using Resource = global::_Microsoft.Android.Resource.Designer.Resource;

    public class LocationService : Java.Lang.Object
    {
        /// <summary>
        /// Latest fix delivered by the provider. It may be set to null when an update carries no
        /// LastLocation.
        /// </summary>
        private Location _currentLocation;

        /// <summary>
        /// Becomes true only after the update registration completes. It becomes false after a
        /// failed start or a completed stop of the current callback.
        /// </summary>
        private bool _isRunning;

        /// <summary>
        /// Update interval recorded by CreateLocationRequest. It sets the freshness window used by
        /// IsCurrentLocationFresh.
        /// </summary>
        private int m_locationIntervalMs;

        /// <summary>
        /// A fix counts as fresh for up to three update intervals.
        /// </summary>
        private const int LocationStalenessMultiplier = 3;

        /// <summary>
        /// Created per start from the owning Context. Dispose releases it.
        /// </summary>
        private IFusedLocationProviderClient m_fusedClient;

        /// <summary>
        /// A new instance is made on each start. StopLocationUpdatesAsync compares references with
        /// it to detect a restart.
        /// </summary>
        private LocationService.MobileLocationCallback m_locationCallback;

        /// <summary>
        /// Holds callers that asked to wait for a valid fix. OnLocationChanged drains it, and a
        /// stop sets it to null, which drops pending callers without calling them.
        /// </summary>
        private Queue<Action<SYNOLIO.Mobile.Client.Request.Location.Location>> _awaitingValidLocationQueue;

        /// <summary>
        /// Keyed by callback delegate, so attaching the same delegate again replaces its entry.
        /// Each start replaces the table, which drops listeners attached earlier.
        /// </summary>
        private Dictionary<Action<SYNOLIO.Mobile.Client.Request.Location.Location>, LocationListener> _locationListeners;

        private static LocationService _instance;

        /// <summary>
        /// Created on first access and reused for every later call, so all agents share one tracker
        /// and its state.
        /// </summary>
        public static LocationService Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new LocationService();
                }

                return _instance;
            }
        }

        private LocationService() { }

        /// <summary>
        /// Uses the same value for interval and fastest interval in practice. For example, 1000
        /// gives updates about every second and a 3000 ms freshness window.
        /// </summary>
        private LocationRequest CreateLocationRequest(int interval, int minInterval)
        {
            m_locationIntervalMs = interval;

            LocationRequest locationRequest = new LocationRequest();
            locationRequest.SetInterval(interval);
            locationRequest.SetFastestInterval(minInterval);
            locationRequest.SetPriority(LocationRequest.PriorityHighAccuracy);

            return locationRequest;
        }

        /// <summary>
        /// Runs without being awaited by StartLocationService. The started callback therefore fires
        /// after StartLocationService has already returned.
        /// </summary>
        private async Task StartLocationUpdatesAsync(LocationRequest request, Action<bool> startedCallback)
        {
            try
            {
                await m_fusedClient.RequestLocationUpdatesAsync(request, m_locationCallback, null);

                // Set only after registration succeeds, so queries made while registration is
                // pending still see the service as stopped.
                this._isRunning = true;

                if (startedCallback is not null)
                {
                    startedCallback(true);
                }
            }
            catch (System.Exception)
            {
                // Any registration failure leaves the service marked stopped. The caller learns of
                // it only through the callback with false.
                this._isRunning = false;

                if (startedCallback is not null)
                {
                    startedCallback(false);
                }
            }
        }

        private async Task StopLocationUpdatesAsync(Action<bool> stoppedCallback)
        {
            try
            {
                // Captured before the await so the removal targets the callback registered at call
                // time, even if a restart swaps m_locationCallback meanwhile.
                LocationService.MobileLocationCallback removedCallback = m_locationCallback;
                await m_fusedClient.RemoveLocationUpdatesAsync(removedCallback);
                // A start made while the removal was pending keeps its own state.
                if (ReferenceEquals(m_locationCallback, removedCallback))
                {
                    this._isRunning = false;
                    // Dropping the queue means queued GetCurrentLocation callers never receive a
                    // result after a stop.
                    this._awaitingValidLocationQueue = null;
                }

                if (stoppedCallback is not null)
                {
                    stoppedCallback(true);
                }
            }
            catch (System.Exception)
            {
                // On a failed removal, the running flag and queue keep their previous values.
                if (stoppedCallback is not null)
                {
                    stoppedCallback(false);
                }
            }
        }

        /// <summary>
        /// Order matters. A running service is stopped first, then the owner and Play Services are
        /// checked, and only then is new state created, so a rejected start still leaves the
        /// earlier session stopped.
        /// </summary>
        public void StartLocationService(object owner, int checkLocationMilliseconds, Action<bool> locationServiceStartedCallback, Android.Locations.Criteria criteria = null, TimeSpan? maxLastLocationAge = null)
        {
            // The stop is fire-and-forget with no callback. The removal may still be in flight
            // while the new session is set up below.
            if (_isRunning == true)
            {
                StopLocationService(owner, null);
            }

            // The owner must be an Android Context. Anything else reports false without touching
            // the provider.
            if (owner is not Context context)
            {
                if (locationServiceStartedCallback is not null)
                {
                    locationServiceStartedCallback(false);
                }

                return;
            }

            // Fused location needs Google Play services. Any result other than Success aborts the
            // start with false.
            if (GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(context) != Android
                    .Gms
                    .Common
                    .ConnectionResult
                    .Success)
            {
                if (locationServiceStartedCallback is not null)
                {
                    locationServiceStartedCallback(false);
                }

                return;
            }

            // Both interval values come from checkLocationMilliseconds.
            LocationRequest request = CreateLocationRequest(checkLocationMilliseconds, checkLocationMilliseconds);
            m_locationCallback = new LocationService.MobileLocationCallback(this);
            this.m_fusedClient = LocationServices.GetFusedLocationProviderClient(context);
            // The queue and listener table are recreated on every accepted start, so callers must
            // attach listeners after starting.
            this._awaitingValidLocationQueue = new Queue<Action<SYNOLIO.Mobile.Client.Request.Location.Location>>();
            this._locationListeners = new Dictionary<Action<SYNOLIO.Mobile.Client.Request.Location.Location>, LocationListener>();
            // The discarded task means exceptions surface only through the started callback's
            // false value.
            _ = StartLocationUpdatesAsync(request, locationServiceStartedCallback);
        }

        /// <summary>
        /// Reports false without an attempt when the service is not running or was never set up. A
        /// successful stop reports true asynchronously.
        /// </summary>
        public void StopLocationService(object owner, Action<bool> locationServiceStoppedCallback)
        {
            if ((_isRunning == true) && (m_fusedClient is not null) && (m_locationCallback is not null))
            {
                _ = StopLocationUpdatesAsync(locationServiceStoppedCallback);
            }
            else
            {
                if (locationServiceStoppedCallback is not null)
                {
                    locationServiceStoppedCallback(false);
                }
            }
        }

        /// <summary>
        /// Answers synchronously from the flag. A null callback makes this a no-op.
        /// </summary>
        public void IsLocationServiceRunning(object owner, Action<bool> isLocationServiceRunningCallback)
        {
            if (isLocationServiceRunningCallback is not null)
            {
                isLocationServiceRunningCallback(this._isRunning);
            }
        }

        /// <summary>
        /// Outcomes: not running gives null at once. A fresh stored fix gives it converted. No
        /// fresh fix with waiting queues the callback. No fresh fix without waiting gives null.
        /// </summary>
        public void GetCurrentLocation(object owner, bool waitForValidLocation, Action<SYNOLIO.Mobile.Client.Request.Location.Location> locationGainedCallback)
        {
            if (this._isRunning == false)
            {
                if (locationGainedCallback is not null)
                {
                    locationGainedCallback(null);
                    return;
                }
            }
            else
            {
                SYNOLIO.Mobile.Client.Request.Location.Location mobileLocation = null;

                // The freshness test depends on m_locationIntervalMs. For example, a 2000 ms
                // interval accepts a fix up to 6000 ms old.
                if (_currentLocation is not null && IsCurrentLocationFresh())
                {
                    mobileLocation = ConvertAndroidLocationToRequestLocation(_currentLocation);
                }
                else if (waitForValidLocation == true)
                {
                    // The callback is answered from OnLocationChanged on the next update, not
                    // here.
                    if (this._awaitingValidLocationQueue is not null)
                    {
                        this._awaitingValidLocationQueue.Enqueue(locationGainedCallback);
                    }

                    return;
                }

                // Reached with a converted fix, or with null when the fix is missing or stale and
                // the caller chose not to wait.
                if (locationGainedCallback is not null)
                {
                    locationGainedCallback(mobileLocation);
                }
            }
        }

        /// <summary>
        /// Returns the speed of the stored fix only when it is younger than validLocationAge
        /// milliseconds. Otherwise, or when not running, it returns null.
        /// </summary>
        public void GetCurrentSpeed(object owner, int validLocationAge, Action<double?> speedGainedCallback)
        {
            double? speed = null;
            if (this._isRunning == false)
            {
                // The callback runs when owner is non-null. Its own null check is not made here.
                if (owner is not null)
                {
                    speedGainedCallback(speed);
                }
                return;
            }
            else
            {
                if (this._currentLocation is not null)
                {
                    // Location.Time is in milliseconds since the Unix epoch, so this gives the fix
                    // time in UTC.
                    System.DateTime locationTimeStamp = System.DateTime.UnixEpoch.AddMilliseconds(this._currentLocation.Time);
                    // The comparison is strict. With validLocationAge 5000, a fix 4999 ms old
                    // yields its speed and one exactly 5000 ms old yields null.
                    if ((System.DateTime.UtcNow - locationTimeStamp).TotalMilliseconds < validLocationAge)
                    {
                        speed = this._currentLocation.Speed;
                    }
                }

                if (owner is not null)
                {
                    speedGainedCallback(speed);
                }
            }
        }

        /// <summary>
        /// Registers or replaces a listener keyed by its callback delegate. Without a started
        /// service the table is null and nothing is stored.
        /// </summary>
        public void AttachLocationListener(object owner, bool onlyReturnValidLocations, Action<SYNOLIO.Mobile.Client.Request.Location.Location> onLocationChangedCallback, Action onAttached)
        {
            LocationListener locationListener = new LocationListener
            {
                CallbackValidLocationOnly = onlyReturnValidLocations,
                OnLocationChangedCallback = onLocationChangedCallback
            };

            if (this._locationListeners is not null)
            {
                // A null callback makes ContainsKey throw ArgumentNullException. Delegate equality
                // means the same method on the same target counts as a duplicate.
                if (this._locationListeners.ContainsKey(locationListener.OnLocationChangedCallback) == true)
                {
                    this._locationListeners[locationListener.OnLocationChangedCallback] = locationListener; //Clear Duplicate
                }
                else
                {
                    this._locationListeners.Add(locationListener.OnLocationChangedCallback, locationListener);
                }
            }
        }

        /// <summary>
        /// Removes the entry whose key equals the given delegate. An unknown delegate, or a table
        /// that does not exist yet, leaves everything unchanged.
        /// </summary>
        public void DetachLocationListener(object owner, Action<SYNOLIO.Mobile.Client.Request.Location.Location> onLocationChangedCallback, Action onDetached)
        {
            if (this._locationListeners is not null &&
                this._locationListeners.ContainsKey(onLocationChangedCallback) == true)
            {
                this._locationListeners.Remove(onLocationChangedCallback);
            }
        }

        /// <summary>
        /// Declared with new, so it runs only when called through a LocationService-typed
        /// reference. A call through Java.Lang.Object skips the client release.
        /// </summary>
        public new void Dispose()
        {
            (this.m_fusedClient as Java.Lang.Object)?.Dispose();
            base.Dispose();
        }

        /// <summary>
        /// Called for every provider result. Its order is to store first, then drain waiting
        /// callers, then notify listeners, so both of the later steps see the new fix.
        /// </summary>
        private void OnLocationChanged(Location location)
        {
            this._currentLocation = location;

            // A null fix does not release waiting callers. They stay queued until an update with a
            // location arrives.
            if (this._currentLocation is not null &&
                this._awaitingValidLocationQueue is not null)
            {
                while (this._awaitingValidLocationQueue.Count > 0)
                {
                    // Each dequeued callback goes through GetCurrentLocation without waiting. A
                    // fix that is already stale by the freshness rule is answered with null rather
                    // than requeued.
                    this.GetCurrentLocation(this, false, this._awaitingValidLocationQueue.Dequeue());
                }
            }

            if (this._locationListeners is not null &&
                this._locationListeners.Count > 0 == true)
            {
                // Converted once and shared by all listeners. It is null when the update had no
                // location.
                SYNOLIO.Mobile.Client.Request.Location.Location mobileLocation = this.ConvertAndroidLocationToRequestLocation(this._currentLocation);
                NotifyLocationListeners(mobileLocation);
            }
        }

        /// <summary>
        /// Iterates the live listener table. A listener that throws is logged and rethrown, so
        /// later listeners get no call for that update.
        /// </summary>
        private void NotifyLocationListeners(SYNOLIO.Mobile.Client.Request.Location.Location mobileLocation)
        {
            foreach (LocationListener listener in this._locationListeners.Values)
            {
                try
                {
                    // Listeners that asked for valid locations only are skipped when the stored
                    // fix is null. Others receive null.
                    if (listener.CallbackValidLocationOnly == true &&
                        this._currentLocation is null)
                    {
                        continue;
                    }

                    listener.OnLocationChangedCallback(mobileLocation);
                }
                catch (System.Exception exception)
                {
                    Console.WriteLine("Location Listener OnLocationChangedCallback exception! Details to follow:");
                    Console.WriteLine(exception.Message);
                    // Rethrowing sends the exception back through OnLocationChanged into the
                    // provider callback.
                    throw;
                }
            }
        }

        /// <summary>
        /// A stored fix is fresh when its age is at most three update intervals. For example, a
        /// 1000 ms interval accepts ages up to 3000 ms.
        /// </summary>
        private bool IsCurrentLocationFresh()
        {
            // Without a positive interval there is no window, so any stored fix counts as fresh.
            if (m_locationIntervalMs <= 0)
            {
                return true;
            }

            DateTime locationTimeStamp = DateTime.UnixEpoch.AddMilliseconds(this._currentLocation.Time);
            // The multiplication is done in double, so large intervals cannot overflow int here.
            return (DateTime.UtcNow - locationTimeStamp).TotalMilliseconds <=
                   (m_locationIntervalMs * (double)LocationStalenessMultiplier);
        }

        /// <summary>
        /// Null input yields null, which lets a missing fix pass straight through to callers.
        /// </summary>
        private SYNOLIO.Mobile.Client.Request.Location.Location ConvertAndroidLocationToRequestLocation(Android.Locations.Location androidLocation)
        {
            if (androidLocation is null)
            {
                return null;
            }

            // Android Accuracy becomes Precision, and the epoch milliseconds in Time become a UTC
            // DateTime.
            return new SYNOLIO.Mobile.Client.Request.Location.Location
            {
                Latitude = androidLocation.Latitude,
                Longitude = androidLocation.Longitude,
                Altitude = androidLocation.Altitude,
                Bearing = androidLocation.Bearing,
                Speed = androidLocation.Speed,
                Precision = androidLocation.Accuracy,
                TimeStampUTC = DateTime.UnixEpoch.AddMilliseconds(androidLocation.Time)
            };
        }


        /// <summary>
        /// Grades the device location setup and reports a test result with newline-separated detail
        /// text. Only SensorsOnly, or a setting of gps alone, with the GPS provider present yields
        /// Pass. Mixed or network use yields Warning, and the rest yields Fail or Undefined.
        /// </summary>
        public void IsLocationHardwareEnabled(object owner, Action<SYNOLIO.Mobile.Entity.TestResultEnum, string> callback)
        {
            // The owner must be an Activity. Any other object gives null here, and the next line
            // throws NullReferenceException.
            Android.App.Activity activity = owner as Android.App.Activity;
            var locationManager = (Android.Locations.LocationManager)activity.GetSystemService(Context.LocationService);
            // GetProvider reports whether the device has each provider at all, apart from whether
            // the user enabled it.
            bool isGPSAvailable = (locationManager.GetProvider(Android.Locations.LocationManager.GpsProvider) != null);
            bool isNetworkPresent = (locationManager.GetProvider(Android.Locations.LocationManager.NetworkProvider) != null);

            string strDetail = string.Empty;
            SYNOLIO.Mobile.Entity.TestResultEnum testResult = SYNOLIO.Mobile.Entity.TestResultEnum.Undefined;

            // From Android 4.4 the overall location mode is read from secure settings. Earlier
            // versions fall back to the allowed-providers list.
            if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.Kitkat)
            {
                // The integer setting is cast straight to the mode enum. Values outside the four
                // handled cases go to the default branch.
                var locMode = (Android.Provider.SecurityLocationMode)Android.Provider.Settings.Secure.GetInt(activity.ContentResolver, Android.Provider.Settings.Secure.LocationMode);

                //Android 4.4 and up
                switch (locMode)
                {
                    case Android.Provider.SecurityLocationMode.Off:
                        strDetail += activity.Resources.GetString(Resource.String.LocationServices_NotEnabled) + System.Environment.NewLine;
                        strDetail += activity.Resources.GetString(Resource.String.SpeedTracking_NotEnabled) + System.Environment.NewLine;
                        testResult = SYNOLIO.Mobile.Entity.TestResultEnum.Fail;
                        break;

                    // Device-only mode passes only when GPS hardware exists.
                    case Android.Provider.SecurityLocationMode.SensorsOnly:
                        if (isGPSAvailable == true)
                        {
                            strDetail += activity.Resources.GetString(Resource.String.Services_Available) + System.Environment.NewLine;
                            testResult = SYNOLIO.Mobile.Entity.TestResultEnum.Pass;
                        }
                        else
                        {
                            strDetail += activity.Resources.GetString(Resource.String.GPS_NotAvailable) + System.Environment.NewLine;
                            strDetail += activity.Resources.GetString(Resource.String.SpeedTracking_NotEnabled) + System.Environment.NewLine;
                            testResult = SYNOLIO.Mobile.Entity.TestResultEnum.Fail;
                        }
                        break;

                    // Battery-saving mode relies on the network provider, so even with GPS
                    // hardware the best outcome is Warning.
                    case Android.Provider.SecurityLocationMode.BatterySaving:
                        if (isNetworkPresent == true)
                        {
                            strDetail += activity.Resources.GetString(Resource.String.LocationService_NetworkOnly) + System.Environment.NewLine;
                            if (isGPSAvailable == true)
                            {
                                strDetail += activity.Resources.GetString(Resource.String.GPS_Available) + System.Environment.NewLine;
                            }
                            testResult = SYNOLIO.Mobile.Entity.TestResultEnum.Warning;
                        }
                        else
                        {
                            strDetail += activity.Resources.GetString(Resource.String.GPS_NotAvailable) + System.Environment.NewLine;
                            strDetail += activity.Resources.GetString(Resource.String.SpeedTracking_NotEnabled) + System.Environment.NewLine;
                            testResult = SYNOLIO.Mobile.Entity.TestResultEnum.Fail;
                        }
                        break;

                    // High-accuracy mode gives Warning whenever either provider exists. The detail
                    // text names which one is available.
                    case Android.Provider.SecurityLocationMode.HighAccuracy:
                        if (isNetworkPresent == true || isGPSAvailable == true)
                        {
                            if (isGPSAvailable == true && isNetworkPresent == true)
                            {
                                strDetail += activity.Resources.GetString(Resource.String.LocationService_HighAccuracy) + System.Environment.NewLine;
                                strDetail += activity.Resources.GetString(Resource.String.GPS_Available) + System.Environment.NewLine;
                            }
                            else if (isGPSAvailable == true)
                            {
                                strDetail += activity.Resources.GetString(Resource.String.LocationService_DeviceOnly) + System.Environment.NewLine;
                                strDetail += activity.Resources.GetString(Resource.String.GPS_Available) + System.Environment.NewLine;
                            }
                            else
                            {
                                strDetail += activity.Resources.GetString(Resource.String.LocationService_NetworkOnly) + System.Environment.NewLine;
                            }
                            testResult = SYNOLIO.Mobile.Entity.TestResultEnum.Warning;
                        }
                        else
                        {
                            strDetail += activity.Resources.GetString(Resource.String.GPS_NotAvailable) + System.Environment.NewLine;
                            strDetail += activity.Resources.GetString(Resource.String.SpeedTracking_NotEnabled) + System.Environment.NewLine;
                            testResult = SYNOLIO.Mobile.Entity.TestResultEnum.Fail;
                        }
                        break;

                    // An unrecognised mode is treated as a failure.
                    default:
                        strDetail += activity.Resources.GetString(Resource.String.SpeedTracking_NotEnabled) + System.Environment.NewLine;
                        testResult = SYNOLIO.Mobile.Entity.TestResultEnum.Fail;
                        break;
                }

                // Returns here so the pre-4.4 branch below is skipped.
                callback(testResult, strDetail);
                return;
            }
            else   // < Android 4.4
            {
                // The setting lists the enabled providers separated by commas, and it is compared
                // below as an exact string.
                string locationProviders = Android.Provider.Settings.Secure.GetString(activity.ContentResolver, Android.Provider.Settings.Secure.LocationProvidersAllowed);

                // Empty means no provider is enabled, which is handled as Fail in the else branch.
                if (locationProviders != string.Empty)
                {
                    // Exact match with the GPS provider name alone.
                    if (locationProviders == Android.Locations.LocationManager.GpsProvider)  //GPS Only
                    {
                        if (isGPSAvailable == true)
                        {
                            strDetail += activity.Resources.GetString(Resource.String.Services_Available) + System.Environment.NewLine;
                            testResult = SYNOLIO.Mobile.Entity.TestResultEnum.Pass;
                        }
                        else
                        {
                            strDetail += activity.Resources.GetString(Resource.String.GPS_NotAvailable) + System.Environment.NewLine;
                            strDetail += activity.Resources.GetString(Resource.String.SpeedTracking_NotEnabled) + System.Environment.NewLine;
                            testResult = SYNOLIO.Mobile.Entity.TestResultEnum.Fail;
                        }
                    }
                    else if (locationProviders == Android.Locations.LocationManager.NetworkProvider) //Network Only
                    {
                        if (isNetworkPresent == true)
                        {
                            strDetail += activity.Resources.GetString(Resource.String.LocationService_NetworkOnly) + System.Environment.NewLine;
                            if (isGPSAvailable == true)
                            {
                                strDetail += activity.Resources.GetString(Resource.String.GPS_Available) + System.Environment.NewLine;
                            }
                            testResult = SYNOLIO.Mobile.Entity.TestResultEnum.Warning;
                        }
                        else
                        {
                            strDetail += activity.Resources.GetString(Resource.String.GPS_NotAvailable) + System.Environment.NewLine;
                            strDetail += activity.Resources.GetString(Resource.String.SpeedTracking_NotEnabled) + System.Environment.NewLine;
                            testResult = SYNOLIO.Mobile.Entity.TestResultEnum.Fail;
                        }
                    }
                    else if (locationProviders == "network,gps" || locationProviders == "gps,network")
                    {
                        // Reached only for the two exact orderings of both names. Any other list
                        // matches no branch and leaves Undefined with empty detail.
                        if (isGPSAvailable == true || isNetworkPresent == true)
                        {
                            if (isGPSAvailable == true && isNetworkPresent == true)
                            {
                                strDetail += activity.Resources.GetString(Resource.String.LocationService_HighAccuracy) + System.Environment.NewLine;
                                strDetail += activity.Resources.GetString(Resource.String.GPS_Available) + System.Environment.NewLine;
                            }
                            else if (isGPSAvailable == true)
                            {
                                strDetail += activity.Resources.GetString(Resource.String.LocationService_DeviceOnly) + System.Environment.NewLine;
                                strDetail += activity.Resources.GetString(Resource.String.GPS_Available) + System.Environment.NewLine;
                            }
                            else
                            {
                                strDetail += activity.Resources.GetString(Resource.String.LocationService_NetworkOnly) + System.Environment.NewLine;
                            }
                            testResult = SYNOLIO.Mobile.Entity.TestResultEnum.Warning;

                        }
                        else
                        {
                            strDetail += activity.Resources.GetString(Resource.String.GPS_NotAvailable) + System.Environment.NewLine;
                            strDetail += activity.Resources.GetString(Resource.String.SpeedTracking_NotEnabled) + System.Environment.NewLine;
                            testResult = SYNOLIO.Mobile.Entity.TestResultEnum.Fail;
                        }
                    }
                }
                else
                {
                    // With no providers allowed, location and speed tracking are both reported as
                    // unavailable.
                    strDetail += activity.Resources.GetString(Resource.String.LocationServices_NotEnabled) + System.Environment.NewLine;
                    strDetail += activity.Resources.GetString(Resource.String.SpeedTracking_NotEnabled) + System.Environment.NewLine;
                    testResult = SYNOLIO.Mobile.Entity.TestResultEnum.Fail;
                }
                // The callback is called even when no branch matched, and then receives Undefined.
                callback(testResult, strDetail);
            }
        }

        /// <summary>
        /// Bridges the fused provider's callback to the owning service. It holds a strong reference
        /// to that service.
        /// </summary>
        private sealed class MobileLocationCallback : LocationCallback
        {
            private readonly LocationService m_owner;

            public MobileLocationCallback(LocationService owner)
            {
                m_owner = owner;
            }

            /// <summary>
            /// Only LastLocation is forwarded. Earlier fixes batched in the same result are not
            /// passed on.
            /// </summary>
            public override void OnLocationResult(LocationResult result)
            {
                // A null result is ignored, so the stored fix and waiting callers stay as they
                // are.
                if (result is null)
                {
                    return;
                }

                m_owner.OnLocationChanged(result.LastLocation);
            }
        }
    }
}
