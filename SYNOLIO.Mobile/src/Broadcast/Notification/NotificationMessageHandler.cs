namespace SYNOLIO.Mobile.Broadcast.Notification
{
    using SYNOLIO.Broadcast;
    using SYNOLIO.Mobile.Log;

    public class NotificationMessageHandler : BroadcastMessageHandler<NotificationMessage>
    {
        private readonly ILogManager logManager;

        public NotificationMessageHandler(ILogManager logManager)
        {
            this.logManager = logManager;
        }

        public override void HandleBroadcastMessage(NotificationMessage message)
        {
            var extraInfo = string.Empty;

            var fullMessage = message.Message;
            
            // Process any extra info if the notification was raised via a message, otherwise log the full message and extra info as is
            if (message.Exception == null)
            {
                // Process Extra Info
                if (message.ExtraInfo?.Count > 0)
                {
                    foreach (var kvp in message.ExtraInfo)
                    {
                        extraInfo = extraInfo + "\n" + kvp.Key + ": " + kvp.Value;
                    }

                    fullMessage = fullMessage + "\n\nExtra Information: " + extraInfo + "\n\n";
                }
            }
            
            // Do the notification type logging
            if (!string.IsNullOrEmpty(message.Message) && message.Exception != null)
            {
                // With an exception, extra info goes with LogException below, not here.
                this.logManager.LogError(message.Message, null);
            }
            else if (!message.IsError)
            {
                this.logManager.LogMessage(fullMessage, message.ThreadId);
            }
            else if (!string.IsNullOrEmpty(message.Message) && message.IsError)
            {
                this.logManager.LogError(message.Message, message.ExtraInfo);
            }

            // Log the exception if there is one
            if (message.Exception != null)
            {
                this.logManager.LogException(message.Exception, message.Caller, message.ExtraInfo, message.Attachments, false);
            }
        }
    }
}
