namespace SYNOLIO.Mobile.Broadcast.UiEventLog
{
    using SYNOLIO.Broadcast;
    using SYNOLIO.Mobile.Broadcast.UiEvent;
    using SYNOLIO.Mobile.Log;

    /// <summary>
    /// Handler which can be subscribed to bradcast ui events which writes to the UI Log
    /// </summary>
    public class UiEventLogMessageHandler : BroadcastMessageHandler<UiEventLogMessage>
    {
        private readonly ILogManager logManager;

        /// <summary>
        /// Initializes a new instance of the <see cref="UiEventLogMessageHandler" /> class.
        /// </summary>
        /// <param name="logManager">The log manager.</param>
        public UiEventLogMessageHandler(ILogManager logManager)
        {
            this.logManager = logManager;
        }

        public override void HandleBroadcastMessage(UiEventLogMessage message)
        {
            // A null field shows as an empty segment separated by spaces.
            var logMessage = $"{message.Source} {message.Caller} {message.LineNumber} {message.Message}";
            // The UiEventLogMessage constructor always sets ThreadId, so the branch without it is
            // taken only for another value.
            if (message.ThreadId == null)
            {
                this.logManager.LogMessage(logMessage);
            }
            else
            {
                this.logManager.LogMessage(logMessage, message.ThreadId);
            }
        }
    }
}
