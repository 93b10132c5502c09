/*
 * Carries the result of a sync for one queue: which queue it was, its full contents, and the items
 * added, changed and removed. The lists are stored as given, without copying or null checks, and
 * their setters are public.
 */
using System;
using System.Collections.Generic;

namespace SYNOLIO.Mobile.Client.Sync
{
    public class SyncCompleteEventArgs<T> : EventArgs
    {
        public QueueTypeEnum QueueType { get; set; }

        public IList<T> Queue { get; set; }

        public IList<T> NewItems { get; set; }

        public IList<T> UpdatedItems { get; set; }

        public IList<T> DeletedItems { get; set; }

        /// <summary>
        /// The enum is declared inside the generic class, so each SyncCompleteEventArgs&lt;T&gt;
        /// has its own distinct QueueTypeEnum type.
        /// </summary>
        public enum QueueTypeEnum {
            Inbound,
            Outbound,
            Sent
        }

        public SyncCompleteEventArgs(QueueTypeEnum queueType, IList<T> queue, IList<T> newItems,
            IList<T> updatedItems, IList<T> deletedItems)
        {
            QueueType = queueType;
            Queue = queue;
            NewItems = newItems;
            UpdatedItems = updatedItems;
            DeletedItems = deletedItems;
        }
    }
}
