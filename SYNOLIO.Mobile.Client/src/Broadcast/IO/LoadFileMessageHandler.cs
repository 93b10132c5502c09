/*
 * Loads files for a LoadFileMessage by turning its runtime FileType into a call of the generic
 * LoadFile method. LoadFile asks the file manager for matching files and gives the list to the
 * typed callback.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.Client.IO;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace SYNOLIO.Mobile.Client.Broadcast.IO
{
    public class LoadFileMessageHandler : BroadcastMessageHandler<LoadFileMessage>
    {
        #region Construction

        protected readonly IFileManager FileManager;

        public LoadFileMessageHandler(IFileManager fileManager)
        {
            FileManager = fileManager;
        }

        #endregion

        #region Public Overrides

        public override void HandleBroadcastMessage(LoadFileMessage message)
        {
            var genericLoadFileMethod = GetType().GetMethod("LoadFile", BindingFlags.Instance | BindingFlags.NonPublic);
            // Invoke needs the message to be a LoadFileMessage<T> whose T equals FileType and has
            // a parameterless constructor, or reflection throws. Exceptions thrown inside LoadFile
            // arrive wrapped in a TargetInvocationException.
            genericLoadFileMethod.MakeGenericMethod(message.FileType).Invoke(this, new object[] { message });
            // This is set only after LoadFile returns without throwing.
            message.Handled = true;
        }

        #endregion

        #region Private Functions

        private void LoadFile<T>(LoadFileMessage<T> message) where T : File, new()
        {
            IList<T> files = new List<T>();
            // A load error happens before the try, so it skips the notifications and the callback.
            files = FileManager.Load<T>(message.Template, message.LogErrorIfNoDirectoryFound);
            try
            {
                if (message.Callback != null)
                {
                    message.Callback.Invoke(files);
                }
            }
            catch (Exception ex)
            {
                BroadcastController.BroadcastMessage(new NotificationMessage("LoadFile Broadcast Message Callback threw an exception", true, null));
                BroadcastController.BroadcastMessage(new NotificationMessage(ex, "LoadFile"));
                throw;
            }
        }

        #endregion
    }
}
