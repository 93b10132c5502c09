using System;

namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    /// <summary>
    /// Contains information about a message.
    /// </summary>
    public interface IMessage
    {
        /// <summary>
        /// The content of the message itself.
        /// </summary>
        string Content { get; set; }

        /// <summary>
        /// A preview of the message content, suitable for showing in a list.
        /// </summary>
        string ContentPreview { get; }

        /// <summary>
        /// A globally unique identifier for the message.
        /// </summary>
        Guid? GUID { get; set; }

        /// <summary>
        /// Indicates whether or not the message has been read.
        /// </summary>
        bool IsRead { get; }

        /// <summary>
        /// Gets or sets the message id.
        /// </summary>
        /// <value>The message id.</value>
        int? MessageId { get; set; }

        /// <summary>
        /// The priority of the message.
        /// </summary>
        MessagePriority Priority { get; set; }

        /// <summary>
        /// The direction that the message was sent.
        /// </summary>
        MessageDirectionEnum MessageDirection { get; set; }

        /// <summary>
        /// Gets or sets the read date.
        /// </summary>
        /// <value>The read date.</value>
        DateTimeOffset? ReadDate { get; set; }

        /// <summary>
        /// Gets or sets the response to id.
        /// </summary>
        /// <value>The response to id.</value>
        int? ResponseToId { get; set; }

        /// <summary>
        /// Gets or sets the sent date.
        /// </summary>
        /// <value>The sent date.</value>
        DateTimeOffset? SentDate { get; set; }
    }
}
