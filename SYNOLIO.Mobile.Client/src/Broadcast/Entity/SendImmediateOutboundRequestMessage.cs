/*
 * Asks for an outbound request for an entity to be sent at once, optionally with an owning
 * controller and a callback. The base constructor is internal, so outside this assembly only the
 * generic form can be built. The generic Entity casts the stored entity to T.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client.Controller;
using SYNOLIO.Mobile.Entity;
using System;

namespace SYNOLIO.Mobile.Client.Broadcast.Entity
{
    public class SendImmediateOutboundRequestMessage : BroadcastMessage, IAsyncMessage
    {
        public IMobileEntity Entity { get; private set; }

        public IController Owner { get; private set; }

        /// <summary>
        /// Settable so it can be attached after construction; the handler invokes it after the send.
        /// </summary>
        public Action Callback { get; set; }

        internal SendImmediateOutboundRequestMessage(IMobileEntity entity, IController owner, Action callback)
        {
            this.Entity = entity;
            this.Owner = owner;
            this.Callback = callback;
        }
    }

    public class SendImmediateOutboundRequestMessage<T> : SendImmediateOutboundRequestMessage where T : IMobileEntity
    {
        public new T Entity => (T)base.Entity;

        /// <summary>
        /// Owner and callback are optional and default to null.
        /// </summary>
        public SendImmediateOutboundRequestMessage(T entity, IController owner = null, Action callback = null) : base(entity, owner, callback)
        {
        }
    }
}
