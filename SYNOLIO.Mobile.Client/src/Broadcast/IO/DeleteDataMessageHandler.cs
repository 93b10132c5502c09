/*
 * Deletes local data for a DeleteDataMessage through the file manager's LocalData store and then
 * runs the message's callback. A set cutoff takes precedence over a file extension, and a plain
 * delete by key is the fallback. If the callback throws, the handler broadcasts two notifications
 * and rethrows the exception.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.Client.IO;
using System;

namespace SYNOLIO.Mobile.Client.Broadcast.IO
{
    public class DeleteDataMessageHandler : BroadcastMessageHandler<DeleteDataMessage>
    {
        private readonly IFileManager fileManager;

        public DeleteDataMessageHandler(IFileManager fileManager)
        {
            this.fileManager = fileManager;
        }

        public override void HandleBroadcastMessage(DeleteDataMessage message)
        {
            // LastModifiedBefore is the only option supporting 2 parameters at the moment
            if (message.LastModifiedBefore != null)
            {
                // Firstly, check if file exists.
                var lastModified = fileManager.LocalData.GetLastModifiedDate(message.Key);

                // GetLastModifiedDate returns minvalue if the file doesn't exist.
                if (lastModified > DateTime.MinValue)
                {
                    // The comparison is strict, so a file modified exactly at the cutoff is kept,
                    // and one modified a minute before it is deleted.
                    if (lastModified < message.LastModifiedBefore)
                    {
                        fileManager.LocalData.Delete(message.Key);
                    }
                }
            }
            else if (message.FileExtension != null)
            {
                fileManager.LocalData.Delete(message.Key, message.FileExtension);
            }
            else
            {
                fileManager.LocalData.Delete(message.Key);
            }

            // The callback runs on every branch, even when the cutoff check deleted nothing. A
            // Delete failure above throws before this point, so the callback is not run.
            try
            {
                if (message.Callback != null)
                {
                    message.Callback.Invoke();
                }
            }
            catch (Exception ex)
            {
                // The failure is reported before the rethrow, so it is announced even if the
                // caller later swallows the exception.
                BroadcastController.BroadcastMessage(new NotificationMessage("DeleteData Broadcast Message Callback threw an exception", true));
                BroadcastController.BroadcastMessage(new NotificationMessage(ex, "HandleBroadcastMessage"));
                throw;
            }
        }
    }
}
