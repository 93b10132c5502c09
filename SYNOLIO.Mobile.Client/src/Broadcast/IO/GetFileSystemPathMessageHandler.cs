/*
 * Resolves a File to its absolute path through the file manager, hands the path to the message
 * callback, and then marks the message handled.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.Client.IO;
using System;

namespace SYNOLIO.Mobile.Client.Broadcast.IO
{
    public class GetFileSystemPathMessageHandler : BroadcastMessageHandler<GetFileSystemPathMessage>
    {
        private readonly IFileManager fileManager;

        public GetFileSystemPathMessageHandler(IFileManager fileManager)
        {
            this.fileManager = fileManager;
        }

        public override void HandleBroadcastMessage(GetFileSystemPathMessage message)
        {
            var filepath = fileManager.GetAbsolutePath(message.File);
            try
            {
                if (message.Callback != null)
                {
                    message.Callback.Invoke(filepath);
                }
            }
            catch (Exception ex)
            {
                // These are null-conditional calls: with no BroadcastController attached, the
                // notifications are skipped but the exception is still rethrown.
                BroadcastController?.BroadcastMessage(new NotificationMessage("GetFileSystemPath Broadcast Message Callback threw an exception", true, null));
                BroadcastController?.BroadcastMessage(new NotificationMessage(ex, "HandleBroadcastMessage"));
                throw;
            }
            // This is reached only when the callback is null or returns normally.
            message.Handled = true;
        }
    }
}
