using System.Collections.Generic;
using System;
using SYNOLIO.Mobile.Entity.Mapping;
using Android.App;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Locations;
using Android.Runtime;
using System.Linq;
using Android.Widget;
using IMarker = SYNOLIO.Mobile.Entity.Mapping.IMarker;
using Circle = SYNOLIO.Mobile.Entity.Mapping.Circle;

namespace SYNOLIO.Mobile.Mapping.Android
{
    using Location = global::Android.Locations.Location;
    /// <summary>
    /// Facade over one GoogleMap: forwards marker, circle, route and camera work to per-concern
    /// managers and re-raises their events to the screen. Registers itself as the map-loaded
    /// callback, so it must stay referenced until disposed.
    /// </summary>
    public class MapHelper : Java.Lang.Object, GoogleMap.IOnMapLoadedCallback
    {
        private readonly GoogleMap _map;
        private readonly Activity _context;
        private readonly MarkerManager _markerManager;
        private readonly CameraManager _cameraManager;
        private readonly RouteManager _routeManager;
        private readonly CircleManager _circleManager;
        private readonly string _apiKey;
        private readonly bool pathBetweenMapPointsEnabled;
        public bool IsMapReady { get ; set ; }
        public event EventHandler<IMarker> MarkerClick;
        public event EventHandler<IMarker> MarkerDragStart;
        public event EventHandler<IMarker> MarkerDragging;
        public event EventHandler<IMarker> MarkerDragEnd;

        public event EventHandler<GPSCoordinate> MapClick;

        private MapType _MapType;
        public MapType MapType
        {
            get { return _MapType; }
            set
            {
                // The field is stored even when the value falls to the default branch, so the
                // getter can then report a type the native map never got.
                _MapType = value;
                switch (value)
                {
                    case MapType.Normal:
                        _map.MapType = GoogleMap.MapTypeNormal;
                        break;
                    case MapType.Satellite:
                        _map.MapType = GoogleMap.MapTypeSatellite;
                        break;
                    case MapType.Hybrid:
                        _map.MapType = GoogleMap.MapTypeHybrid;
                        break;
                    case MapType.Terrain:
                        _map.MapType = GoogleMap.MapTypeTerrain;
                        break;
                    case MapType.None:
                        _map.MapType = GoogleMap.MapTypeNone;
                        break;
                    default:
                        break;
                }
            }
        }

        private bool _IsTrafficEnabled;
        public bool IsTrafficEnabled
        {
            get => _IsTrafficEnabled;
            set
            {
                // Only writes to the native map on a change. Since the field starts false, setting
                // false first never reaches the map, so the map keeps whatever traffic state it
                // already had.
                if (_IsTrafficEnabled != value)
                {
                    _IsTrafficEnabled = value;
                    _map.TrafficEnabled = value;
                }
            }
        }

        private bool _IsBuildingsEnabled;
        public bool IsBuildingsEnabled
        {
            get => _IsBuildingsEnabled;
            set
            {
                _IsBuildingsEnabled = value;
                _map.BuildingsEnabled = value;
            }
        }

        private bool _IsIndoorEnabled;
        public bool IsIndoorEnabled
        {
            get => _IsIndoorEnabled;
            set
            {
                _IsIndoorEnabled = value;
                _map.SetIndoorEnabled(value);
            }
        }

        private bool _IsMyLocationButtonEnabled;
        public bool IsMyLocationButtonEnabled
        {
            get => _IsMyLocationButtonEnabled;
            set
            {
                // One flag drives both the blue-dot layer and its button; turning it on needs
                // location permission granted beforehand.
                _IsMyLocationButtonEnabled = value;
                _map.MyLocationEnabled = value;
                _map.UiSettings.MyLocationButtonEnabled = value;
            }
        }

        private bool _IsCompassButtonEnabled;
        public bool IsCompassButtonEnabled
        {
            get => _IsCompassButtonEnabled;
            set
            {
                _IsCompassButtonEnabled = value;
                _map.UiSettings.CompassEnabled = value;
            }
        }

        private bool _IsScrollGesturesEnabled;
        public bool IsScrollGesturesEnabled
        {
            get => _IsScrollGesturesEnabled;
            set
            {
                _IsScrollGesturesEnabled = value;
                _map.UiSettings.ScrollGesturesEnabled = value;
            }
        }

        private bool _IsTiltGesturesEnabled;
        public bool IsTiltGesturesEnabled
        {
            get => _IsTiltGesturesEnabled;
            set
            {
                _IsTiltGesturesEnabled = value;
                _map.UiSettings.TiltGesturesEnabled = value;
            }
        }

        private bool _IsRotateGesturesEnabled;
        public bool IsRotateGesturesEnabled
        {
            get => _IsRotateGesturesEnabled;
            set
            {
                _IsRotateGesturesEnabled = value;
                _map.UiSettings.RotateGesturesEnabled = value;
            }
        }

        private bool _IsZoomControlsEnabled;
        public bool IsZoomControlsEnabled
        {
            get => _IsZoomControlsEnabled;
            set
            {
                _IsZoomControlsEnabled = value;
                _map.UiSettings.ZoomControlsEnabled = value;
            }
        }

        private bool _IsZoomGesturesEnabled;
        public bool IsZoomGesturesEnabled
        {
            get => _IsZoomGesturesEnabled;
            set
            {
                _IsZoomGesturesEnabled = value;
                _map.UiSettings.ZoomGesturesEnabled = value;
            }
        }

        private bool _IsMapToolbarEnabled;
        public bool IsMapToolbarEnabled
        {
            get => _IsMapToolbarEnabled;
            set
            {
                if (_IsMapToolbarEnabled != value)
                {
                    _IsMapToolbarEnabled = value;
                    _map.UiSettings.MapToolbarEnabled = value;
                }
            }
        }

        public int CameraPadding { get; set; }

        /// <summary>
        /// These zoom limits and camera values are read live from the native map on every access,
        /// not cached.
        /// </summary>
        public float MinimumZoomLevel
        {
            get { return _map.MinZoomLevel; }
        }

        public float MaximumZoomLevel
        {
            get { return _map.MaxZoomLevel; }
        }

        public float CameraZoom
        {
            get => _map.CameraPosition.Zoom;
        }

        public float CameraBearing
        {
            get => _map.CameraPosition.Bearing;
        }

        public float CameraTilt
        {
            get => _map.CameraPosition.Tilt;
        }

        public event Action MapLoaded;
        public event Action CameraChanged;

        public MapHelper(GoogleMap gmap, Activity context, string apiKey,bool pathBetweenMapPointsEnabled)
        {
            // A null or empty key fails fast here, before any manager or map listener is set up,
            // so a half-built helper is never left attached to the map.
            if (string.IsNullOrEmpty(apiKey))
            {
                throw new ArgumentException("Google Maps Directions API key must be provided");
            }

            this.pathBetweenMapPointsEnabled=pathBetweenMapPointsEnabled;
            _apiKey = apiKey;
            _map = gmap;
            _context = context;
            // These assignments go through the property setters, so the native map is pushed into
            // a known state rather than keeping its own defaults. Indoor and buildings are turned
            // off; the toolbar is turned on.
            IsIndoorEnabled = false;
            IsBuildingsEnabled = false;
            // The toolbar setter only writes when the value changes and the backing field starts
            // false, so true is needed here to reach the native map; false would be skipped.
            IsMapToolbarEnabled = true;
            
            _markerManager = new MarkerManager(gmap, context);
            _circleManager = new CircleManager(gmap);
            _cameraManager = new CameraManager(gmap);
            // The route manager is handed the same marker manager, so route markers and plain
            // markers share one collection; GetMarkerCount and ZoomToAllMarkers include them.
            _routeManager = new RouteManager(gmap, context, _markerManager, apiKey,pathBetweenMapPointsEnabled);

            _markerManager.MarkerClick += OnMarkerClicked;
            _markerManager.MarkerDragStart += OnMarkerDragStart;
            _markerManager.MarkerDragging += OnMarkerDragging;
            _markerManager.MarkerDragEnd += OnMarkerDragEnd;
            _map.MapClick += OnMapClick;
            // OnMapLoaded sets IsMapReady; until it fires, IsMapReady stays false.
            _map.SetOnMapLoadedCallback(this);
            _map.CameraChange += OnCameraChange;
            // Default camera padding in pixels used by all ZoomTo* bounds fits, e.g. 100 keeps
            // fitted markers 100 px from each map edge.
            CameraPadding = 100;
        }

        /// <summary>
        /// Order matters here: managers are disposed and handlers detached before the map is
        /// stopped, cleared and disposed, so no manager touches a disposed GoogleMap. The route
        /// manager goes first because it was built holding the marker manager.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            _routeManager.Dispose();

            _markerManager.MarkerClick -= OnMarkerClicked;
            _markerManager.MarkerDragStart -= OnMarkerDragStart;
            _markerManager.MarkerDragging -= OnMarkerDragging;
            _markerManager.MarkerDragEnd -= OnMarkerDragEnd;
            _markerManager.Dispose();

            _circleManager.Dispose();

            _cameraManager.Dispose();

            _map.MapClick -= OnMapClick;
            _map.CameraChange -= OnCameraChange;
            // Passing null releases this object as the loaded callback; without it the native map
            // would keep a reference to a disposed wrapper.
            _map.SetOnMapLoadedCallback(null);

            _map.StopAnimation();
            _map.Clear();

            // UiSettings is a separate Java peer and is disposed on its own, before the map that
            // owns it.
            _map.UiSettings.Dispose();
            _map.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds a new web-service client on every call; each check is made independently with the
        /// same key.
        /// </summary>
        public bool IsConnectionAlive()
        {
            var webService = new GoogleMapsWebService(_apiKey);
            return webService.IsConnectionAlive();
        }

        public int GetMarkerCount()
        {
            return _markerManager.GetMarkers().Count;
        }

        //Should only be used when handling manual redraws on map
        public void InvalidateNativeMarkers()
        {
            _markerManager.InvalidateNativeMarkers();
        }

        #region GoogleMap.IOnMapLoadedCallback interface

        /// <summary>
        /// Runs once the map has finished rendering its first frame; this is the only place
        /// IsMapReady becomes true.
        /// </summary>
        public void OnMapLoaded()
        {
            IsMapReady = true;
            //Send the CallBack to User
            MapLoaded?.Invoke();
        }

        #endregion

        #region Map Events

        /// <summary>
        /// Converts the native LatLng to a GPSCoordinate so callers never handle Java map types;
        /// the sender passed through is the native map.
        /// </summary>
        void OnMapClick(object sender, GoogleMap.MapClickEventArgs args)
        {
            MapClick?.Invoke(sender, new GPSCoordinate(args.Point.Latitude, args.Point.Longitude));
        }

        void OnCameraChange(object sender, GoogleMap.CameraChangeEventArgs args)
        {
            CameraChanged?.Invoke();
        }

        #endregion

        #region Marker Events

        void OnMarkerClicked(object sender, IMarker marker)
        {
            MarkerClick?.Invoke(sender, marker);
        }

        void OnMarkerDragStart(object sender, IMarker marker)
        {
            MarkerDragStart?.Invoke(sender, marker);
        }

        void OnMarkerDragging(object sender, IMarker marker)
        {
            MarkerDragging?.Invoke(sender, marker);
        }

        void OnMarkerDragEnd(object sender, IMarker marker)
        {
            MarkerDragEnd?.Invoke(sender, marker);
        }

        #endregion

        #region Marker Functions

        /// <summary>
        /// Adds new marker object to the map
        /// </summary>
        /// <param name="markerInfo"></param>
        public void AddMarker(IMarker markerInfo)
        {
            _markerManager.AddMarker(markerInfo);
        }

        /// <summary>
        /// Removes IMarker and any representative Google.Maps.Marker
        /// </summary>
        /// <param name="markerInfo">
        /// 
        /// </param>
        public void RemoveMarker(IMarker markerInfo)
        {
            _markerManager.RemoveMarker(markerInfo);
        }

        /// <summary>
        /// Updates the properties of an existing markerInfo
		/// Synchronizes PropertyChanged Events between the 
		/// IMarker property and its linked Google.Maps.Marker
        /// </summary>
        /// <param name="markerInfo"></param>
        public void UpdateMarker(IMarker markerInfo)
        {
            _markerManager.UpdateMarker(markerInfo);
        }

        /// <summary>
        /// Hides a given marker from the map
        /// </summary>
        /// <param name="markerInfo"></param>
        public void HideMarker(IMarker markerInfo)
        {
            _markerManager.HideMarker(markerInfo);
        }

        /// <summary>
        /// Shows a given marker on the map
        /// </summary>
        /// <param name="markerInfo"></param>
        public void ShowMarker(IMarker markerInfo)
        {
            _markerManager.ShowMarker(markerInfo);
        }

        /// <summary>
        /// Displays a given IMarker's information window
        /// </summary>
        /// <param name="markerInfo"></param>
        public void ShowMarkerInfoWindow(IMarker markerInfo)
        {
            _markerManager.ShowInfoWindow(markerInfo);
        }

        /// <summary>
        /// Hides a given IMarker's information window
        /// </summary>
        /// <param name="markerInfo"></param>
        public void HideMarkerInfoWindow(IMarker markerInfo)
        {
            _markerManager.HideInfoWindow(markerInfo);
        }

        #endregion

        #region Route Functions

        public void UpdatePath(GPSCoordinate currentCoordinate, Route route)
        {
            _routeManager.UpdatePath(currentCoordinate, route);
        }

        /// <summary>
        /// Adds a new route to the map
        /// </summary>
        /// <param name="route"></param>
        public void AddRoute(Route route,bool pathEnabled=false)
        {
            _routeManager.AddRoute(route,null,pathEnabled);
        }

        /// <summary>
        /// Replaces an existing route with a new route
        /// </summary>
        /// <param name="oldRoute"></param>
        /// <param name="newRoute"></param>
        public void ReplaceRoute(Route oldRoute, Route newRoute)
        {
            _routeManager.ReplaceRoute(oldRoute, newRoute);
        }

        /// <summary>
        /// Replaces an existing route with a new route
        /// </summary>
        /// <param name="oldRoute"></param>
        /// <param name="newRoute"></param>
        public void ReplaceRoute(Route oldRoute, Route newRoute, int delay)
        {
            _routeManager.ReplaceRoute(oldRoute, newRoute, delay);
        }

        /// <summary>
        /// Removes an existing route from the map
        /// </summary>
        /// <param name="route"></param>
        public void RemoveRoute(Route route)
        {
            // Route removal is posted to the UI thread, so it can be called from a background
            // thread but finishes later; code right after this call may still see the route.
            _context.RunOnUiThread(() =>
            {
                _routeManager.RemoveRoute(route);
            });
        }

        /// <summary>
        /// Hides a given route from the map
        /// </summary>
        /// <param name="route"></param>
        public void HideRoute(Route route)
        {
            _routeManager.HideRoute(route);
        }

        /// <summary>
        /// Shows a given route on the map
        /// </summary>
        /// <param name="route"></param>
        public void ShowRoute(Route route)
        {
            _routeManager.ShowRoute(route);
        }

        /// <summary>
        /// Initiates route simulation for a given route
        /// </summary>
        /// <param name="route"></param>
        /// <param name="speed"></param>
        /// <param name="locationCallback">
        /// Callback for passing location information while simulation is executing
        /// </param>
        /// <param name="endedCallback">
        /// Callback to notify that simulation has ended
        /// </param>
        public bool SimulateRoute(Route route, RouteSimulationSpeed speed, bool slowNearWaypoints, Action<Location> locationCallback, Action endedCallback)
        {
            // Simulation needs a fully rendered route. Otherwise a toast is shown on the UI thread
            // and false is returned without starting anything.
            if (route.RenderStatus == RouteRenderStatus.Rendered)
            {
                return _routeManager.SimulateRoute(route, speed, slowNearWaypoints, locationCallback, endedCallback);
            }
            else
            {
                _context.RunOnUiThread(() =>
                    {
                        Toast.MakeText(_context, "Unable to simulate route until it has been fully rendered", ToastLength.Long).Show();
                    });
                return false;
            }
        }

        /// <summary>
        /// Terminates a Route Simulation for a given route
        /// </summary>
        /// <param name="route"></param>
        public void EndRouteSimulation(Route route)
        {
            _routeManager.EndRouteSimulation(route);
        }

        /// <summary>
        /// Terminates all in-progress route simulations
        /// </summary>
        public void EndAllRouteSimulations()
        {
            _routeManager.EndAllRouteSimulations();
        }

        /// <summary>
        /// Temporarily puts a route simulation on pause
        /// </summary>
        /// <param name="route"></param>
        public void PauseRouteSimulation(Route route)
        {
            _routeManager.PauseRouteSimulation(route);
        }

        /// <summary>
        /// Resumes a route simulation that has been paused
        /// </summary>
        /// <param name="route"></param>
        public void ResumeRouteSimulation(Route route)
        {
            _routeManager.ResumeRouteSimulation(route);
        }
        #endregion

        #region Circle Functions

        /// <summary>
        /// Adds a new circle to the map
        /// </summary>
        /// <param name="circle"></param>
        public void AddCircle(Circle circle)
        {
            _circleManager.AddCircle(circle);
        }

        /// <summary>
        /// Updates the properties of an existing Circle
        /// </summary>
        /// <param name="circle"></param>
        public void UpdateCircle(Circle circle)
        {
            _circleManager.UpdateCircle(circle);
        }

        /// <summary>
        /// Removes an existing circle from the map
        /// </summary>
        /// <param name="circle"></param>
        public void RemoveCircle(Circle circle)
        {
            _circleManager.RemoveCircle(circle);
        }

        /// <summary>
        /// Hides a given circle from the map
        /// </summary>
        /// <param name="circle"></param>
        public void HideCircle(Circle circle)
        {
            _circleManager.HideCircle(circle);
        }

        /// <summary>
        /// Shows a given circle on the map
        /// </summary>
        /// <param name="circle"></param>
        public void ShowCircle(Circle circle)
        {
            _circleManager.ShowCircle(circle);
        }

        #endregion

        #region Camera Functions

        /// <summary>
        /// Defines properties of the google map's camera position
        /// </summary>
        /// <param name="target">Desired map center GPSCoordinate</param>
        /// <param name="zoom">Desired map zoom level</param>
        /// <param name="bearing">Desired map bearing</param>
        /// <param name="tilt">Desired map tilt</param>
        public void SetCameraDefaults(GPSCoordinate target, float zoom, float bearing, float tilt)
        {
			// LatLng wraps a Java object, so it is disposed right after use to free the native
			// peer instead of waiting for the finalizer. The camera then jumps to the new defaults
			// without animating.
			using (var latLng = new LatLng(target.Lat,target.Lng))
			{ 
				_cameraManager.SetDefaults(latLng, zoom, bearing, tilt);
				_cameraManager.ZoomToDefaults(isAnimated: false);
			}
        }

        /// <summary>
        /// Centers the map on a given marker
        /// </summary>
        /// <param name="iMarker">IMarker to be centered</param>
        /// <param name="isAnimated">Whether or not transition will be animated</param>
        public void ZoomToMarker(IMarker iMarker, bool isAnimated = true)
        {
            ZoomToMarkers(new List<IMarker>() { iMarker }, isAnimated);
        }

        /// <summary>
        /// Ensures a list of markers is within the map's visual bounds
        /// </summary>
        /// <param name="iMarkers">List of markers to be contained within map's bounds</param>
        /// <param name="isAnimated">Whether or not transition will be animated</param>
        public void ZoomToMarkers(IList<IMarker> iMarkers, bool isAnimated = true)
        {
            // Only markers the manager knows about are used; if none of the given markers are
            // known, the camera stays still.
            var markers = _markerManager.GetMarkers(iMarkers);
            if (markers.Count > 0)
            {
                var positions = markers.Select(x => new LatLng(x.Position.Latitude, x.Position.Longitude)).ToList();
                // The LatLng peers are disposed in finally so they are freed even if the bounds
                // fit throws.
                try
                {
                    _cameraManager.ZoomToBounds(positions, CameraPadding, isAnimated);
                }
                finally
                {
                    positions.ForEach(p => p.Dispose());
                }
            }
        }

        /// <summary>
        /// Ensures all active markers are visible on map
        /// </summary>
        /// <param name="isAnimated">Whether or not transition will be animated</param>
        public void ZoomToAllMarkers(bool isAnimated)
        {
            var markers = _markerManager.GetMarkers();
            if (markers.Count > 0)
            {
                var positions = new List<LatLng>();
                positions.AddRange(markers.Select(x => new LatLng(x.Position.Latitude, x.Position.Longitude)).ToList());
                try
                {
                    _cameraManager.ZoomToBounds(positions, CameraPadding, isAnimated);
                }
                finally
                {
                    positions.ForEach(p => p.Dispose());
                }
            }
        }

        /// <summary>
        /// Zooms to default parameter set as center of camera view
        /// </summary>
        /// <param name="isAnimated"></param>
        public void ZoomToDefaults(bool isAnimated)
        {
            _cameraManager.ZoomToDefaults(isAnimated);
        }

        /// <summary>
        /// Ensures the vertex of all routes is within the map's visual bounds
        /// </summary>
        /// <param name="isAnimated"></param>
        public void ZoomToAllRoutes(bool isAnimated)
        {
            var routes = _routeManager.GetRoutes();
            // With no routes the camera stays still. Routes that have no waypoints add nothing to
            // the bounds.
            if(routes.Count > 0)
            {
                var positions = new List<LatLng>();
                foreach (var route in routes)
                {
                    foreach (var waypoint in route.Waypoints)
                    {
                        positions.Add(new LatLng(waypoint.MapCoordinate.Lat, waypoint.MapCoordinate.Lng));
                    }
                }
                try
                {
                    _cameraManager.ZoomToBounds(positions, CameraPadding, isAnimated);
                }
                finally
                {
                    positions.ForEach(p => p.Dispose());
                }
                
            }
        }

        /// <summary>
        /// Ensures all waypoints within a route are within the map's visual bounds
        /// </summary>
        /// <param name="route"></param>
        /// <param name="isAnimated"></param>
        public void ZoomToRoute(Route route, bool isAnimated = true)
        {
            // No emptiness check here, unlike the other ZoomTo* methods; a route with no waypoints
            // hands an empty list to the camera manager.
            var positions = new List<LatLng>();
            foreach (var waypoint in route.Waypoints)
            {
                positions.Add(new LatLng(waypoint.MapCoordinate.Lat, waypoint.MapCoordinate.Lng));
            }
            try
            {
                _cameraManager.ZoomToBounds(positions, CameraPadding, isAnimated);
            }
            finally
            {
                positions.ForEach(p => p.Dispose());
            }
        }

        /// <summary>
        /// Aligns the map's bearing to a given angle derived from a position with context to a given bearing
        /// </summary>
        /// <param name="fromPosition"></param>
        /// <param name="targetPosition"></param>
        /// <param name="zoomLevel"></param>
        /// <param name="tiltAngle"></param>
        /// <param name="isAnimated"></param>
        public void MoveCameraToFaceTarget(GPSCoordinate fromPosition, GPSCoordinate targetPosition, float zoomLevel, float tiltAngle, bool isAnimated)
        {
            // The camera is placed at fromPosition and turned to face targetPosition. The bearing
            // is a double, narrowed to float for the camera.
            var bearing = GPSMaths.Bearing(fromPosition, targetPosition);
            using (var position = new LatLng(fromPosition.Lat, fromPosition.Lng))
			{ 
				_cameraManager.SetCamera(position, zoomLevel, (float)bearing, tiltAngle, isAnimated);
			}
        }

        /// <summary>
        /// Directs the map to move its camera toward a desired bearing at a specified position
        /// </summary>
        /// <param name="targetPosition"></param>
        /// <param name="bearing"></param>
        /// <param name="zoomLevel"></param>
        /// <param name="tiltAngle"></param>
        /// <param name="isAnimated"></param>
        public void MoveCamera(GPSCoordinate targetPosition, float bearing, float zoomLevel, float tiltAngle, bool isAnimated)
        {
			using (var latLng = new LatLng(targetPosition.Lat, targetPosition.Lng))
			{ 
				_cameraManager.SetCamera(latLng, zoomLevel, bearing, tiltAngle, isAnimated);
			}
        }

        /// <summary>
        /// Applies one flag to all gestures and on-map controls. Traffic, toolbar, indoor and
        /// buildings are left as they are.
        /// </summary>
        public void SetEnabledStatusOnGesturesAndControls(bool isEnabled) 
        {
            IsRotateGesturesEnabled = isEnabled;
            IsScrollGesturesEnabled = isEnabled;
            IsTiltGesturesEnabled = isEnabled;
            IsZoomGesturesEnabled = isEnabled;
            IsZoomControlsEnabled = isEnabled;
            IsMyLocationButtonEnabled = isEnabled;
            IsCompassButtonEnabled = isEnabled;
        }

		#endregion

		/// <summary>
		/// Set the padding around the edges of the map, where no user interaction will occur.
		/// </summary>
		/// <param name="left"></param>
		/// <param name="top"></param>
		/// <param name="right"></param>
		/// <param name="bottom"></param>
		public void SetPadding(int left, int top, int right, int bottom) 
        {
            // Map padding moves the logo, controls and camera center inward; it is separate from
            // CameraPadding, which only affects bounds fits.
            _map.SetPadding(left, top, right, bottom);
        }

        public void RemoveAllCircles()
        {
            _circleManager.RemoveAll();
        }
    }
}
