namespace SYNOLIO.Mobile.Entity.Mapping
{
    /// <summary>
    /// Potential modes of travel
    /// </summary>
    public enum RouteMode
    {
        /// <summary>
        /// Car
        /// </summary>
        Driving,
        /// <summary>
        /// Feet
        /// </summary>
        Walking,
        /// <summary>
        /// Plane
        /// </summary>
        Flying,
        DRIVING = Driving,
        BestEffort = Driving,
        ShortestDistance = Driving,
        Straight = Flying
    }
}
