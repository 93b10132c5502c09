namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    /// <summary>
    /// Indicates the type of tracking to be performed on a container.
    /// </summary>
    public enum AssetTrackingType : int
    {
        /// <summary>
        /// Indicates that no tracking is to take place.
        /// </summary>
        None = 0,

        /// <summary>
        /// Indicates that RFID tracking is to take place.
        /// </summary>
        RFID = 1,

        /// <summary>
        /// Indicates that serial tracking is to take place.
        /// </summary>
        Serial = 2,
        Untracked = None,
        Tracked = RFID,
        TrackedAndSequential = Serial,
        TagOnly = RFID,
        SerialOnly = Serial
    }
}
