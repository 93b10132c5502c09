/*
 * Deletes the file that the message's template describes through the file manager, then runs the
 * optional callback. If the callback throws, the handler broadcasts two notifications and
 * rethrows.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.Client.IO;
using System;

namespace SYNOLIO.Mobile.Client.Broadcast.IO
{
    public class DeleteFileMessageHandler : BroadcastMessageHandler<DeleteFileMessage>
    {
        private readonly IFileManager fileManager;

        public DeleteFileMessageHandler(IFileManager fileManager)
        {
            this.fileManager = fileManager;
        }

        public override void HandleBroadcastMessage(DeleteFileMessage message)
        {
            // This call is outside the try, so a failed delete propagates without notifications
            // and the callback is not run.
            fileManager.Delete(message.Template);
            try
            {
                if (message.Callback != null)
                {
                    message.Callback.Invoke();
                }
            }
            catch (Exception ex)
            {
                BroadcastController.BroadcastMessage(new NotificationMessage("DeleteFile Broadcast Message Callback threw an exception", true, null));
                BroadcastController.BroadcastMessage(new NotificationMessage(ex, "HandleBroadcastMessage"));
                throw;
            }
        }
    }
}
