using System.Collections.Generic;

namespace SYNOLIO.Mobile.Entity.Mapping
{
    /// <summary>
    /// Holds a route between one or more markers.
    /// </summary>
    public class Route
    {
        /// <summary>
        /// The line width in points used by every constructor that takes no width.
        /// </summary>
        private readonly int defaultLineWidth = 10;

        /// <summary>
        /// Constructs a Route with full control.
        /// </summary>
        /// <param name="mode">Mode of travel affects directions</param>
        /// <param name="markerMode">Mode of travel affects marker rendering</param>
        public Route(RouteMode mode, RouteMarkerMode markerMode)
        {
            // Only this constructor leaves IsOverrideColor false. Every overload that takes a
            // colour sets it to true.
            SetProperties(mode, markerMode, MapColor.Default, defaultLineWidth, RoutePolylineAccuracy.Accurate, 
                RoutePolylineStyle.Solid);
        }
        /// <summary>
        /// Constructs a Route with full control.
        /// </summary>
        /// <param name="mode">Mode of travel affects directions</param>
        /// <param name="markerMode">Mode of travel affects marker rendering</param>
        /// <param name="color">Color of the line</param>
        public Route(RouteMode mode, RouteMarkerMode markerMode, MapColor color)
        {
            SetProperties(mode, markerMode, color, defaultLineWidth, RoutePolylineAccuracy.Accurate,
                RoutePolylineStyle.Solid);
            // Setting this flag means the colour given here is used instead of the one applied by
            // the map fragments.
            IsOverrideColor = true;
        }

        /// <summary>
        /// Constructs a Route with full control except for accuracy.
        /// </summary>
        /// <param name="mode">Mode of travel affects directions</param>
        /// <param name="markerMode">Mode of travel affects marker rendering</param>
        /// <param name="color">Color of the line</param>
        /// <param name="lineWidth">Width of the line in points</param>
        public Route(RouteMode mode, RouteMarkerMode markerMode, MapColor color, float lineWidth)
        {
            SetProperties(mode, markerMode, color, lineWidth, RoutePolylineAccuracy.Accurate,
                RoutePolylineStyle.Solid);
            IsOverrideColor = true;
        }

        /// <summary>
        /// Constructs a Route with full control.
        /// </summary>
        /// <param name="mode">Mode of travel affects directions</param>
        /// <param name="markerMode">Mode of travel affects marker rendering</param>
        /// <param name="color">Color of the line</param>
        /// <param name="lineWidth">Width of the line in points</param>
        /// <param name="accuracy">Accuracy of the line path</param>
        public Route(RouteMode mode, RouteMarkerMode markerMode, MapColor color, float lineWidth,
            RoutePolylineAccuracy accuracy)
        {
            // The line style stays Solid, and the width and accuracy come from the caller.
            SetProperties(mode, markerMode, color, lineWidth, accuracy, RoutePolylineStyle.Solid);

            IsOverrideColor = true;
        }

        /// <summary>
        /// Constructs a Route with custom style.
        /// </summary>
        /// <param name="mode">Mode of travel affects directions</param>
        /// <param name="markerMode">Mode of travel affects marker rendering</param>
        /// <param name="color">Color of the line</param>
        /// <param name="polygonStyle">Within edge style</param>
        public Route(RouteMode mode, RouteMarkerMode markerMode, MapColor color, RoutePolylineStyle polygonStyle)
        {
            // This overload uses the default width of 10 points and Accurate, and sets only the
            // style.
            SetProperties(mode, markerMode, color, defaultLineWidth, RoutePolylineAccuracy.Accurate, polygonStyle);

            IsOverrideColor = true;
        }

        private void SetProperties(RouteMode mode, RouteMarkerMode markerMode, MapColor color, float lineWidth,
            RoutePolylineAccuracy accuracy, RoutePolylineStyle style)
        {
            // Each constructor sets a new empty waypoint list, so waypoints are never shared
            // between routes. It also resets the render status to None.
            Waypoints = new List<IMarker>();
            Mode = mode;
            MarkerMode = markerMode;
            Color = color;
            LineWidth = lineWidth;
            PolylineAccuracy = accuracy;
            RenderStatus = RouteRenderStatus.None;
            PolylineStyle = style;
        }

        #region Public Properties

        /// <summary>
        /// The color of the line. This can be overidden by the preference setting in the app.
        /// </summary>
        public MapColor Color { get; set; }

        /// <summary>
        /// The width of the line in points.
        /// </summary>
        public float LineWidth { get; set; }

        /// <summary>
        /// Ordered collection of markers on the route
        /// </summary>
        public IList<IMarker> Waypoints { get; set; }

        /// <summary>
        /// Determines whether to override the color assigned to the polyline via the map fragments
        /// </summary>
        public bool IsOverrideColor { get; set; }

        /// <summary>
        /// Number mode determines whether to number sequentially or something else.
        /// </summary>
        public RouteMarkerMode MarkerMode { get; set; }

        /// <summary>
        /// Mode of travel used to personalise route render.
        /// </summary>
        public RouteMode Mode { get; set; }

        /// <summary>
        /// Polyline accuracy for rendering lines.
        /// </summary>
        public RoutePolylineAccuracy PolylineAccuracy { get; set; }

        /// <summary>
        /// Rendering status of the route.
        /// </summary>
        public RouteRenderStatus RenderStatus { get; set; }

        /// <summary>
        /// Polygon's style.
        /// </summary>
        public RoutePolylineStyle PolylineStyle { get; set; }

        #endregion
    }
}
