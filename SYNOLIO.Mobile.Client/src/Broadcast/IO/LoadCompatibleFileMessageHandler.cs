/*
 * Handles these messages by asking the injected file manager for files matching the message
 * template and giving them to the message callback. A callback exception broadcasts two
 * notifications and is rethrown, so the message is then left unmarked as handled.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.Client.IO;
using System;

namespace SYNOLIO.Mobile.Client.Broadcast.IO
{
    public class LoadCompatibleFileMessageHandler : BroadcastMessageHandler<LoadCompatibleFileMessage>
    {
        private readonly IFileManager fileManager;

        public LoadCompatibleFileMessageHandler(IFileManager fileManager)
        {
            this.fileManager = fileManager;
        }

        public override void HandleBroadcastMessage(LoadCompatibleFileMessage message)
        {
            var files = fileManager.Load(message.Template);

            try
            {
                // For the generic message this runs OnBaseCallback, so typed conversion errors
                // surface here too.
                message.Callback?.Invoke(files);
            }
            catch (Exception ex)
            {
                BroadcastController.BroadcastMessage(new NotificationMessage("LoadCompatibleFile Broadcast Message Callback threw an exception", true, null));
                BroadcastController.BroadcastMessage(new NotificationMessage(ex, nameof(HandleBroadcastMessage)));
                throw;
            }

            // Reached only when the callback is null or returns normally.
            message.Handled = true;
        }
    }
}
