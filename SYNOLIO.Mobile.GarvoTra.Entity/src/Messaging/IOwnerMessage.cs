namespace SYNOLIO.Mobile.GarvoTra.Entity.Messaging
{
    /// <summary>
    /// Indicates whether or not a message has some kind of owner - e.g., a schedule or a route.
    /// </summary>
    public interface IOwnerMessage : IMessage
    {
        /// <summary>
        /// Gets the message owner type.
        /// </summary>
        /// <value>The type of the message owner.</value>
        MessageOwnerType MessageOwnerType { get; }

        /// <summary>
        /// Gets the id of the owner - e.g., route id, schedule id, etc.
        /// </summary>
        /// <value>The owner id.</value>
        int? OwnerId { get; }
    }
}
