/*
 * Asks for an entity to be posted, with an optional completion callback. The callback has a public
 * setter, so a sender can attach it after construction. Only the generic subclass can be built
 * outside this assembly; its Entity casts the stored entity to T.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Entity;
using System;

namespace SYNOLIO.Mobile.Client.Broadcast.Entity
{
    public class PostEntityMessage : BroadcastMessage, IAsyncMessage
    {
        public IMobileEntity Entity { get; private set; }

        public Action Callback { get; set; }

        internal PostEntityMessage(IMobileEntity entity, Action callback)
        {
            this.Entity = entity;
            this.Callback = callback;
        }
    }

    public class PostEntityMessage<T> : PostEntityMessage where T : IMobileEntity
    {
        public new T Entity => (T)base.Entity;

        public PostEntityMessage(T entity, Action callback = null) : base(entity, callback)
        {
        }
    }
}
