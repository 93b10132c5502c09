/*
 * Asks for an inbound request for an entity to be sent at once. It carries the controller used for
 * the connectivity check, a parameter string and a flag for persisting those parameters. The base
 * constructor is internal, so outside this assembly only the generic form can be built. The
 * handler can still receive the base type and rebinds it to the generic one.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client.Controller;
using SYNOLIO.Mobile.Entity;
using System;

namespace SYNOLIO.Mobile.Client.Broadcast.Entity
{
    public class SendImmediateInboundRequestMessage : BroadcastMessage, IAsyncMessage
    {
        public IMobileEntity Entity { get; private set; }

        public IController Owner { get; private set; }

        /// <summary>
        /// Settable after construction. The handler passes it to the manager as it stands.
        /// </summary>
        public string InboundRequestParameters { get; set; }

        /// <summary>
        /// Defaults to false in the generic constructor and is passed to the manager unchanged.
        /// </summary>
        public bool PersistRequestParams { get; set; }

        public Action Callback { get; set; }

        internal SendImmediateInboundRequestMessage(IMobileEntity entity, IController owner, string inboundRequestParameters, bool persistRequestParams, Action callback)
        {
            this.Entity = entity;
            this.Owner = owner;
            this.InboundRequestParameters = inboundRequestParameters;
            this.PersistRequestParams = persistRequestParams;
            this.Callback = callback;
        }
    }

    public class SendImmediateInboundRequestMessage<T> : SendImmediateInboundRequestMessage where T : IMobileEntity
    {
        public new T Entity => (T)base.Entity;

        public SendImmediateInboundRequestMessage(T entity, IController owner, string inboundRequestParameters, bool persistRequestParams = false, Action callback = null) :
            base(entity, owner, inboundRequestParameters, persistRequestParams, callback)
        {
        }
    }
}
