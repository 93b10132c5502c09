namespace SYNOLIO.Mobile.Entity.Mapping
{
    /// <summary>
    /// Some transportation modes e.g. walk/bike will avoid numerical marker rendering
    /// </summary>
    public enum RouteMarkerMode
    {
        /// <summary>
        /// Large numbered marker for in-car directions, more zoomed out etc.
        /// </summary>
        Numerical,
        /// <summary>
        /// Smaller marker for all modes
        /// </summary>
        NonNumerical,
        /// <summary>
        /// No marker for all modes
        /// </summary>
        None,
        END,
        Detailed = Numerical,
        All = NonNumerical,
        AreaBoundary = None,
        Hidden = None,
        HideAll = None,
        NONE = None
    }
}
