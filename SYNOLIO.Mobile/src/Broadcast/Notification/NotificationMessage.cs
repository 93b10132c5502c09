namespace SYNOLIO.Mobile.Broadcast.Notification
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    
    using SYNOLIO.Broadcast;
    using SYNOLIO.Mobile.Log;

    /// <summary>
    /// <para>
    /// A Notification Message for indicating something happened 
    /// this means the resoonse can be to cash to the log file or 
    /// show on a message screen, email of system admin etc. 
    /// Each Notification is of high priority.
    /// </para>
    /// </summary>
    public class NotificationMessage : BroadcastMessage
    {
        /// <summary>
        /// The attachments.
        /// </summary>
        private List<string> attachments = new List<string>();

        // The two short forms keep ("text") and ("text", null) bound to a constructor without
        // optional parameters, as they were before the flags were added.
        public NotificationMessage(string message)
            : this(message, null, false)
        {
        }

        public NotificationMessage(string message, Dictionary<string, string> extraInfo)
            : this(message, extraInfo, false)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NotificationMessage"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="extraInfo">extra key value info</param>
        public NotificationMessage(string message, Dictionary<string, string> extraInfo = null, bool forcedSync = false, bool isTrackable = false, bool isLocalisedMessage = false, bool isFatalMessage = false, Dictionary<string, string> additionalProperties = null)
        {
            this.Message = message;
            // additionalProperties is another name for extraInfo.
            this.ExtraInfo = extraInfo ?? additionalProperties;
            this.ForcedSync = forcedSync;
            this.IsTrackable = isTrackable;
            this.IsLocalisedMessage = isLocalisedMessage;
            this.IsFatalMessage = isFatalMessage;
            // A fatal message is an error.
            this.IsError = isFatalMessage;
            // Only this constructor records ThreadId; the others leave it null unless it is set
            // later.
            this.ThreadId = System.Environment.CurrentManagedThreadId.ToString();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NotificationMessage" /> class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="isError">if set to <c>true</c> [is error].</param>
        /// <param name="extraInfo">extra key value info</param>
        public NotificationMessage(string message, bool isError, Dictionary<string, string> extraInfo = null)
        {
            this.Message = message;
            this.IsError = isError;
            this.ExtraInfo = extraInfo;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NotificationMessage" /> class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="exception">The exception.</param>
        /// <param name="extraInfo">extra key value info</param>
        public NotificationMessage(string message, Exception exception, Dictionary<string, string> extraInfo = null)
        {
            this.Message = message;
            this.Exception = exception;
            this.IsError = true;
            this.ExtraInfo = extraInfo;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NotificationMessage" /> class.
        /// </summary>
        /// <param name="exception">The exception.</param>
        /// <param name="caller">The caller.</param>
        /// <param name="exceptionData">extra key value info</param>
        public NotificationMessage( Exception exception,[CallerMemberName] string caller = null, Dictionary<string, string> exceptionData = null)
        {
            this.Caller = caller;
            this.Exception = exception;
            this.IsError = true;
            this.ExtraInfo = exceptionData;
        }

        /// <summary>
        /// Gets the message.
        /// </summary>
        /// <value>The message.</value>
        public string Message { get; private set; }

        /// <summary>
        /// Gets the exception.
        /// </summary>
        /// <value>The exception.</value>
        public Exception Exception { get; private set; }

        /// <summary>
        /// Gets a value indicating whether this instance is error.
        /// </summary>
        /// <value><c>true</c> if this instance is error; otherwise, <c>false</c>.</value>
        public bool IsError { get; private set; }

        public string Caller { get; }

        public string ThreadId { get; set; }

        public Dictionary<string, string> ExtraInfo { get; private set; }

        public bool ForcedSync { get; private set; }

        public bool IsTrackable { get; private set; }

        public bool IsLocalisedMessage { get; private set; }

        public bool IsFatalMessage { get; private set; }

        /// <summary>
        /// A read-only view of the live list; it reflects attachments added later.
        /// </summary>
        public IReadOnlyList<string> Attachments => this.attachments.AsReadOnly();

        public void AddAttachment(string content)
        {
            // Null or empty entries are ignored.
            if (!string.IsNullOrEmpty(content))
            {
                this.attachments.Add(content);
            }
        }
    }
}
