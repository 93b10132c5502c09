/*
 * Carries an entity to complete and an optional callback. The generic form exposes the entity as
 * T, and the handler closes its generic complete method over the entity's runtime type.
 */
using System;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Entity;

namespace SYNOLIO.Mobile.Client.Broadcast.Entity
{
    public class CompleteEntityMessage : BroadcastMessage
    {
        public StatusAwareMobileEntity Entity { get; private set; }

        public Action Callback { get; private set; }

        internal CompleteEntityMessage(StatusAwareMobileEntity entity, Action callback)
        {
            this.Entity = entity;
            this.Callback = callback;
        }
    }

    public class CompleteEntityMessage<T> : CompleteEntityMessage where T : StatusAwareMobileEntity
    {
        public new T Entity
        {
            get
            {
                // The cast holds because every constructor that reaches the base passes a T.
                return (T)base.Entity;
            }
        }

        public CompleteEntityMessage(T entity, Action callback): base(entity, callback)
        {
        }

        public CompleteEntityMessage(T entity) : base(entity, null)
        {
        }
    }
}
