/*
 * Shows a map that follows a vehicle and draws a driving route from it to a job's markers or to a
 * disposal site. OnCreateActivity requests the map asynchronously. OnMapReady builds the MapHelper
 * and subscribes to MapLoaded. OnMapLoaded then draws the markers and the route and applies the
 * tracking mode. After that, each SetVehicleLocation call moves the vehicle marker, and it moves
 * the camera when tracking is on. It recalculates the route only once the configured interval has
 * passed. Job markers set through SetJobDetails take precedence over the disposal marker, and map
 * calls are marshalled with RunOnUiThread.
 */
using Android.App;
using Android.Gms.Maps;
using Android.OS;
using Android.Views;
using Android.Widget;
using System;
using System.Collections.Generic;
using SYNOLIO.Location.Geography;
using SYNOLIO.Mobile.GarvoTra.Client.View;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client.Android;
using SYNOLIO.Mobile.Entity.Mapping;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android
{
    [Activity(Icon = "@drawable/ic_garvotra", Name = "au.com.synolio.NavigateView")]
    public class NavigateView : MobileActionBarActivity, INavigateView, IOnMapReadyCallback
    {
        /// <summary>
        /// Set to true in OnCreateActivity. It is cleared when OnMapLoaded finishes or when
        /// OnMapReady finds no live connection. While it is true, back shows a warning toast
        /// instead of closing the view.
        /// </summary>
        private bool isMapLoading = false;
        private readonly float _trackingTilt;
        private readonly float _trackingZoom = 18f;

        private GPSCoordinate _currentPosition;
        /// <summary>
        /// A null bearing is treated as 0 by RefreshCamera.
        /// </summary>
        private double? _currentBearing = 0;
        /// <summary>
        /// Replaced by SetJobDetails. When it is non-null it wins over disposalMarker for both
        /// marker drawing and routing.
        /// </summary>
        private List<IMarker> jobMarkers;
        private IMarker disposalMarker;
        private MapFragment mapFrag;
        private Mapping.Android.MapHelper _mapHelper;
        private Route _route;
        /// <summary>
        /// Starting at MinValue makes the first IsRouteCalculationRequired check return true.
        /// </summary>
        private DateTime _lastRouteCalculation = DateTime.MinValue;

        private bool _trackingEnabled;

        private IMarker _vehicleMarker;
        public Action Close { get; set; }

        /// <summary>
        /// The setter refreshes the menu and then reapplies camera and gesture state, so the icon
        /// and the map stay in step with the flag.
        /// </summary>
        public bool TrackingEnabled
        {
            get { return _trackingEnabled; }
            set
            {
                _trackingEnabled = value;
                InvalidateOptionsMenu();

                HandleTrackingStatus();
            }
        }

        #region IView

        public void InitialiseMap(string hostUrl, int initialZoom, string defaultCentre, int debuggingPort)
        {
        }

        /// <summary>
        /// The menu item offers the opposite action. When tracking is on it shows the disable text
        /// with the enabled icon, and the reverse when it is off.
        /// </summary>
        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.MenuNavigateView, menu);

            var trackingButton = menu.FindItem(Resource.Id.menu_navigate_local_tracking);

            string trackingText = Resources.GetString(Resource.String.menu_navigate_local_tracking_enable);
            int trackingIcon = Resource.Drawable.map_tracking_disabled;

            if (_trackingEnabled)
            {
                trackingText = Resources.GetString(Resource.String.menu_navigate_local_tracking_disable);
                trackingIcon = Resource.Drawable.map_tracking_enabled;
            }

            trackingButton.SetTitle(trackingText);
            trackingButton.SetIcon(trackingIcon);

            return base.OnCreateOptionsMenu(menu);
        }

        /// <summary>
        /// Registered as the back-press callback in OnCreateActivity. This blocks closing while the
        /// map is still loading and otherwise hands off to Close when one is assigned.
        /// </summary>
        private void DoBack()
        {
            if (isMapLoading)
            {
                ShowToast(Resources.GetString(Resource.String.message_loading_map),
                    global::SYNOLIO.Mobile.Client.IToastDuration.Long, global::SYNOLIO.Mobile.Client.IToastType.Warning);
            }
            else
            {
                if (Close != null)
                {
                    Close();
                }
            }
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                // The up arrow is routed through OnBackPressed so that it reaches DoBack through
                // the registered dispatcher callback.
                case global::Android.Resource.Id.Home:
                    OnBackPressed();
                    return true;
                case Resource.Id.menu_navigate_local_tracking:
                    ToggleTracking();
                    return true;
                default:
                    return base.OnOptionsItemSelected(item);
            }
        }

        /// <summary>
        /// The bearing is stored even when the coordinate is null, but a null coordinate skips
        /// everything else. The vehicle marker is created lazily on the first non-null fix.
        /// </summary>
        public void SetVehicleLocation(Position coordinate, double? bearing)
        {
            _currentBearing = bearing;

            if (coordinate != null)
            {
                _currentPosition = new GPSCoordinate(coordinate.Latitude, coordinate.Longitude);

                if (_vehicleMarker == null)
                {
                    _vehicleMarker = new Marker(InfoWindowContentsType.None);
                }
                _vehicleMarker.MapCoordinate = _currentPosition;
                RefreshVehicleMarker();

                // While tracking, every fix recentres the camera without animation, once the map
                // is ready.
                if (_trackingEnabled && _mapHelper != null && _mapHelper.IsMapReady)
                {
                    RefreshCamera(false);
                }

                // The route is rebuilt only after the throttle interval. For example, with a
                // 30-second frequency and a last calculation 20 seconds ago, the fix only moves
                // the marker.
                if (IsRouteCalculationRequired())
                {
                    RefreshRoute();
                }
            }
        }

        #endregion

        protected override void OnCreateActivity(Bundle bundle)
        {
            base.OnCreateActivity(bundle);

            SetContentView(Resource.Layout.NavigateView);
            Title = Resources.GetString(Resource.String.title_view_navigate);
            mapFrag = (MapFragment)FragmentManager.FindFragmentById(Resource.Id.navigate_map);
            mapFrag.GetMapAsync(this);
            // Set after GetMapAsync so back is blocked until OnMapReady or OnMapLoaded clears it.
            isMapLoading = true;

            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            this.OnBackPressedDispatcher.AddCallback(
                this,
                new BackPressedCallback(DoBack, true));
        }


        protected override void UpdateStatus(string message)
        {
            FindViewById<TextView>(Resource.Id.view_status_message).Text = message;
        }

        protected override void OnDestroy()
        {
            mapFrag?.Dispose();
            _mapHelper?.Dispose();
            GC.Collect();
            base.OnDestroy();
        }

        /// <summary>
        /// Does nothing before the map is ready. OnMapLoaded calls it again so a tracking state
        /// chosen earlier still takes effect.
        /// </summary>
        private void HandleTrackingStatus()
        {
            if (_mapHelper != null && _mapHelper.IsMapReady)
            {
                if (_trackingEnabled)
                {
                    RefreshCamera(true);
                    // Gestures and controls are disabled while tracking so the user cannot pan
                    // away from the followed vehicle.
                    _mapHelper.SetEnabledStatusOnGesturesAndControls(false);
                }
                else
                {
                    _mapHelper.SetEnabledStatusOnGesturesAndControls(true);
                    _mapHelper.IsMyLocationButtonEnabled = false;

                    // Leaving tracking recentres on the last position at the same zoom, with
                    // bearing and tilt reset to 0, and animates the move.
                    RunOnUiThread(() => _mapHelper.MoveCamera(_currentPosition, 0, _trackingZoom, 0, true));
                }
            }
        }

        private bool IsRouteCalculationRequired()
        {
            // If the frequency is 60 and the last calculation was 45 seconds ago, this returns
            // false. The MinValue start makes the span huge, so the first check passes.
            TimeSpan timeSinceLastCalculation = DateTime.UtcNow - _lastRouteCalculation;
            return timeSinceLastCalculation.TotalSeconds >= GarvoTraConfigurationCollection.Instance.RouteCalculationUpdateFrequency;
        }

        /// <summary>
        /// The markers are drawn before the route. Tracking is applied after them, and the loading
        /// flag is cleared last, so back stays blocked until the whole sequence has run.
        /// </summary>
        private void OnMapLoaded()
        {
            RefreshVehicleMarker();
            RefreshDestinationMarker();
            RefreshRoute();
            HandleTrackingStatus();
            isMapLoading = false;
        }

        /// <summary>
        /// MapLoaded is subscribed only when the connection is alive. Otherwise the loading flag is
        /// cleared so the user can leave, but OnMapLoaded never draws the markers or the route.
        /// </summary>
        public void OnMapReady(GoogleMap map)
        {
            _mapHelper = new Mapping.Android.MapHelper(map, this, GarvoTraConfigurationCollection.Instance.MapDirectionsKey, true);
            _mapHelper.IsMyLocationButtonEnabled = false;
            _mapHelper.IsMapToolbarEnabled = GarvoTraConfigurationCollection.Instance.EnableNavigation;

            if (_mapHelper.IsConnectionAlive())
            {
                _mapHelper.MapLoaded += OnMapLoaded;
            }
            else
            {
                isMapLoading = false;
            }
        }


        /// <summary>
        /// Returns without moving until a first position has arrived.
        /// </summary>
        private void RefreshCamera(bool isAnimated)
        {
            if (_currentPosition == null)
            {
                return;
            }

            var bearing = 0f;
            if (_currentBearing.HasValue)
            {
                bearing = (float)_currentBearing.Value;
            }

            RunOnUiThread(() => _mapHelper.MoveCamera(_currentPosition, bearing, _trackingZoom, _trackingTilt, isAnimated));
        }


        /// <summary>
        /// Job destination markers are coloured green and other job markers blue, all with the drop
        /// icon. The disposal path colours its marker green and also zooms the camera to it, which
        /// the job path does not do.
        /// </summary>
        private void RefreshDestinationMarker()
        {
            if (_mapHelper != null && _mapHelper.IsMapReady)
            {
                if (jobMarkers != null)
                {
                    // A snapshot list is built, so the UI-thread action adds exactly the markers
                    // prepared here.
                    List<IMarker> newMarkers = new List<IMarker>();
                    foreach (IMarker marker in jobMarkers)
                    {
                        if (marker is MapEntity.JobDestinationEntityMapMarker)
                        {
                            marker.MarkerOptions.Color = MapColor.Green;
                        }
                        else
                        {
                            marker.MarkerOptions.Color = MapColor.Blue;
                        }

                        marker.MarkerOptions.IconType = MarkerIconType.Url;
                        marker.MarkerOptions.Icon = MarkerIcon.MarkerDropIcon;

                        newMarkers.Add(marker);
                    }
                    RunOnUiThread(() => newMarkers.ForEach(newMarker => _mapHelper.AddMarker(newMarker)));
                }
                else if (disposalMarker != null)
                {
                    disposalMarker.MarkerOptions.Color = MapColor.Green;
                    disposalMarker.MarkerOptions.IconType = MarkerIconType.Url;
                    disposalMarker.MarkerOptions.Icon = MarkerIcon.MarkerDropIcon;
                    RunOnUiThread(() =>
                    {
                        _mapHelper.UpdateMarker(disposalMarker);
                        _mapHelper.ZoomToMarker(disposalMarker, true);
                    });
                }
            }
        }

        /// <summary>
        /// Needs the vehicle marker, so no route is drawn until the first location fix. Waypoints
        /// run from the vehicle first, then to the job markers in list order, or to the disposal
        /// marker alone.
        /// </summary>
        private void RefreshRoute()
        {
            if (_vehicleMarker != null && _mapHelper != null && _mapHelper.IsMapReady && _mapHelper.IsConnectionAlive())
            {
                if (jobMarkers != null)
                {
                    RunOnUiThread(() =>
                    {
                        // The previous route, which is null the first time, is handed to
                        // ReplaceRoute so the old line is swapped for the new one.
                        var oldRoute = _route;
                        _route = new Route(RouteMode.Driving, RouteMarkerMode.HideAll, MapColor.Blue);
                        _route.Waypoints.Add(_vehicleMarker);
                        foreach (IMarker marker in jobMarkers)
                        {
                            _route.Waypoints.Add(marker);
                        }
                        _mapHelper.ReplaceRoute(oldRoute, _route);
                        // The timestamp is taken inside the UI-thread action, so the throttle
                        // counts from when the route is actually replaced.
                        _lastRouteCalculation = DateTime.UtcNow;
                    });
                }
                else if (disposalMarker != null)
                {
                    RunOnUiThread(() =>
                    {
                        var oldRoute = _route;
                        _route = new Route(RouteMode.Driving, RouteMarkerMode.HideAll, MapColor.Blue);
                        _route.Waypoints.Add(_vehicleMarker);
                        _route.Waypoints.Add(disposalMarker);
                        _mapHelper.ReplaceRoute(oldRoute, _route);
                        _lastRouteCalculation = DateTime.UtcNow;
                    });
                }
            }
        }

        private void RefreshVehicleMarker()
        {
            if (_vehicleMarker != null && _mapHelper != null && _mapHelper.IsMapReady)
            {
                _vehicleMarker.MarkerOptions.Color = MapColor.Blue;
                _vehicleMarker.MarkerOptions.IconType = MarkerIconType.Url;
                _vehicleMarker.MarkerOptions.Icon = MarkerIcon.Vehicle;

                RunOnUiThread(() =>
                {
                    _mapHelper.UpdateMarker(_vehicleMarker);
                });
            }
        }

        private void ToggleTracking()
        {
            // Same effect as the TrackingEnabled setter, with the camera updated before the menu
            // is invalidated.
            _trackingEnabled = !_trackingEnabled;

            HandleTrackingStatus();

            InvalidateOptionsMenu();
        }

        #region INavigateView 
        /// <summary>
        /// The job's own marker is always present. A destination marker is added only for Job
        /// action types that have a non-null and valid destination. Nothing is redrawn here,
        /// because OnMapLoaded and the route refresh read the list later.
        /// </summary>
        public void SetJobDetails(JobEntity job)
        {
            jobMarkers = new List<IMarker>();
            jobMarkers.Add(new MapEntity.JobEntityMapMarker(job));

            if ((job.ActionTypeEnum.Equals(ActionType.Job)) && (job.DestinationLocation != null) && (job.HasValidDestinationLocation))
            {
                jobMarkers.Add(new MapEntity.JobDestinationEntityMapMarker(job));
            }
        }
        public void SetDisposalDetails(DisposalSupplierSiteEntity disposalSite)
        {
            // Used only while no job markers are set.
            this.disposalMarker = new MapEntity.DisposalSupplierSiteMapMarker(disposalSite);
        }
        #endregion
    }
}
