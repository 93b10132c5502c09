/*
 * Asks for an entity to be posted as a copy, with an optional completion callback. The base
 * constructor is internal, so outside this assembly only the generic form can be built; its Entity
 * casts the stored entity back to T.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Entity;
using System;

namespace SYNOLIO.Mobile.Client.Broadcast.Entity
{
    public class PostCopyEntityMessage : BroadcastMessage
    {
        public IMobileEntity Entity { get; private set; }

        public Action Callback { get; private set; }

        internal PostCopyEntityMessage(IMobileEntity entity, Action callback)
        {
            this.Entity = entity;
            this.Callback = callback;
        }
    }

    public class PostCopyEntityMessage<T> : PostCopyEntityMessage where T : IMobileEntity
    {
        public new T Entity => (T)base.Entity;

        public PostCopyEntityMessage(T entity, Action callback = null) : base(entity, callback)
        {
        }
    }
}
