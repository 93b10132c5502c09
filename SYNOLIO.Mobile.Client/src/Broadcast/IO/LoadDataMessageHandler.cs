/*
 * Reads saved local data for a LoadDataMessage and passes it to whichever callback the message
 * carries. Bytes are loaded when BytesCallback is set, and a string is loaded otherwise. A null or
 * empty Subdirectory selects the overloads that take no subdirectory.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.Client.IO;
using System;

namespace SYNOLIO.Mobile.Client.Broadcast.IO
{
    public class LoadDataMessageHandler : BroadcastMessageHandler<LoadDataMessage>
    {
        private readonly IFileManager fileManager;

        public LoadDataMessageHandler(IFileManager fileManager)
        {
            this.fileManager = fileManager;
        }

        public override void HandleBroadcastMessage(LoadDataMessage message)
        {
            // The try covers the loads as well as the callbacks, so a load failure is also
            // reported with the callback-failure notification and then rethrown.
            try
            {
                // This is checked first, so a message carrying both callbacks receives only bytes.
                if (message.BytesCallback != null)
                {
                    // Load bytes from file
                    if (string.IsNullOrEmpty(message.Subdirectory))
                    {
                        message.BytesCallback(fileManager.LocalData.LoadAsBytes(message.Filename));
                    }
                    else
                    {
                        message.BytesCallback(fileManager.LocalData.LoadAsBytes(message.Filename, message.Subdirectory));
                    }
                }
                else if (message.StringCallback != null)
                {
                    // Load string from file
                    if (string.IsNullOrEmpty(message.Subdirectory))
                    {
                        message.StringCallback(fileManager.LocalData.LoadAsString(message.Filename));
                    }
                    else
                    {
                        message.StringCallback(fileManager.LocalData.LoadAsString(message.Filename, message.Subdirectory));
                    }
                }
            }
            catch (Exception ex)
            {
                BroadcastController.BroadcastMessage(new NotificationMessage("LoadData Broadcast Message Callback threw an exception", true));
                BroadcastController.BroadcastMessage(new NotificationMessage(ex, "HandleBroadcastMessage"));
                throw;
            }
            // This is also set when neither callback is present, in which case nothing is loaded.
            message.Handled = true;
        }
    }
}
