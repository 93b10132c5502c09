/*
 * Asks for an entity to be sent again, with a callback. Here the base constructor is public, so a
 * non-generic message can be broadcast; the handler rebuilds it into the generic form. The generic
 * Entity casts the stored entity to T.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Entity;
using System;

namespace SYNOLIO.Mobile.Client.Broadcast.Entity
{
    public class RetrySendingEntityMessage : BroadcastMessage
    {
        public IMobileEntity Entity { get; private set; }

        public Action Callback { get; private set; }

        public RetrySendingEntityMessage(IMobileEntity entity, Action callback)
        {
            this.Entity = entity;
            this.Callback = callback;
        }
    }

    public class RetrySendingEntityMessage<T> : RetrySendingEntityMessage where T : IMobileEntity
    {
        public new T Entity => (T)base.Entity;

        public RetrySendingEntityMessage(T entity, Action callback) : base(entity, callback)
        {
        }
    }
}
