/*
 * Inbound handler contract: entities sit in a download queue, are moved into the inbound queue,
 * and can then be read, copied, added or removed there. Moving the download queue has a matching
 * event, MovingDownloadQueueToInboundQueue. OnInboundSyncComplete uses an event-handler signature.
 * The new() constraint lets implementations construct T themselves.
 */
using SYNOLIO.Mobile.Entity;

namespace SYNOLIO.Mobile.Client.Sync.Handler
{
    public interface IInboundEntityHandler<T> : IInboundEntityHandler, IEntityHandler, IEntityHandler<T> where T : IMobileEntity, new()
    {
        string InboundRequestParameters { get; set; }

        IList<T> GetDownloadQueue();

        IList<T> GetInboundQueue();

        IList<T> GetInboundQueueAsCopy();

        T GetInboundEntityById(int id, bool throwExceptionIfAbsent);

        /// <summary>
        /// Because of params, ids can be passed inline, as an array, or not at all.
        /// </summary>
        IList<T> GetInboundEntities(params int[] ids);

        T GetInboundEntityByIdAsCopy(int id, bool throwExceptionIfAbsent);

        int GetNextId();

        void MoveDownloadQueueToInboundQueue();

        void AddToInboundQueue(T entity);

        void AddToInboundQueue(IList<T> entity);

        void RemoveFromInboundQueue(T entity);

        void RemoveFromInboundQueue(IList<T> entities);

        bool RemoveFromMemoryQueue(T entity);

        /// <summary>
        /// If removeFromDb is omitted, true is passed.
        /// </summary>
        bool RemoveFromInboundQueueById(int id, bool removeFromDb = true);

        event EventHandler<MovingDownloadToInboundQueueEventArgs<T>> MovingDownloadQueueToInboundQueue;

        void RemoveFromNotifyQueue(T entity);

        /// <summary>
        /// Its (object, SyncCompleteEventArgs&lt;T&gt;) shape matches
        /// SyncCompleteEventHandler&lt;T&gt;, so the method group can subscribe to such an event
        /// directly.
        /// </summary>
        void OnInboundSyncComplete(object sender, SyncCompleteEventArgs<T> e);

        /// <summary>
        /// Takes untyped request parameters, separate from the InboundRequestParameters string
        /// property.
        /// </summary>
        IList<T> PullInboundEntities(object requestParameters);
    }
}
