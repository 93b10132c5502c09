using System.Xml.Serialization;

namespace SYNOLIO.Mobile.Entity
{
	/// <summary>
	/// The timestamp properties carry XmlIgnore, so only the fail count, the message and the
	/// acknowledged flag survive XML serialisation.
	/// </summary>
	[Serializable]
	public class EntityMetadata
	{
		/// <summary>
		/// Gets or sets SentTimestamp.
		/// </summary>
		[XmlIgnore]
		public DateTimeOffset? SentTimestamp { get; set; }

        /// <summary>
        /// Gets or sets SendFailCount.
        /// </summary>
        public int SendFailCount { get; set; }

        /// <summary>
        /// Gets or sets SendFailTimestamp.
        /// </summary>
        [XmlIgnore]
        public DateTimeOffset? SendFailTimestamp { get; set; }

        /// <summary>
        /// Gets or sets SendFailResendTimestamp.
        /// </summary>
        [XmlIgnore]
        public DateTimeOffset? SendFailResendTimestamp { get; set; }

        /// <summary>
        /// Gets or sets SendFailMessage.
        /// </summary>
        public string SendFailMessage { get; set; }

        /// <summary>
        /// Gets or sets SendFailIsAcknowledged.
        /// </summary>
        public bool SendFailIsAcknowledged { get; set; }
	}
}
