/*
 * Carries a request to delete local data under a key, with an optional callback and at most one
 * extra filter: a last-modified cutoff or a file extension.
 */
using SYNOLIO.Broadcast;
using System;

namespace SYNOLIO.Mobile.Client.Broadcast.IO
{
    public class DeleteDataMessage : BroadcastMessage
    {
        public string Key { get; private set; }
        public Action Callback { get; private set; }
        /// <summary>
        /// This stays null unless the cutoff constructor is used; no constructor sets both this and
        /// FileExtension.
        /// </summary>
        public DateTime? LastModifiedBefore { get; private set; }
        public string FileExtension { get; private set; }


        public DeleteDataMessage(string key, Action callback = null)
        {
            Key = key;
            Callback = callback;
        }

        public DeleteDataMessage(string key, Action callback, DateTime? lastModifiedBefore)
        {
            Key = key;
            Callback = callback;
            LastModifiedBefore = lastModifiedBefore;
        }

        public DeleteDataMessage(string key, string fileExtension, Action callback)
        {
            Key = key;
            Callback = callback;
            FileExtension = fileExtension;
        }
    }
}
