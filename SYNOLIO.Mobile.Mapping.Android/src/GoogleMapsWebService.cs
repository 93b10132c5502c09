/*
 * Calls the Google Directions web service and turns its JSON reply into lists of map points.
 * GetDirectionsObject builds a request URL from the waypoints and travel mode and sends it with
 * the API key given to the constructor. It deserializes the reply into the RootObject family of
 * classes declared here and returns null on any failure. GetDirectionsPoints then takes such a
 * RootObject and, depending on the accuracy setting, uses DecodePolylinePoints on either the step
 * polylines near the current position or the route's overview polyline. IsConnectionAlive is a
 * separate probe that reports whether the service answers at all.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Android.Gms.Maps.Model;
using SYNOLIO.Mobile.Entity.Mapping;
using Newtonsoft.Json;
using System.Globalization;
using System.IO;
using SYNOLIO.GPSMatching;
using Route = SYNOLIO.Mobile.Entity.Mapping.Route;

namespace SYNOLIO.Mobile.Mapping.Android
{
    #region GoogleMapResponseJSONObject

    internal class Northeast
    {
        public double lat { get; set; }
        public double lng { get; set; }
    }

    internal class Southwest
    {
        public double lat { get; set; }
        public double lng { get; set; }
    }

    internal class Bounds
    {
        public Northeast northeast { get; set; }
        public Southwest southwest { get; set; }
    }

    internal class Distance
    {
        public string text { get; set; }
        public int value { get; set; }
    }

    internal class Duration
    {
        public string text { get; set; }
        public int value { get; set; }
    }

    internal class EndLocation
    {
        public double lat { get; set; }
        public double lng { get; set; }
    }

    internal class StartLocation
    {
        public double lat { get; set; }
        public double lng { get; set; }
    }

    internal class StepDistance
    {
        public string text { get; set; }
        public int value { get; set; }
    }

    internal class StepDuration
    {
        public string text { get; set; }
        public int value { get; set; }
    }

    internal class StepEndLocation
    {
        public double lat { get; set; }
        public double lng { get; set; }
    }

    internal class DirectionsPolyline
    {
        public string points { get; set; }
    }

    internal class StepStartLocation
    {
        public double lat { get; set; }
        public double lng { get; set; }
    }

    /// <summary>
    /// One step of a leg. Its polyline.points holds an encoded polyline that GetDirectionsPoints
    /// decodes when the step is near the current position.
    /// </summary>
    internal class Step
    {
        public StepDistance distance { get; set; }
        public StepDuration duration { get; set; }
        public StepEndLocation end_location { get; set; }
        public string html_instructions { get; set; }
        public DirectionsPolyline polyline { get; set; }
        public StepStartLocation start_location { get; set; }
        public string travel_mode { get; set; }
        public string maneuver { get; set; }
    }

    /// <summary>
    /// GetDirectionsPoints walks these steps in order, so their decoded points are appended in that
    /// order.
    /// </summary>
    internal class Leg
    {
        public Distance distance { get; set; }
        public Duration duration { get; set; }
        public string end_address { get; set; }
        public EndLocation end_location { get; set; }
        public string start_address { get; set; }
        public StartLocation start_location { get; set; }
        public List<Step> steps { get; set; }
        public List<object> via_waypoint { get; set; }
    }

    internal class OverviewPolyline
    {
        public string points { get; set; }
    }

    /// <summary>
    /// Only the first route in RootObject.routes is read. Its overview_polyline is the source of
    /// points for high accuracy and the fallback for low accuracy.
    /// </summary>
    internal class DirectionsRoute
    {
        public Bounds bounds { get; set; }
        public string copyrights { get; set; }
        public List<Leg> legs { get; set; }
        public OverviewPolyline overview_polyline { get; set; }
        public string summary { get; set; }
        public List<object> warnings { get; set; }
        public List<object> waypoint_order { get; set; }
    }

    /// <summary>
    /// Top-level reply. The status is deserialized, but GetDirectionsPoints only checks that routes
    /// is non-empty.
    /// </summary>
    internal class RootObject
    {
        public List<DirectionsRoute> routes { get; set; }
        public string status { get; set; }
    }

    #endregion

    internal class GoogleMapsWebService
    {
        private readonly string _apiKey;
        /// <summary>
        /// Limit compared against GPSMaths.DistanceInKM results when choosing which steps to decode
        /// at low accuracy.
        /// </summary>
        private const int ROUTE_STEP_MAX_DISTANCE = 10;

        public GoogleMapsWebService(string apiKey)
        {
            _apiKey = apiKey;
        }

        /// <summary>
        /// Sends a request to the directions endpoint and returns true when it answers with 200 OK.
        /// </summary>
        public bool IsConnectionAlive()
        {
            bool isAlive = false;
            string strUrl = string.Format("http://maps.googleapis.com/maps/api/directions/json?origin=Glasgow&mode=driving");
            try
            {
                var request = (HttpWebRequest) WebRequest.Create(strUrl);
                using (var response = (HttpWebResponse) request.GetResponse())
                {
                    isAlive = response.StatusCode == HttpStatusCode.OK;
                }
            }
            catch (WebException ex)
            {
                // A WebException that carries a 400 reply still counts as alive, because the
                // service answered. A failure with no HTTP response leaves false, and exceptions
                // other than WebException propagate.
                using (WebResponse response = ex.Response)
                {
                    if (response is HttpWebResponse httpResponse)
                    {
                        isAlive = httpResponse.StatusCode == HttpStatusCode.BadRequest;
                    }
                }
            }

            return isAlive;
        }

        /// <summary>
        /// Checks whether a point lies in the rectangle spanned by the step's start and end,
        /// ignoring the path between them.
        /// </summary>
        private bool IsLatLngInStepBounds(Step step, LatLng latLng)
        {
            LatLng latlngStart = new LatLng(step.start_location.lat, step.start_location.lng);
            LatLng latlngEnd = new LatLng(step.end_location.lat, step.end_location.lng);
            LatLngBounds bounds = new LatLngBounds.Builder().Include(latlngStart).Include(latlngEnd).Build();
            return bounds.Contains(latLng);
        }

        /// <summary>
        /// Gets list of IGeoPoints or routes points based on the currentCoordinate and root object - failing this, uses the root steps start and end locations.
        /// </summary>
        /// <returns>The directions points.</returns>
        public IList<LatLng> GetDirectionsPoints(GPSCoordinate currentCoordinate, Android.RootObject root,
            RoutePolylineAccuracy accuracy)
        {
            // With a null root or no routes, this empty list is returned unchanged.
            List<LatLng> points = new List<LatLng>();
            LatLng currentLatLng = new LatLng(currentCoordinate.Lat, currentCoordinate.Lng);
            if (root != null && root.routes.Count > 0)
            {
                //Get all route points included in current steps if RoutePolylineAccuracy set to Low
                if (accuracy == RoutePolylineAccuracy.Low)
                {
                    foreach (Android.Leg leg in root.routes[0].legs)
                    {
                        foreach (Step step in leg.steps)
                        {
                            //Only get points for this step
                            GPSCoordinate stepStart = new GPSCoordinate(step.start_location.lat,
                                step.start_location.lng);
                            GPSCoordinate stepEnd = new GPSCoordinate(step.end_location.lat, step.end_location.lng);

                            // A step is kept when its start or end is within 10 km of the current
                            // position, or when the position lies in the step's start-to-end
                            // rectangle. For example, 3 km to the start and 25 km to the end keeps
                            // the step. 12 km and 15 km, with the position outside the rectangle,
                            // drops it.
                            if (!(GPSMaths.DistanceInKM(currentCoordinate, stepStart) >
                                  ROUTE_STEP_MAX_DISTANCE &&
                                  GPSMaths.DistanceInKM(currentCoordinate, stepEnd) >
                                  ROUTE_STEP_MAX_DISTANCE) || IsLatLngInStepBounds(step, currentLatLng))
                            {
                                //Update those polylines in the current steps bounds
                                if (step.polyline != null && !string.IsNullOrEmpty(step.polyline.points))
                                {
                                    //Decode and add the points to the polylines list
                                    IList<LatLng> stepPoints = DecodePolylinePoints(step.polyline.points);
                                    // Points of kept steps are concatenated in leg and step order
                                    // without any deduplication.
                                    points.AddRange(stepPoints);
                                }
                            }
                        }
                    }
                }

                //Get overview polyline if accuracy set to high or if no points included in current step bounds for the RoutePolyline accuracy of low
                if (accuracy == RoutePolylineAccuracy.High || points.Count() == 0)
                {
                    // The decoder returns null for an empty overview string, so an empty list is
                    // used then.
                    points = (DecodePolylinePoints(root.routes[0].overview_polyline.points) ?? new List<LatLng>()).ToList();
                }
            }


            // At low accuracy the overview polyline replaces the step points when no step was kept
            // or every kept step lacked points. High accuracy always uses the overview and ignores
            // step points.
            return points;
        }

        /// <summary>
        /// Gets a route between waypoints.
        /// </summary>
        /// <returns>The directions object.</returns>
        /// <param name="waypoints">Waypoints.</param>
        /// <param name="mode">Mode.</param>
        public Android.RootObject GetDirectionsObject(IList<LatLng> waypoints, RouteMode mode)
        {
            // Stays null when fewer than two waypoints are given, when the reply is empty, or when
            // any exception is thrown during the request or deserialization.
            Android.RootObject output = null;
            string url = string.Empty;
            // en-GB formatting writes coordinates with a dot as the decimal separator, as in
            // 1.5,-2.25. A culture using commas would blur the comma between latitude and
            // longitude.
            CultureInfo ukLocale = new CultureInfo("en-GB");
            if (waypoints.Count == 2)
            {
                LatLng start = waypoints[0];
                LatLng end = waypoints[1];
                string routeMode = mode == RouteMode.Driving ? "driving" : "walking";
                url = string.Format(ukLocale,"/maps/api/directions/json?origin={0},{1}&destination={2},{3}&sensor=false&units=metric&mode={4}",
                    start.Latitude, start.Longitude, end.Latitude, end.Longitude, routeMode);
            }
            else if (waypoints.Count > 2)
            {
                LatLng start = waypoints.First();
                LatLng end = waypoints.Last();
                // Every point that compares unequal to both the first and the last becomes an
                // intermediate waypoint, in list order.
                List<LatLng> mids = waypoints.Where(x => x != start && x != end).ToList();
                string waypointsCsv = GetWaypointsCSV(mids);
                string routeMode = mode == RouteMode.Driving ? "driving" : "walking";
                url = string.Format(ukLocale,
                    "/maps/api/directions/json?origin={0},{1}&destination={2},{3}&waypoints={4}&sensor=false&units=metric&mode={5}",
                    start.Latitude, start.Longitude, end.Latitude, end.Longitude, waypointsCsv, routeMode);
            }

            if (url.Length > 0)
            {
                // The path and query are prefixed with the HTTPS host, and the API key is appended
                // last.
                url = string.Format("https://maps.googleapis.com{0}&key={1}", url, _apiKey);
                try
                {
                    var request = (HttpWebRequest) WebRequest.Create(url);
                    using (var response = (HttpWebResponse) request.GetResponse())
                    using (var sr = new StreamReader(response.GetResponseStream()))
                    {
                        string result = sr.ReadToEnd();
                        if (!string.IsNullOrEmpty(result))
                        {
                            output = JsonConvert.DeserializeObject<RootObject>(result);
                        }
                    }
                }
                catch (Exception)
                {
                }
            }

            return output;
        }

        /// <summary>
        /// Joins points as lat,lng pairs separated by '|' with the same en-GB formatting; two
        /// points give "1.5,2|3,4.25".
        /// </summary>
        private string GetWaypointsCSV(IList<LatLng> waypoints)
        {
            CultureInfo ukLocale = new CultureInfo("en-GB");
            return string.Join("|", waypoints.Select(x => string.Format(ukLocale,"{0},{1}", x.Latitude, x.Longitude)));
        }

        /// <summary>
        /// Decodes the encoded polyline format. Each character minus 63 is a 5-bit chunk, and its
        /// 32 bit is set while more chunks follow. The chunks, least significant first, form a
        /// zig-zag encoded delta from the previous latitude or longitude in units of 1e-5 degrees.
        /// </summary>
        private IList<LatLng> DecodePolylinePoints(string encodedPoints)
        {
            // Null or empty input gives null rather than an empty list, so callers either check
            // first or replace null with an empty list.
            if (encodedPoints == null || encodedPoints == "")
                return null;
            List<LatLng> poly = new List<LatLng>();
            char[] polylinechars = encodedPoints.ToCharArray();
            int index = 0;

            int currentLat = 0;
            int currentLng = 0;
            int next5bits;
            try
            {
                while (index < polylinechars.Length)
                {
                    // calculate next latitude
                    int sum = 0;
                    int shifter = 0;
                    do
                    {
                        // For example 'A' (65) gives 2, which has no continuation bit, so the sum
                        // is 2.
                        next5bits = (int) polylinechars[index++] - 63;
                        sum |= (next5bits & 31) << shifter;
                        shifter += 5;
                    } while (next5bits >= 32 && index < polylinechars.Length);

                    // Reaching the end of the string after a latitude, finished or not, stops
                    // decoding without adding a point, since no longitude follows.
                    if (index >= polylinechars.Length)
                        break;

                    // Even sums are non-negative deltas and odd ones are negative: a sum of 2
                    // gives 1, while a sum of 3 gives ~1 = -2.
                    currentLat += (sum & 1) == 1 ? ~(sum >> 1) : (sum >> 1);

                    //calculate next longitude
                    sum = 0;
                    shifter = 0;
                    do
                    {
                        next5bits = (int) polylinechars[index++] - 63;
                        sum |= (next5bits & 31) << shifter;
                        shifter += 5;
                    } while (next5bits >= 32 && index < polylinechars.Length);

                    // A longitude cut off mid-value stops decoding, but a complete final longitude
                    // still adds its point.
                    if (index >= polylinechars.Length && next5bits >= 32)
                        break;

                    currentLng += (sum & 1) == 1 ? ~(sum >> 1) : (sum >> 1);
                    // Deltas accumulate, so the running totals divided by 100000 give degrees; a
                    // total of 123456 gives 1.23456.
                    LatLng p = new LatLng(Convert.ToDouble(currentLat) / 100000.0, Convert.ToDouble(currentLng) / 100000.0);
                    poly.Add(p);
                }
            }
            catch (Exception)
            {
            }

            // Points decoded before any exception are still returned.
            return poly;
        }
    }
}
