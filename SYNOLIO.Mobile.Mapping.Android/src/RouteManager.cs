/*
 * Draws routes on a Google map and can simulate travel along them. AddRoute colours a route and
 * places its waypoint markers. On a background thread it then either joins the waypoints with
 * straight lines (flying mode) or requests road directions in chunks of waypoints and draws each
 * returned path as a polyline. Each route's polylines live in a RouteMapping entry guarded by
 * _routesLock, and map changes are posted to the UI thread with RunOnUiThread. UpdatePath redraws
 * a route from a given coordinate using the last directions object. SimulateRoute walks the drawn
 * points on its own thread and emits synthetic locations, steered by status flags in a second list
 * guarded by _routeSimsLock.
 */
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Locations;
using Android.Views;
using Android.Widget;
using SYNOLIO.GPSMatching;
using SYNOLIO.Mobile.Entity.Mapping;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using GoogleMaps = Android.Gms.Maps.GoogleMap;

namespace SYNOLIO.Mobile.Mapping.Android
{
    using Location = global::Android.Locations.Location;
    internal class RouteManager : IDisposable
    {
        /// <summary>
        /// Degrees added to latitude and longitude per tick at normal speed, scaled by the unit
        /// direction vector. At 30 ticks per second that is 0.00015 degrees per second.
        /// </summary>
        private const double ROUTE_SIM_SPEED_ADJUSTMENT = 0.000005;

        /// <summary>
        /// Metres from any waypoint below which the simulation slows down. The stored distances are
        /// kilometres times 1000.
        /// </summary>
        private const double ROUTE_SIM_WAYPOINT_SLOWDOWN_DISTANCE_THRESHOLD = 10;

        /// <summary>
        /// Step multiplier used near a waypoint: 15% of the normal step.
        /// </summary>
        private const double ROUTE_SIM_WAYPOINT_SLOWDOWN_SPEED_ADJUSTMENT = 0.15;

        /// <summary>
        /// Simulation ticks per second. The thread sleeps 1000 / 30 = 33 ms per tick (integer
        /// division).
        /// </summary>
        private const int ROUTE_SIM_UPDATE_FREQUENCY = 30;

        /// <summary>
        /// Maximum location callbacks per second, so the callbacks are at least about 66.7 ms
        /// apart.
        /// </summary>
        private const int ROUTE_SIM_CALLBACK_FREQUENCY = 15;

        /// <summary>
        /// Pause after each directions request for a segment.
        /// </summary>
        private const int SEGMENT_REQUEST_DELAY_MS = 500;

        /// <summary>
        /// Gap length, in pixels, between dots of a dotted polyline.
        /// </summary>
        private const float DOTTED_GAP = 5f;

        /// <summary>
        /// Provider name placed on every simulated Location.
        /// </summary>
        private const string ROUTE_SIMULATION_LOCATION_PROVIDER = "SIMULATION";

        /// <summary>
        /// Static, so every RouteManager instance shares this lock for route mappings and their
        /// polylines.
        /// </summary>
        private static object _routesLock = new object();

        /// <summary>
        /// Static like _routesLock; guards _routeSimulations across all instances.
        /// </summary>
        private static object _routeSimsLock = new object();

        private readonly GoogleMaps _map;

        private readonly Activity _context;

        /// <summary>
        /// One entry per tracked route. Lookups compare Route objects with ==.
        /// </summary>
        private readonly IList<RouteMapping> _routeMappings = new List<RouteMapping>();

        /// <summary>
        /// Directions result from the latest segment request, shared by all routes. AddRoute clears
        /// it before each segment. UpdatePath reuses it and does nothing while it is null.
        /// </summary>
        private RootObject CurrentRootObject;

        /// <summary>
        /// Held while CurrentRootObject is cleared and a segment rendered, so concurrent AddRoute
        /// threads take turns on that shared field.
        /// </summary>
        private readonly object _segmentLock = new object();

        private readonly MarkerManager _markerManager;

        private readonly GoogleMapsWebService _webService;
        
        private readonly IList<RouteSimulation> _routeSimulations = new List<RouteSimulation>();

        /// <summary>
        /// Set by Dispose. The segment loop and RenderSegment check it, so segments not yet
        /// requested are skipped; lines already drawn stay.
        /// </summary>
        private bool _killRouteRendering;

        /// <summary>
        /// When true, every non-flying route requests road directions, whatever pathEnabled says.
        /// </summary>
        private readonly bool pathBetweenMapPointsEnabled;

        /// <summary>
        /// Maximum waypoints per directions request, counting the waypoint carried over from the
        /// previous segment.
        /// </summary>
        private readonly int _segmentMaxLength = 25;

        public RouteManager(GoogleMaps gmap, Activity context, MarkerManager markerManager, string apiKey, bool pathBetweenMapPointsEnabled)
        {
            _webService = new GoogleMapsWebService(apiKey);

            _map = gmap;
            _context = context;
            _markerManager = markerManager;

            this.pathBetweenMapPointsEnabled = pathBetweenMapPointsEnabled;
        }

        /// <summary>
        /// Marks every simulation Stopped; each simulation thread sees this on its next tick and
        /// exits.
        /// </summary>
        public void Dispose()
        {
            EndAllRouteSimulations();

            _killRouteRendering = true;
        }

        /// <summary>
        /// Returns at once and does the work on a background thread. The callback runs on that
        /// thread after all segment requests, and can run before the posted UI work has drawn the
        /// lines.
        /// </summary>
        public void AddRoute(Route route, Action callback, bool pathEnabled = false)
        {
            new Thread(() =>
            {
                route.RenderStatus = RouteRenderStatus.Rendering;
                                
                if(!route.IsOverrideColor)
                {
                    // Picks enum values 1 to N-1 in rotation, where N is the number of MapColor
                    // names, so value 0 is never chosen. With 5 names, route counts 0, 1, 2, 3, 4,
                    // 5 give 1, 2, 3, 4, 1, 2.
                    MapColor mapColor = (MapColor)(_routeMappings.Count % (Enum.GetNames(typeof(MapColor)).Length - 1) + 1);
                    route.Color = mapColor;
                }
                
                // AreaBoundary routes get no waypoint markers; Remove, Hide and Show skip the
                // marker work for them as well.
                if (route.MarkerMode != RouteMarkerMode.AreaBoundary)
                {
                    RenderWaypointMarkers(route);
                }

                // RenderRouteFlying creates its own mapping, so none is made here for flying
                // routes.
                if (route.Mode == RouteMode.Flying)
                {
                    // If the route mode is flying we just render the lines without requesting a path on road and we stop here 
                    RenderRouteFlying(route);
                }
                else
                {
                    // A route added again reuses its entry, so new polylines are appended to the
                    // ones it already has.
                    RouteMapping routeMapping = GetRouteMapping(route);

                    if (routeMapping == null)
                    {
                        routeMapping = new RouteMapping
                        {
                            Route = route
                        };

                        _routeMappings.Add(routeMapping);
                    }

                    // Without a path request, a non-flying route gets markers only, no polylines,
                    // and is marked Completed at once.
                    if (pathBetweenMapPointsEnabled || pathEnabled)
                    {
                        // Without a connection, the route is marked Error and untracked, while the
                        // markers placed above stay on the map.
                        if (_webService.IsConnectionAlive())
                        {
                            // Waypoints are sent in chunks. After each flush, the last waypoint
                            // becomes the start of the next chunk so the drawn paths join. With 60
                            // waypoints the chunks are 0–24, 24–48 and 48–59, and the last one is
                            // final. With no waypoints the loop never runs and RenderStatus is
                            // left as Rendering.
                            List<IMarker> segment = new List<IMarker>();

                            //We split the waypoints into group based on the SegmentMaxLength
                            for (int i = 0; i < route.Waypoints.Count && !_killRouteRendering; i++)
                            {
                                IMarker markerPoint = route.Waypoints[i];

                                segment.Add(markerPoint);

                                // Flush when the chunk is full or on the last waypoint; the final
                                // flag lets RenderSegment set Completed.
                                if (segment.Count == _segmentMaxLength || i == route.Waypoints.Count - 1)
                                {
                                    lock (_segmentLock)
                                    {
                                        // Cleared so RenderSegment fetches directions for this
                                        // chunk instead of reusing the previous one.
                                        CurrentRootObject = null;
                                        RenderSegment(segment, route, i == route.Waypoints.Count - 1, routeMapping);
                                    }

                                    // If google routes api is reaching the rate limit we lower further requests by 0.5 second
                                    Thread.Sleep(SEGMENT_REQUEST_DELAY_MS);
                                    segment.Clear();

                                    segment.Add(markerPoint);
                                }
                            }
                        }
                        else
                        {
                            route.RenderStatus = RouteRenderStatus.Error;

                            _routeMappings.Remove(routeMapping);
                        }
                    }
                    else
                    {
                        route.RenderStatus = RouteRenderStatus.Completed;
                    }
                }

                // Runs on the background thread, also after the Error and Completed-without-path
                // branches.
                if (callback != null)
                {
                    callback();
                }
            })
            {
                // Background thread, so it does not keep the process alive.
                IsBackground = true
            }.Start();
        }

        public void AddRoute(Route route)
        {
            AddRoute(route, null);
        }

        public void ReplaceRoute(Route oldRoute, Route newRoute)
        {
            ReplaceRoute(oldRoute, newRoute, 0);
        }

        /// <summary>
        /// The new route is added first. When its AddRoute thread finishes, another thread waits
        /// delay ms and removes the old route on the UI thread, so both can be shown briefly. A
        /// null oldRoute just adds the new route.
        /// </summary>
        public void ReplaceRoute(Route oldRoute, Route newRoute, int delay)
        {
            if (oldRoute != null)
            {
                AddRoute(newRoute, () =>
                {
                    new Thread(() =>
                    {
                        Thread.Sleep(delay);

                        _context.RunOnUiThread(() =>
                        {
                            RemoveRoute(oldRoute);
                        });
                    })
                    {
                        IsBackground = true
                    }.Start();
                });
            }
            else
            {
                AddRoute(newRoute);
            }
        }

        /// <summary>
        /// Sets RenderStatus to Empty even if the route is untracked. Removing the mapping makes
        /// later RenderSegment posts for it discard their lines, through the check in
        /// RenderSegment. The Polyline calls here belong on the UI thread, which is where
        /// ReplaceRoute invokes it.
        /// </summary>
        public void RemoveRoute(Route route)
        {
            lock (_routesLock)
            {
                route.RenderStatus = RouteRenderStatus.Empty;

                RouteMapping routeMapping = GetRouteMapping(route);
                if (routeMapping != null)
                {
                    foreach (Polyline line in routeMapping.Polylines)
                    {
                        line.Remove();
                        line.Dispose();
                    }

                    routeMapping.Polylines.Clear();

                    if (route.MarkerMode != RouteMarkerMode.AreaBoundary)
                    {
                        foreach (IMarker wayPoint in routeMapping.Route.Waypoints)
                        {
                            _markerManager.RemoveMarker(wayPoint);
                        }
                    }

                    _routeMappings.Remove(routeMapping);
                }
            }
        }

        /// <summary>
        /// Only changes visibility; the mapping and polylines are kept for ShowRoute.
        /// </summary>
        public void HideRoute(Route route)
        {
            lock (_routesLock)
            {
                RouteMapping routeMapping = GetRouteMapping(route);
                if (routeMapping != null)
                {
                    foreach (Polyline line in routeMapping.Polylines)
                    {
                        line.Visible = false;
                    }

                    if (route.MarkerMode != RouteMarkerMode.AreaBoundary)
                    {
                        foreach (IMarker wayPoint in routeMapping.Route.Waypoints)
                        {
                            _markerManager.HideMarker(wayPoint);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reverses HideRoute for every polyline and, unless AreaBoundary, every waypoint marker.
        /// </summary>
        public void ShowRoute(Route route)
        {
            lock (_routesLock)
            {
                RouteMapping routeMapping = GetRouteMapping(route);
                if (routeMapping != null)
                {
                    foreach (Polyline line in routeMapping.Polylines)
                    {
                        line.Visible = true;
                    }

                    if (route.MarkerMode != RouteMarkerMode.AreaBoundary)
                    {
                        foreach (IMarker wayPoint in routeMapping.Route.Waypoints)
                        {
                            _markerManager.ShowMarker(wayPoint);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Edits each waypoint's MarkerOptions in place, using the colour AddRoute already set,
        /// then adds the markers on the UI thread. Detailed mode gives numbered static-colour icons
        /// with 1-based text ("1", "2", ...); other modes use the generic waypoint icon.
        /// </summary>
        private void RenderWaypointMarkers(Route route)
        {
            List<IMarker> newMarkers = new List<IMarker>();

            for (int i = 0; i < route.Waypoints.Count; i++)
            {
                IMarker item = route.Waypoints[i];
                
                item.MarkerOptions.Color = route.Color;

                if (route.MarkerMode == RouteMarkerMode.Detailed)
                {
                    item.MarkerOptions.IconType = MarkerIconType.StaticColor;
                    item.MarkerOptions.IconText = $"{i + 1}";
                }
                else
                {
                    item.MarkerOptions.IconType = MarkerIconType.MapIcon;
                    item.MarkerOptions.Icon = MarkerIcon.WaypointMarker;
                }

                newMarkers.Add(item);
            }

            _context.RunOnUiThread(() =>
            {
                newMarkers.ForEach(newMarker =>
                {
                    _markerManager.AddMarker(newMarker);
                });
            });
        }

        /// <summary>
        /// On a background thread, computes a path from currentCoordinate using the shared
        /// CurrentRootObject and replaces all of the route's polylines with one line. The lines are
        /// left alone when there is no directions object yet, the route is untracked, or no points
        /// come back.
        /// </summary>
        public void UpdatePath(GPSCoordinate currentCoordinate, Route route)
        {
            new Thread(() =>
            {
                if (CurrentRootObject == null)
                {
                    return;
                }

                RouteMapping routeMapping = GetRouteMapping(route);
                if (routeMapping == null)
                {
                    return;
                }

                lock (_routesLock)
                {
                    IList<LatLng> pathPoints = _webService.GetDirectionsPoints(currentCoordinate, CurrentRootObject, route.PolylineAccuracy);

                    if (pathPoints.Count() > 0)
                    {
                        _context.RunOnUiThread(() =>
                        {
                            // Skips drawing when the map's Java object has been released (Handle
                            // is zero).
                            if (_map != null && _map.Handle != IntPtr.Zero)
                            {
                                foreach (Polyline line in routeMapping.Polylines)
                                {
                                    line.Remove();
                                    line.Dispose();
                                }

                                routeMapping.Polylines.Clear();

                                global::Android.Graphics.Color lineColor = ColorHelper.GetAndroidColor(route.Color);
                            
                                PolylineOptions lineOptions = RenderLine(route, lineColor);

                                foreach (LatLng point in pathPoints)
                                {
                                    lineOptions.Add(point);
                                }

                                Polyline newLine = _map.AddPolyline(lineOptions);
                                routeMapping.Polylines.Add(newLine);
                            }
                        });
                    }
                }             
            })
            {
                IsBackground = true
            }.Start();
        }

        /// <summary>
        /// Width and colour come from the route. Dotted style rebuilds the options with a
        /// dot-and-gap pattern; any other style gives a solid line.
        /// </summary>
        private PolylineOptions RenderLine(Route route, global::Android.Graphics.Color color)
        {
            var lineOptions = new PolylineOptions()
                .InvokeWidth(route.LineWidth)
                .InvokeColor((int)color);

            if (route.PolylineStyle == RoutePolylineStyle.Dotted)
            {
                IList<PatternItem> pattern = new List<PatternItem>();
                var dot = new Dot();
                var gap = new Gap(DOTTED_GAP);
                pattern = new List<PatternItem> { dot, gap };

                lineOptions = new PolylineOptions().InvokeWidth(route.LineWidth).InvokeColor((int)color).InvokePattern(pattern);
            }

            return lineOptions;
        }

        /// <summary>
        /// Converts the chunk to LatLng, fetches directions only when CurrentRootObject is null
        /// (AddRoute clears it first), and takes the path from the chunk's first waypoint. The
        /// points become one new polyline, drawn on the UI thread. The chunk is never empty,
        /// because a waypoint is added before each flush.
        /// </summary>
        private void RenderSegment(IList<IMarker> segment, Route route, bool isFinalSegment, RouteMapping routeMapping)
        {
            if (!_killRouteRendering)
            {
                List<LatLng> markerPoints = new List<LatLng>();
                foreach (IMarker item in segment)
                {
                    markerPoints.Add(new LatLng(item.MapCoordinate.Lat, item.MapCoordinate.Lng));
                }

                GPSCoordinate origin = new GPSCoordinate(markerPoints[0].Latitude, markerPoints[0].Longitude); 

                if (CurrentRootObject==null) 
                {                    
                    CurrentRootObject = _webService.GetDirectionsObject(markerPoints, route.Mode);
                }

                IList<LatLng> pathPoints = _webService.GetDirectionsPoints(origin, CurrentRootObject, route.PolylineAccuracy);

                if (pathPoints.Count() > 0 )
                {
                    _context.RunOnUiThread(() =>
                    {
                        if (_map != null && _map.Handle != IntPtr.Zero)
                        {
                            global::Android.Graphics.Color lineColor = ColorHelper.GetAndroidColor(route.Color);

                            PolylineOptions lineOptions = RenderLine(route, lineColor);

                            foreach (LatLng point in pathPoints)
                            {
                                lineOptions.Add(point);
                            }

                            lock (_routesLock)
                            {
                                // If the route was removed while the request ran, the line is
                                // dropped. The early return also leaves the Empty status set by
                                // RemoveRoute in place.
                                if (GetRouteMapping(route) != routeMapping)
                                {
                                    return;
                                }

                                Polyline newLine = _map.AddPolyline(lineOptions);
                                routeMapping.Polylines.Add(newLine);
                            }

                            // Completed is set only after the final chunk's line is drawn on the
                            // UI thread.
                            if (isFinalSegment)
                            {
                                route.RenderStatus = RouteRenderStatus.Completed;                                
                            }
                            
                        }
                    });
                }
                else
                 {
                    // An empty path still completes the route when it is the final chunk, so the
                    // status does not stay Rendering.
                    if (isFinalSegment)
                    {
                        route.RenderStatus = RouteRenderStatus.Completed;
                    }
                }
            }
        }

        //draw straight lines instead for flying routes
        private void RenderRouteFlying(Route route)
        {
            lock (_routesLock)
            {
                RouteMapping routeMapping = GetRouteMapping(route);
                if (routeMapping == null)
                {
                    routeMapping = new RouteMapping
                    {
                        Route = route
                    };

                    _routeMappings.Add(routeMapping);
                }
            }

            _context.RunOnUiThread(() =>
            {
                global::Android.Graphics.Color lineColor = ColorHelper.GetAndroidColor(route.Color);

                PolylineOptions lineOptions = RenderLine(route, lineColor);
                
                foreach (IMarker waypoint in route.Waypoints)
                {
                    lineOptions.Add(new LatLng(waypoint.MapCoordinate.Lat, waypoint.MapCoordinate.Lng));
                }

                lock (_routesLock)
                {
                    Polyline newLine = _map.AddPolyline(lineOptions);

                    // Looked up again inside the lock, so the line is attached only if the route
                    // is still tracked.
                    RouteMapping rm = GetRouteMapping(route);
                    if (rm != null)
                    {
                        rm.Polylines.Add(newLine);
                    }
                }

                route.RenderStatus = RouteRenderStatus.Completed;
            });
        }

        /// <summary>
        /// Linear search that returns the first entry whose Route matches, or null.
        /// </summary>
        private RouteMapping GetRouteMapping(Route route)
        {
            lock (_routesLock)
            {
                foreach (RouteMapping item in _routeMappings)
                {
                    if (item.Route == route)
                    {
                        return item;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Builds a new list under the lock; later changes to the mappings do not alter it.
        /// </summary>
        public IList<Polyline> GetPolylines()
        {
            List<Polyline> lines = new List<Polyline>();

            lock (_routesLock)
            {
                foreach (RouteMapping item in _routeMappings)
                {
                    lines.AddRange(item.Polylines);
                }
            }

            return lines;
        }

        /// <summary>
        /// Like GetPolylines, returns a new list of the tracked routes built under the lock.
        /// </summary>
        public IList<Route> GetRoutes()
        {
            IList<Route> routes = new List<Route>();

            lock (_routesLock)
            {
                foreach (RouteMapping item in _routeMappings)
                {
                    routes.Add(item.Route);
                }
            }

            return routes;
        }

        /// <summary>
        /// Returns false when the route is untracked or already has a simulation that is not
        /// Stopped; a Paused one counts as running. A Stopped entry not yet removed allows a
        /// restart, and AddRouteSimulation then sets it back to Running.
        /// </summary>
        public bool SimulateRoute(Route route, RouteSimulationSpeed speed, bool slowNearWaypoints, Action<Location> locationCallback, Action endedCallback)
        {
            bool success = false;

            RouteMapping routeMapping = GetRouteMapping(route);
            bool simRunning = IsRouteSimulationRunning(route);

            if (routeMapping != null && !simRunning)
            {
                success = true;

                RunRouteSimulationThread(route, speed, slowNearWaypoints, locationCallback, endedCallback);
            }

            return success;
        }

        /// <summary>
        /// Registers a Running entry, then collects the points of all the route's polylines in
        /// order. Chunks share endpoints, so repeated adjacent points produce zero-length legs,
        /// which the arrival check passes at once. With no polylines the waypoint coordinates are
        /// used instead. A thread starts only with at least two points.
        /// </summary>
        private void RunRouteSimulationThread(Route route, RouteSimulationSpeed speed, bool slowNearWaypoints, Action<Location> locationCallback, Action endedCallback)
        {
            AddRouteSimulation(route, RouteSimStatus.Running);

            List<LatLng> points = new List<LatLng>();
            RouteMapping routeMapping = GetRouteMapping(route);

            foreach (Polyline line in routeMapping.Polylines)
            {
                foreach (LatLng point in line.Points)
                {
                    points.Add(point);
                }
            }

            List<RouteSimulationWaypointDistance> waypointDistances = new List<RouteSimulationWaypointDistance>();

            foreach (IMarker item in route.Waypoints)
            {
                waypointDistances.Add(new RouteSimulationWaypointDistance
                {
                    Waypoint = item
                });
            }

            if (points.Count == 0)
            {
                foreach (IMarker waypoint in route.Waypoints) 
                {
                    points.Add(new LatLng(waypoint.MapCoordinate.Lat, waypoint.MapCoordinate.Lng));
                }
            }

            if (points.Count >= 2)
            {
                new Thread(() =>
                {
                    int previousDestinationIndex = 0;
                    int currentDestinationIndex = 1;

                    DateTime lastCallbackExecutionTime = DateTime.MinValue;
                    DateTime lastNearestWaypointDistanceExecutionTime = DateTime.MinValue;
                    DateTime lastSpeedCalculationExecutionTime = DateTime.MinValue;
                    GPSCoordinate lastSpeedCalculationLocation = null;
                    double metresPerSecond = 0;

                    GPSCoordinate simCurrentLoc = new GPSCoordinate(points[previousDestinationIndex].Latitude, points[previousDestinationIndex].Longitude);

                    // The loop ends when the last point is reached. With 3 points: prev 0, cur 1,
                    // then prev 1, cur 2, then prev 2 with cur held at 2, so prev equals cur and
                    // it exits.
                    while (previousDestinationIndex != currentDestinationIndex)
                    {
                        RouteSimulation routeSimEntry = GetRouteSimulationEntry(route);

                        if (routeMapping != null && routeSimEntry != null && routeSimEntry.Status != RouteSimStatus.Stopped)
                        {
                            if (previousDestinationIndex < points.Count && currentDestinationIndex < points.Count)
                            {
                                // When Paused, movement is skipped but the thread still sleeps
                                // each tick, idling at 30 Hz until resumed or stopped.
                                if (routeSimEntry.Status == RouteSimStatus.Running)
                                {
                                    LatLng destinationLocation = points[currentDestinationIndex];

                                    double latNorth = destinationLocation.Latitude - simCurrentLoc.Lat;
                                    double lonEast = destinationLocation.Longitude - simCurrentLoc.Lng;

                                    if (latNorth != 0 || lonEast != 0)
                                    {
                                        // Unit direction in raw degree space, treating latitude
                                        // and longitude as flat. The step is 0.000005 × speed
                                        // multiplier × slowness degrees; Fast near a waypoint
                                        // gives 0.000005 × 2 × 0.15 = 0.0000015.
                                        double mag = Math.Sqrt(latNorth * latNorth + lonEast * lonEast);

                                        double directionNorth = latNorth / mag;
                                        double directionEast = lonEast / mag;

                                        double speedMultiplier = 1;

                                        switch (speed)
                                        {
                                            case RouteSimulationSpeed.Slow:
                                                speedMultiplier = 0.5;
                                                break;
                                            case RouteSimulationSpeed.Fast:
                                                speedMultiplier = 2;
                                                break;
                                        }

                                        double slowness = 1;

                                        if (slowNearWaypoints)
                                        {
                                            // Unmeasured waypoints and waypoints with invalid
                                            // coordinates have a null Distance, and null <= 10 is
                                            // false, so they never trigger the slowdown. Distances
                                            // refresh at most once a second, so the slowdown can
                                            // lag by up to a second.
                                            if (waypointDistances.Any(x => x.Distance <= ROUTE_SIM_WAYPOINT_SLOWDOWN_DISTANCE_THRESHOLD))
                                            {
                                                slowness = ROUTE_SIM_WAYPOINT_SLOWDOWN_SPEED_ADJUSTMENT;
                                            }
                                        }

                                        simCurrentLoc.Lat += directionNorth * ROUTE_SIM_SPEED_ADJUSTMENT * speedMultiplier * slowness;
                                        simCurrentLoc.Lng += directionEast * ROUTE_SIM_SPEED_ADJUSTMENT * speedMultiplier * slowness;

                                        // Every 0.5 seconds we recalculate the speed
                                        double bearing = GPSMaths.Bearing(simCurrentLoc, new GPSCoordinate(destinationLocation.Latitude, destinationLocation.Longitude));

                                        // Speed is resampled at most every 0.5 s as distance moved
                                        // divided by elapsed seconds, converted from km to m. For
                                        // example, 0.0042 km in 0.6 s gives 7 m/s. The first
                                        // sample only records a location, so Speed stays 0 until
                                        // the second.
                                        if (lastSpeedCalculationExecutionTime < DateTime.UtcNow.AddSeconds(-0.5))
                                        {
                                            //Work out speed in m/s. (Distance in KM / time) x 1000
                                            if (lastSpeedCalculationLocation != null)
                                            {
                                                metresPerSecond = (GPSMaths.DistanceInKM(lastSpeedCalculationLocation, simCurrentLoc) / (DateTime.UtcNow - lastSpeedCalculationExecutionTime).TotalSeconds) * 1000;
                                            }

                                            lastSpeedCalculationLocation = new GPSCoordinate(simCurrentLoc.Lat, simCurrentLoc.Lng);
                                            lastSpeedCalculationExecutionTime = DateTime.UtcNow;
                                        }
                                        
                                        // The callback runs on the simulation thread, not the UI
                                        // thread, and fires at most once per 66.7 ms.
                                        if (locationCallback != null)
                                        {
                                            // Updates to registered location callbacks runs 15 times per second
                                            if (lastCallbackExecutionTime < DateTime.UtcNow.AddMilliseconds(-1000.0 / ROUTE_SIM_CALLBACK_FREQUENCY))
                                            {
                                                lastCallbackExecutionTime = DateTime.UtcNow;

                                                locationCallback(new Location(ROUTE_SIMULATION_LOCATION_PROVIDER)
                                                {
                                                    Latitude = simCurrentLoc.Lat,
                                                    Longitude = simCurrentLoc.Lng,
                                                    Bearing = (float)bearing,
                                                    Speed = (float)metresPerSecond
                                                });
                                            }
                                        }
                                    }

                                    // A normal step of 0.000005 degrees of latitude is about 0.56
                                    // m, smaller than the 1.5 m arrival window, so a point is
                                    // caught before the position overshoots much. On arrival the
                                    // position snaps to the point.
                                    double distanceKM = GPSMaths.DistanceInKM(simCurrentLoc, new GPSCoordinate(destinationLocation.Latitude, destinationLocation.Longitude));

                                    if ((latNorth == 0 && lonEast == 0) || distanceKM <= 0.0015) // distanceKM is in kilometres (0.0015 = 1.5m)
                                    {
                                        simCurrentLoc.Lat = destinationLocation.Latitude;
                                        simCurrentLoc.Lng = destinationLocation.Longitude;

                                        previousDestinationIndex = currentDestinationIndex;

                                        // At the last point cur is not advanced, so prev equals
                                        // cur and the loop condition ends the run.
                                        if (currentDestinationIndex < points.Count - 1)
                                        {
                                            currentDestinationIndex++;
                                        }
                                    }

                                    //Work out the distance to all the way points for slow down
                                    if (slowNearWaypoints && lastNearestWaypointDistanceExecutionTime < DateTime.UtcNow.AddSeconds(-1))
                                    {
                                        lastNearestWaypointDistanceExecutionTime = DateTime.UtcNow;

                                        foreach (RouteSimulationWaypointDistance waypointDistance in waypointDistances)
                                        {
                                            // Waypoints with null or invalid coordinates are
                                            // skipped, and their Distance stays as it was.
                                            if (waypointDistance.Waypoint.MapCoordinate != null && CoordinateHelper.ValidateCoordinate(waypointDistance.Waypoint.MapCoordinate.Lat, waypointDistance.Waypoint.MapCoordinate.Lng))
                                            {
                                                waypointDistance.Distance = GPSMaths.DistanceInKM(simCurrentLoc, waypointDistance.Waypoint.MapCoordinate) * 1000;
                                            }
                                        }
                                    }
                                }

                                // We skip when simulation is paused
                                Thread.Sleep(1000 / ROUTE_SIM_UPDATE_FREQUENCY);
                            }
                            else
                            {
                                // Leaves the loop if either index is out of range.
                                RemoveRouteSimulation(route);

                                break;
                            }
                        }
                        else
                        {
                            // Leaves the loop when the route is untracked, or when its entry is
                            // missing or Stopped through EndRouteSimulation or Dispose.
                            RemoveRouteSimulation(route);

                            break;
                        }
                    }

                    // The toast and endedCallback run in every case: on normal completion, on
                    // stop, and on a missing entry. The simulation entry is removed in every case.
                    RemoveRouteSimulation(route);

                    // The toast is posted to the UI thread; endedCallback runs on the simulation
                    // thread.
                    _context.RunOnUiThread(() =>
                    {
                        Toast.MakeText(this._context, "Route simulation has stopped", ToastLength.Long).Show();
                    });

                    if (endedCallback != null)
                    {
                        endedCallback();
                    }
                })
                {
                    IsBackground = true
                }.Start();
            }
        }

        /// <summary>
        /// Only flips the status; the thread keeps sleeping each tick without moving.
        /// </summary>
        public void PauseRouteSimulation(Route route)
        {
            RouteSimulation simulation = GetRouteSimulationEntry(route);

            if (simulation != null)
            {
                simulation.Status = RouteSimStatus.Paused;
            }
        }

        /// <summary>
        /// Has no effect once the thread has removed the entry after a stop.
        /// </summary>
        public void ResumeRouteSimulation(Route route)
        {
            RouteSimulation simulation = GetRouteSimulationEntry(route);

            if (simulation != null)
            {
                simulation.Status = RouteSimStatus.Running;
            }
        }

        /// <summary>
        /// The thread notices within about one tick (33 ms) and removes the entry itself.
        /// </summary>
        public void EndRouteSimulation(Route route)
        {
            RouteSimulation simulation = GetRouteSimulationEntry(route);
            if (simulation != null)
            {
                simulation.Status = RouteSimStatus.Stopped;
            }
        }

        public void EndAllRouteSimulations()
        {
            lock (_routeSimsLock)
            {
                foreach (RouteSimulation simulation in _routeSimulations)
                {
                    simulation.Status = RouteSimStatus.Stopped;
                }
            }
        }

        /// <summary>
        /// Returns the first entry for the route, or null.
        /// </summary>
        private RouteSimulation GetRouteSimulationEntry(Route route)
        {
            lock (_routeSimsLock)
            {
                return _routeSimulations.FirstOrDefault(x => x.Route == route);
            }
        }

        /// <summary>
        /// Reuses an existing entry and resets its status, so a route never gets a second entry
        /// through this method.
        /// </summary>
        private void AddRouteSimulation(Route route, RouteSimStatus status)
        {
            RouteSimulation simulation = GetRouteSimulationEntry(route);

            if (simulation == null)
            {
                lock (_routeSimsLock)
                {
                    _routeSimulations.Add(new RouteSimulation
                    {
                        Route = route,
                        Status = status
                    });
                }
            }
            else
            {
                simulation.Status = status;
            }
        }

        /// <summary>
        /// Calls GetRouteSimulationEntry while already holding _routeSimsLock; C# locks are
        /// reentrant on the same thread, so this does not block.
        /// </summary>
        private void RemoveRouteSimulation(Route route)
        {
            lock (_routeSimsLock)
            {
                RouteSimulation simulation = GetRouteSimulationEntry(route);
                if (simulation != null)
                {
                    _routeSimulations.Remove(simulation);
                }
            }
        }

        /// <summary>
        /// Paused counts as running, so it blocks a new simulation of the same route.
        /// </summary>
        private bool IsRouteSimulationRunning(Route route)
        {
            RouteSimulation simulation = GetRouteSimulationEntry(route);

            return simulation != null && !(simulation.Status == RouteSimStatus.Stopped);
        }

        /// <summary>
        /// Polylines for one route: one per chunk after AddRoute, or a single line after
        /// UpdatePath.
        /// </summary>
        private class RouteMapping
        {
            public RouteMapping()
            {
                Polylines = new List<Polyline>();
            }

            public Route Route { get; set; }

            public IList<Polyline> Polylines { get; set; }
        }

        private class RouteSimulation
        {
            public Route Route { get; set; }

            public RouteSimStatus Status { get; set; }
        }

        /// <summary>
        /// Distance is in metres, null until measured.
        /// </summary>
        private class RouteSimulationWaypointDistance
        {
            public IMarker Waypoint { get; set; }

            public double? Distance { get; set; }
        }

    }
}
