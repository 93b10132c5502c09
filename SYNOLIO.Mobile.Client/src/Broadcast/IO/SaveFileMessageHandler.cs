/*
 * Saves a SaveFileMessage's template through the file manager and hands the returned file to the
 * message's callback.
 */
using System;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.Client.IO;

namespace SYNOLIO.Mobile.Client.Broadcast.IO
{
    public class SaveFileMessageHandler : BroadcastMessageHandler<SaveFileMessage>
    {
        private readonly IFileManager fileManager;

        public SaveFileMessageHandler(IFileManager fileManager)
        {
            this.fileManager = fileManager;
        }

        public override void HandleBroadcastMessage(SaveFileMessage message)
        {
            // The saved file, not the template, goes to the callback; for generic messages this
            // call reaches OnBaseCallback.
            File file = this.fileManager.Save(message.Template);

            try
            {
                if (message.Callback != null)
                {
                    message.Callback(file);
                }
            }
            catch (Exception ex)
            {
                this.BroadcastController.BroadcastMessage(new NotificationMessage("SaveFile Broadcast Message Callback threw an exception"));
                this.BroadcastController.BroadcastMessage(new NotificationMessage(ex, nameof(HandleBroadcastMessage)));

                // The rethrow follows two notifications and skips Handled, even though the file is
                // already saved.
                throw;
            }

            message.Handled = true;
        }
    }
}
