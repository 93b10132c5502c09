namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    /// <summary>
    /// Indicates the type of time tracking to do.
    /// </summary>
    public enum TimeTrackingLevel : int
    {
        /// <summary>
        /// Time tracking is turned off.
        /// </summary>
        Off = 0,
        /// <summary>
        /// Only basic time tracking takes place.
        /// </summary>
        Basic = 1,
        /// <summary>
        /// Full tracking takes place.
        /// </summary>
        Full = 2,
        Extended = 3,
        None = Off,
        FullTimeTracking = Full
    }
}
