/*
 * Asks for a status-aware entity to be rejected, with an optional callback. Limiting Entity to
 * StatusAwareMobileEntity keeps other entity types out of this message. Only the generic form can
 * be built outside this assembly.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Entity;
using System;

namespace SYNOLIO.Mobile.Client.Broadcast.Entity
{
    public class RejectEntityMessage : BroadcastMessage
    {
        public StatusAwareMobileEntity Entity { get; private set; }

        public Action Callback { get; private set; }

        internal RejectEntityMessage(StatusAwareMobileEntity entity, Action callback)
        {
            this.Entity = entity;
            this.Callback = callback;
        }
    }

    public class RejectEntityMessage<T> : RejectEntityMessage where T : StatusAwareMobileEntity
    {
        public new T Entity => (T)base.Entity;

        public RejectEntityMessage(T entity, Action callback = null) : base(entity, callback)
        {
        }
    }
}
