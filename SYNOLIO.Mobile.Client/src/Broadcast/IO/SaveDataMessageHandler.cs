/*
 * Writes a SaveDataMessage through the file manager's LocalData and then runs its callback.
 */
using System;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.Client.IO;

namespace SYNOLIO.Mobile.Client.Broadcast.IO
{
    public class SaveDataMessageHandler : BroadcastMessageHandler<SaveDataMessage>
    {
        private readonly IFileManager fileManager;

        public SaveDataMessageHandler(IFileManager fileManager)
        {
            this.fileManager = fileManager;
        }

        public override void HandleBroadcastMessage(SaveDataMessage message)
        {
            // A null RawData selects the text overload, even when Data is also null.
            if (message.RawData == null)
            {
                fileManager.LocalData.Save(message.Filename, message.RootDirectory, message.Subdirectory, message.Data);
            }
            else
            {
                fileManager.LocalData.Save(message.Filename, message.RootDirectory, message.Subdirectory, message.RawData);
            }

            // The callback runs only after the save returns, so a throwing save skips both the
            // callback and Handled.
            try
            {
                if (message.Callback != null)
                {
                    message.Callback();
                }
            }
            catch (Exception ex)
            {
                this.BroadcastController.BroadcastMessage(new NotificationMessage("SaveData Broadcast Message Callback threw an exception"));
                this.BroadcastController.BroadcastMessage(new NotificationMessage(ex, nameof(HandleBroadcastMessage)));

                // Rethrowing after the two notifications leaves Handled unset, so the save has
                // happened but the message is not marked handled.
                throw;
            }

            message.Handled = true;
        }
    }
}
