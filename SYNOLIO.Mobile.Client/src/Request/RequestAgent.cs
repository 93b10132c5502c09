/*
 * Base class for platform agents that carry out one request type. It holds the broadcast channel
 * and the manager that created the agent.
 */
using SYNOLIO.Broadcast;

namespace SYNOLIO.Mobile.Client.Request
{
    public abstract class RequestAgent<T> : Broadcaster, IRequestAgent<T> where T : IRequest
    {
        public IRequestManager RequestManager { get; private set; }
        /// <summary>
        /// RequestManager creates agents through a constructor taking exactly these two parameter
        /// types, so subclasses must expose one with that signature.
        /// </summary>
        protected RequestAgent(IBroadcastController broadcastController, IRequestManager requestManager) : base(broadcastController)
        {
            RequestManager = requestManager;
        }
    }
}
