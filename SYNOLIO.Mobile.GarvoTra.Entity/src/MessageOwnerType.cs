namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    /// <summary>
    /// Indicates the type of owner who owns a message.
    /// </summary>
    public enum MessageOwnerType
    {
        /// <summary>
        /// Indicates that the MessageOwnerType is Unspecified.
        /// </summary>
        Unspecified = 0,
        /// <summary>
        /// Indicates that the message is owned by the route.
        /// </summary>
        Route = 1,
        /// <summary>
        /// Indicates that the message is owned by the schedule
        /// </summary>
        Schedule = 2
    }
}
