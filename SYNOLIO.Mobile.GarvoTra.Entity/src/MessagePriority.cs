namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    /// <summary>
    /// Indicates the priority of the message.
    /// </summary>
    public enum MessagePriority : int
    {
        /// <summary>
        /// The priority of the message is normal.
        /// </summary>
        Normal = 0,
        /// <summary>
        /// The priority of the message is above normal.
        /// </summary>
        AboveNormal = 1,
        /// <summary>
        /// The priority of the message is high.
        /// </summary>
        High = 2,
        Low = Normal,
        Medium = AboveNormal
    }
}
