namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    /// <summary>
    /// An enumeration of the possible sources of vehicle trails.
    /// </summary>
    public enum VehicleTrailSource : int
    {
        /// <summary>
        /// The source is the default.
        /// </summary>
        Default = 0,
        /// <summary>
        /// The source is GarvoTra.
        /// </summary>
        GarvoTra = 1,
        /// <summary>
        /// The source is hardware services.
        /// </summary>
        HardwareServices = 2,
    }
}
