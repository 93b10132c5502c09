/*
 * Shows a route on a Google map in an Android activity, with a vehicle marker, an optional camera
 * that follows the vehicle and an optional red driving route from the vehicle to the first valid
 * segment. Menu items call Action delegates supplied from outside. OnCreateActivity requests the
 * map asynchronously and sets isMapLoading. OnMapReady then builds the MapHelper and subscribes to
 * MapLoaded, which draws any stored segments, applies tracking and clears the flag. Segment and
 * position updates return early while the helper or map is not ready, and map changes are posted
 * with RunOnUiThread. The menu is rebuilt from the unread count and the two toggle fields whenever
 * InvalidateOptionsMenu runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SYNOLIO.Location.Geography;
using SYNOLIO.Mobile.Client.Android;
using SYNOLIO.Mobile.Entity.Mapping;
using SYNOLIO.Mobile.Mapping.Android;
using AndroidX.Activity;
using AndroidX.Lifecycle;
using GalaSoft.MvvmLight.Helpers;
using Android.Gms.Maps;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Java.Lang;
using SYNOLIO.Mobile.GarvoTra.Client;
using SYNOLIO.Mobile.GarvoTra.Client.Android;
using SYNOLIO.Mobile.GarvoTra.Client.Android.MapEntity;
using SYNOLIO.Mobile.GarvoTra.Client.View;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.View;
using Debug = System.Diagnostics.Debug;
using Activity = Android.App.Activity;
using Exception = System.Exception;
using GC = System.GC;
using IMarker = SYNOLIO.Mobile.Entity.Mapping.IMarker;
using Math = System.Math;
using Route = SYNOLIO.Mobile.Entity.Mapping.Route;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android
{
    public class RouteView : MobileActionBarActivity, IRouteView, IOnMapReadyCallback
    {
        /// <summary>
        /// Zoom used for every camera move, both while tracking and when tracking is switched off.
        /// </summary>
        private readonly float _trackingZoom = 18f;
        /// <summary>
        /// Has no initialiser, so the default tilt of 0 is passed to MoveCamera while tracking.
        /// </summary>
        private readonly float _trackingTilt;
        /// <summary>
        /// Red driving route from the vehicle marker to the first valid segment; it is null while
        /// no such route is drawn.
        /// </summary>
        private Route _commuteRoute;
        private GPSCoordinate _currentPosition;
        private bool _IsCommuteRouteEnabled;
        private bool _IsTrackingEnabled;
        /// <summary>
        /// Set in OnCreateActivity and cleared by OnMapLoaded or by a failed connection check in
        /// OnMapReady; while it is true, DoBack shows a toast instead of closing.
        /// </summary>
        private bool isMapLoading;
        private MapFragment mapFrag;
        private MapHelper _mapHelper;
        private IList<RouteMessageEntity> _messages;
        /// <summary>
        /// Last bearing received by UpdateVehiclePosition; RefreshCamera uses 0 when it is null.
        /// </summary>
        private double? _currentBearing = null;
        private RouteEntity _route;
        private IList<RouteSegmentEntity> _routeSegments;
        /// <summary>
        /// MinValue makes the first throttle check pass, because the seconds elapsed since then
        /// exceed any configured update frequency.
        /// </summary>
        private DateTime _lastCommuteRouteCalculation = DateTime.MinValue;
        /// <summary>
        /// Blue route built from all valid segments; ClearSweeperRoute uses this reference to
        /// remove it before a redraw.
        /// </summary>
        private Route _sweeperRoute;
        /// <summary>
        /// Null until SetMessagesUnreadCount runs; null &gt; 0 is false in C#, so the menu shows
        /// the no-unread state.
        /// </summary>
        private int? _unreadMessageCount;
        /// <summary>
        /// Created on the first non-null position; it also serves as the start waypoint of the
        /// commute route.
        /// </summary>
        private IMarker _vehicleMarker;

        private IMarker _routeStartMarker;
        private IMarker _routeEndMarker;

        #region Properties

        public Action Close { get; set; }
        public Action CompleteRoute { get; set; }
        public Action Logout { get; set; }
        public Action RecordBlockageEvent { get; set; }
        public Action RecordDisposalEvent { get; set; }
        public Action RecordEvent { get; set; }
        public Action RecordMiscEvent { get; set; }
        public Action RecordRefuelEvent { get; set; }
        public Action RefreshMessages { get; set; }
        public Action<RouteMessageEntity> SendMessage { get; set; }
        public Action StartBreak { get; set; }
        public Action ViewMessages { get; set; }

        /// <summary>
        /// Unlike ToggleTracking, the setter rebuilds the menu itself as well as applying the
        /// camera and gesture state.
        /// </summary>
        public bool TrackingEnabled
        {
            get => _IsTrackingEnabled;
            set
            {
                _IsTrackingEnabled = value;
                InvalidateOptionsMenu();
                HandleTrackingStatus();
            }
        }

        /// <summary>
        /// Setting this rebuilds the menu and immediately draws or removes the commute route.
        /// </summary>
        public bool CommuteRouteEnabled
        {
            get => _IsCommuteRouteEnabled;
            set
            {
                _IsCommuteRouteEnabled = value;
                InvalidateOptionsMenu();
                HandleCommuteRouteVisibility();
            }
        }

        #endregion Properties

        #region Methods

        public void InitialiseMap(string hostUrl, int initialZoom, string defaultCentre, int debuggingPort)
        {
        }

        /// <summary>
        /// Runs again after each InvalidateOptionsMenu, so titles and icons always reflect the
        /// current fields; with 3 unread messages, the unread title is formatted with 3 and shown
        /// with text.
        /// </summary>
        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.menu_route, menu);
            var menuView = menu.FindItem(Resource.Id.view_messages);
            if (_unreadMessageCount > 0)
            {
                var menuText = Resources.GetString(Resource.String.view_messages_unread);
                menuView.SetTitle(string.Format(menuText, _unreadMessageCount));
                menuView.SetIcon(Resource.Drawable.action_messages_unread);
                menuView.SetShowAsActionFlags(ShowAsAction.WithText | ShowAsAction.Always);
            }
            else
            {
                var menuText = Resources.GetString(Resource.String.view_messages);
                // The count here may be 0 or null; string.Format renders null as an empty string.
                menuView.SetTitle(string.Format(menuText, _unreadMessageCount));
                menuView.SetIcon(Resource.Drawable.action_messages);
                menuView.SetShowAsActionFlags(ShowAsAction.Always);
            }

            // The tracking and commute items are labelled with the action a tap will perform, for
            // example "enable" while tracking is off.
            menuView = menu.FindItem(Resource.Id.tracking);
            var menuTitle = Resources.GetString(Resource.String.tracking_enable);
            var iconId = Resource.Drawable.action_tracking_enable;
            if (_IsTrackingEnabled)
            {
                menuTitle = Resources.GetString(Resource.String.tracking_disable);
                iconId = Resource.Drawable.action_tracking_disable;
            }

            menuView.SetTitle(menuTitle);
            menuView.SetIcon(iconId);

            menuView = menu.FindItem(Resource.Id.commute);
            menuTitle = Resources.GetString(Resource.String.commute_enable);
            if (_IsCommuteRouteEnabled)
            {
                menuTitle = Resources.GetString(Resource.String.commute_disable);
            }

            menuView.SetTitle(menuTitle);

            return base.OnCreateOptionsMenu(menu);
        }

        /// <summary>
        /// Handler for the helper's MapLoaded event: draws segments that arrived before loading
        /// finished, applies tracking, then allows back navigation.
        /// </summary>
        public void OnMapLoaded()
        {
            RefreshRouteSegments();
            HandleTrackingStatus();
            isMapLoading = false;
        }

        /// <summary>
        /// If the connection check fails, MapLoaded is never subscribed, so the loading flag is
        /// cleared here to keep back navigation from being blocked forever.
        /// </summary>
        public void OnMapReady(GoogleMap map)
        {
            _mapHelper = new MapHelper(map, this, GarvoTraConfigurationCollection.Instance.MapDirectionsKey, false);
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
        /// Every handled item falls through to InvalidateOptionsMenu so toggles and counts refresh;
        /// unknown items return to the base class without it.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Resource.Id.view_messages:
                    ViewMessages?.Invoke();
                    break;

                case Resource.Id.complete_route:
                    CompleteRoute?.Invoke();
                    break;

                case Resource.Id.record_refuel:
                    RecordRefuelEvent?.Invoke();
                    break;

                case Resource.Id.record_blockage:
                    RecordBlockageEvent?.Invoke();
                    break;

                case Resource.Id.record_disposal:
                    RecordDisposalEvent?.Invoke();
                    break;

                case Resource.Id.record_misc:
                    RecordMiscEvent?.Invoke();
                    break;

                case Resource.Id.start_break:
                    StartBreak?.Invoke();
                    break;

                case Resource.Id.tracking:
                    ToggleTracking();
                    break;

                case Resource.Id.commute:
                    ToggleCommute();
                    break;

                case Resource.Id.logout:
                    Logout?.Invoke();
                    break;

                case global::Android.Resource.Id.Home:
                    // Goes through the back dispatcher, so the DoBack loading check also applies
                    // to the Up button.
                    OnBackPressed();
                    break;

                default:
                    return base.OnOptionsItemSelected(item);
            }

            InvalidateOptionsMenu();
            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// Registered as the back-press callback in OnCreateActivity; it replaces default back
        /// handling.
        /// </summary>
        private void DoBack()
        {
            if (isMapLoading)
            {
                ShowToast(Resources.GetString(Resource.String.route_map_loading), IToastDuration.SHORT,
                    IToastType.INFO);
            }
            else
            {
                if (Close != null)
                {
                    Close.Invoke();
                }
            }
        }

        public void SetMessages(IList<RouteMessageEntity> messages)
        {
            _messages = messages;
        }

        public void SetMessagesUnreadCount(int unreadCount)
        {
            _unreadMessageCount = unreadCount;
            InvalidateOptionsMenu();
        }

        /// <summary>
        /// Route must not be null; the title is formatted from RouteNo and Description.
        /// </summary>
        public void SetRoute(RouteEntity route)
        {
            _route = route;
            Title = string.Format(Resources.GetString(Resource.String.route_number), _route.RouteNo, _route.Description);
        }

        /// <summary>
        /// A null argument keeps the previous segments; ToList materialises the sequence so Count
        /// and repeated enumeration work on a fixed list.
        /// </summary>
        public void SetRouteSegments(IEnumerable<RouteSegmentEntity> routeSegments)
        {
            if (routeSegments == null) return;
            _routeSegments = routeSegments.ToList();
            RefreshRouteSegments();
        }

        /// <summary>
        /// If the map is not ready, even the bearing is dropped; a null coordinate keeps the new
        /// bearing but moves nothing.
        /// </summary>
        public void UpdateVehiclePosition(Position coordinate, double? bearing)
        {
            if (_mapHelper == null || !_mapHelper.IsMapReady) return;
            _currentBearing = bearing;
            if (coordinate == null) return;
            _currentPosition = new GPSCoordinate(coordinate.Latitude, coordinate.Longitude);
            if (_vehicleMarker == null)
            {
                _vehicleMarker = new Marker();
            }

            _vehicleMarker.MapCoordinate = _currentPosition;

            RefreshVehicleMarker();

            if (_IsTrackingEnabled)
            {
                RefreshCamera(false);
            }

            // Commute recalculation is throttled by IsCommuteRouteCalculationRequired, while the
            // marker and camera update on every position.
            if (_IsCommuteRouteEnabled && IsCommuteRouteCalculationRequired())
            {
                RefreshCommuteRoute();
            }
        }

        #endregion Methods

        #region Lifecycle Events

        /// <summary>
        /// GetMapAsync later calls OnMapReady on this activity; isMapLoading is set so back presses
        /// are blocked until loading ends.
        /// </summary>
        protected override void OnCreateActivity(Bundle bundle)
        {
            base.OnCreateActivity(bundle);

            SetContentView(Resource.Layout.view_route);
            Title = Resources.GetString(Resource.String.route_loading);

            mapFrag = (MapFragment) FragmentManager.FindFragmentById(Resource.Id.route_map);
            mapFrag.GetMapAsync(this);

            isMapLoading = true;

            SupportActionBar.SetDisplayHomeAsUpEnabled(true);

            OnBackPressedDispatcher.AddCallback(this,
                new BackPressedCallback(DoBack, true));
        }

        /// <summary>
        /// The fragment and map helper are disposed before the base teardown runs.
        /// </summary>
        protected override void OnDestroy()
        {
            mapFrag?.Dispose();
            _mapHelper?.Dispose();

            GC.Collect();

            base.OnDestroy();
        }

        /// <summary>
        /// May be called from a background thread, so the status text is set on the UI thread.
        /// </summary>
        protected override void UpdateStatus(string message)
        {
            RunOnUiThread(() => { FindViewById<TextView>(Resource.Id.txtStatus).Text = message; });
        }

        #endregion Lifecycle Events

        #region Helpers

        /// <summary>
        /// Requires a ready map; otherwise the reference is kept, so a later call can still remove
        /// the route.
        /// </summary>
        private void ClearCommuteRoute()
        {
            if (_commuteRoute != null && _mapHelper != null && _mapHelper.IsMapReady)
            {
                _mapHelper.RemoveRoute(_commuteRoute);
                _commuteRoute = null;
            }
        }

        /// <summary>
        /// The route only needs a helper, not a ready map; the marker fields are not reset and are
        /// removed only while a sweeper route exists.
        /// </summary>
        private void ClearSweeperRoute()
        {
            if (_sweeperRoute != null && _mapHelper != null)
            {
                _mapHelper.RemoveRoute(_sweeperRoute);
                _sweeperRoute = null;

                if (_routeStartMarker != null)
                    _mapHelper.RemoveMarker(_routeStartMarker);
                if (_routeEndMarker != null)
                    _mapHelper.RemoveMarker(_routeEndMarker);
            }
        }

        /// <summary>
        /// With a frequency of 30 and a last calculation 10 seconds ago, the result is false; once
        /// 30 or more seconds have passed, it is true.
        /// </summary>
        private bool IsCommuteRouteCalculationRequired()
        {
            var now = DateTime.UtcNow;
            var secondsSinceLastCalculation = (now - _lastCommuteRouteCalculation).TotalSeconds;

            return secondsSinceLastCalculation >= GarvoTraConfigurationCollection.Instance.RouteCalculationUpdateFrequency;
        }

        /// <summary>
        /// Does nothing until a position has been received; a missing bearing gives a north-up
        /// view.
        /// </summary>
        private void RefreshCamera(bool isAnimated)
        {
            if (_currentPosition == null) return;

            float bearing = 0;
            if (_currentBearing.HasValue)
            {
                bearing = (float)_currentBearing.Value;
            }

            RunOnUiThread(() =>
            {
                _mapHelper.MoveCamera(_currentPosition, bearing, _trackingZoom, _trackingTilt, isAnimated);
            });
        }

        /// <summary>
        /// Needs at least one vehicle position, segments, a ready map and a live connection.
        /// </summary>
        private void RefreshCommuteRoute()
        {
            if (_vehicleMarker == null || _routeSegments == null || _routeSegments.Count <= 0 || _mapHelper == null ||
                !_mapHelper.IsMapReady || !_mapHelper.IsConnectionAlive()) return;

            RunOnUiThread(() =>
            {
                RouteSegmentEntityMapMarker route = null;
                // Only the first segment with valid coordinates becomes the destination; later
                // segments are ignored.
                foreach (var segment in _routeSegments)
                {
                    if (SYNOLIO.GPSMatching.CoordinateHelper.ValidateCoordinate(segment.Latitude, segment.Longitude))
                    {
                        route = new RouteSegmentEntityMapMarker(segment);
                        break;
                    }
                }

                // The timestamp is updated only when a destination is found, so without a valid
                // segment every position update retries.
                if (route != null)
                {
                    var oldCommuteRoute = _commuteRoute;
                    _commuteRoute = new Route(RouteMode.DRIVING, RouteMarkerMode.END, MapColor.RED);
                    _commuteRoute.Waypoints.Add(_vehicleMarker);
                    _commuteRoute.Waypoints.Add(route);

                    // On the first call oldCommuteRoute is null, and the helper is handed a null
                    // route to replace.
                    _mapHelper.ReplaceRoute(oldCommuteRoute, _commuteRoute);

                    _lastCommuteRouteCalculation = DateTime.UtcNow;
                }
            });
        }

        /// <summary>
        /// Rebuilds the blue route from scratch each time; segments with invalid coordinates are
        /// skipped.
        /// </summary>
        private void RefreshRouteSegments()
        {
            if (_mapHelper == null || !_mapHelper.IsMapReady || _routeSegments == null || _routeSegments.Count <= 0) return;

            RunOnUiThread(() =>
            {
                // The old route is cleared before validation, so if fewer than 2 valid waypoints
                // remain, the map is left without a sweeper route.
                ClearSweeperRoute();

                var route = new Route(RouteMode.DRIVING, RouteMarkerMode.NONE, MapColor.BLUE);
                foreach (var segmentEntity in _routeSegments)
                {
                    var segment = new RouteSegmentEntityMapMarker(segmentEntity);

                    if (SYNOLIO.GPSMatching.CoordinateHelper.ValidateCoordinate(segmentEntity.Latitude, segmentEntity.Longitude))
                    {
                        route.Waypoints.Add(segment);
                    }
                }

                if (route.Waypoints.Count >= 2)
                {
                    // Start and end markers are separate objects built from the first and last
                    // valid waypoints, coloured green and red with text labels.
                    _routeStartMarker =
                        new RouteSegmentEntityMapMarker((RouteSegmentEntityMapMarker) route.Waypoints[0]);

                    _routeStartMarker.MarkerOptions.IconType = MarkerIconType.ICON_TEXT;
                    _routeStartMarker.MarkerOptions.Color = MapColor.GREEN;
                    _routeStartMarker.MarkerOptions.IconText = Resources.GetString(Resource.String.start_point);
                    _mapHelper.AddMarker(_routeStartMarker);

                    _routeEndMarker =
                        new RouteSegmentEntityMapMarker(
                            (RouteSegmentEntityMapMarker) route.Waypoints[route.Waypoints.Count - 1]);

                    _routeEndMarker.MarkerOptions.IconType = MarkerIconType.ICON_TEXT;
                    _routeEndMarker.MarkerOptions.Color = MapColor.RED;
                    _routeEndMarker.MarkerOptions.IconText = Resources.GetString(Resource.String.end_point);
                    _mapHelper.AddMarker(_routeEndMarker);

                    _mapHelper.AddRoute(route, false);
                    // Stored so the next refresh or ClearSweeperRoute can remove this route.
                    _sweeperRoute = route;
                    _mapHelper.ZoomToRoute(route);
                }
            });
        }

        /// <summary>
        /// Styling is applied on the calling thread; only the map update is posted to the UI
        /// thread.
        /// </summary>
        private void RefreshVehicleMarker()
        {
            if (_vehicleMarker == null || _mapHelper == null || !_mapHelper.IsMapReady) return;

            _vehicleMarker.MarkerOptions.Color = MapColor.RED;
            _vehicleMarker.MarkerOptions.IconType = MarkerIconType.VEHICLE;
            _vehicleMarker.MarkerOptions.Icon = MarkerIcon.GARBAGE_TRUCK;

            RunOnUiThread(() =>
            {
                _mapHelper.UpdateMarker(_vehicleMarker);
            });
        }

        /// <summary>
        /// Does not rebuild the menu; OnOptionsItemSelected calls InvalidateOptionsMenu after it.
        /// </summary>
        private void ToggleCommute()
        {
            _IsCommuteRouteEnabled = !_IsCommuteRouteEnabled;
            HandleCommuteRouteVisibility();
        }

        private void HandleCommuteRouteVisibility()
        {
            if (!_IsCommuteRouteEnabled)
            {
                ClearCommuteRoute();
            }
            else
            {
                RefreshCommuteRoute();
            }
        }

        /// <summary>
        /// When tracking is on, the camera animates to the vehicle and map gestures are disabled so
        /// the view stays locked. When it is off, gestures are re-enabled, the my-location button
        /// stays hidden and the camera animates to a flat, north-up view at the same zoom.
        /// </summary>
        private void HandleTrackingStatus()
        {
            if ((_mapHelper == null) || (!_mapHelper.IsMapReady))
            {
                return;
            }

            if (_IsTrackingEnabled)
            {
                RefreshCamera(true);
                _mapHelper.SetEnabledStatusOnGesturesAndControls(false);
            }
            else
            {
                _mapHelper.SetEnabledStatusOnGesturesAndControls(true);
                _mapHelper.IsMyLocationButtonEnabled = false;
                RunOnUiThread(() =>
                {
                    if (_currentPosition != null)
                    {
                        _mapHelper.MoveCamera(_currentPosition, 0, _trackingZoom, 0, true);
                    }
                });
            }
        }

        /// <summary>
        /// Does not rebuild the menu; OnOptionsItemSelected calls InvalidateOptionsMenu after it.
        /// </summary>
        private void ToggleTracking()
        {
            _IsTrackingEnabled = !_IsTrackingEnabled;
            HandleTrackingStatus();
        }

        #endregion
    }
}
