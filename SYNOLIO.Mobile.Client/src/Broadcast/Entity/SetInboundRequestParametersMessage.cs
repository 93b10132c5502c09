/*
 * Asks for an entity's inbound request parameters to be set, with an owner, a parameter string and
 * an optional callback. The base constructor is internal, so outside this assembly only the
 * generic form can be built. The handler can still receive the base type and rebinds it to the
 * generic one.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client.Controller;
using SYNOLIO.Mobile.Entity;
using System;

namespace SYNOLIO.Mobile.Client.Broadcast.Entity
{
    public class SetInboundRequestParametersMessage : BroadcastMessage
    {
        public IMobileEntity Entity { get; private set; }
        public IController Owner { get; private set; }
        /// <summary>
        /// Settable after construction. It defaults to null in the generic constructor and is
        /// passed to the manager unchanged.
        /// </summary>
        public string InboundRequestParameters { get; set; }

        public Action Callback { get; private set; }

        internal SetInboundRequestParametersMessage(IMobileEntity entity, IController owner, string inboundRequestParameters, Action callback)
        {
            this.Entity = entity;
            this.Owner = owner;
            this.InboundRequestParameters = inboundRequestParameters;
            this.Callback = callback;
        }
    }

    public class SetInboundRequestParametersMessage<T> : SetInboundRequestParametersMessage where T : IMobileEntity
    {
        /// <summary>
        /// Casts the stored entity to T, the type the handler closes its worker over.
        /// </summary>
        public new T Entity => (T)base.Entity;

        public SetInboundRequestParametersMessage(T entity, IController owner, string inboundRequestParameters = null, Action callback = null) : base(entity, owner, inboundRequestParameters, callback)
        {
        }
    }
}
