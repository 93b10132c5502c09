namespace SYNOLIO.Mobile.Entity
{
    /// <summary>
    /// Payload starts empty rather than null.
    /// </summary>
    public class RemoteCommand
    {
        public string Id { get; set; }

        public RemoteCommandType Type { get; set; }

        public string DeviceId { get; set; }

        public string UserId { get; set; }

        public DateTime CreatedAt { get; set; }

        public DateTime ExpiresAt { get; set; }

        /// <summary>
        /// Key lookups are case-sensitive because the default comparer is used.
        /// </summary>
        public Dictionary<string, string> Payload { get; set; } = new Dictionary<string, string>();

        /// <summary>
        /// An extension property to indicate whether this is a command for the device
        /// or a command for a user.
        /// </summary>
        public bool IsUserCommand => !string.IsNullOrWhiteSpace(UserId);

		/// <summary>
		/// An extension property to indicate whether this is a command for the device
		/// or a command for a user.
		/// </summary>
		public bool IsDeviceCommand => !string.IsNullOrWhiteSpace(DeviceId) || (string.IsNullOrWhiteSpace(DeviceId) && string.IsNullOrWhiteSpace(UserId));
	}
}
