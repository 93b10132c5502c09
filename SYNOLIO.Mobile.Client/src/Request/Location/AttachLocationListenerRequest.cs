/*
 * Registers a location listener through an agent. The agent receives the change callback and the
 * valid-only flag, and signals when attaching is done; CompleteRequest then calls
 * onAttachedCallback. Location updates go directly from the agent to onLocationChangedCallback and
 * do not pass through CompleteRequest.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client.Controller;
using System;

namespace SYNOLIO.Mobile.Client.Request.Location
{
    public class AttachLocationListenerRequest : Request<IAttachLocationListenerRequestAgent>
    {
        private readonly Action<Location> onLocationChangedCallback;
        private readonly bool onlyValidLocations;
        private readonly Action onAttachedCallback;

        /// <summary>
        /// Shorter form, with onlyValidLocations set to false.
        /// </summary>
        public AttachLocationListenerRequest(IBroadcastController broadcastController, IController owner, Action<Location> onLocationChangedCallback, Action onAttachedCallback)
            : this(broadcastController, owner, false, onLocationChangedCallback, onAttachedCallback)
        {
        }

        public AttachLocationListenerRequest(IBroadcastController broadcastController, IController owner, bool onlyValidLocations, Action<Location> onLocationChangedCallback, Action onAttachedCallback)
            : base(broadcastController, owner)
        {
            this.onAttachedCallback = onAttachedCallback;
            this.onLocationChangedCallback = onLocationChangedCallback;
            this.onlyValidLocations = onlyValidLocations;

            // onAttachedCallback is required because CompleteRequest calls it without a null
            // check. The change callback is not checked and reaches the agent as given.
            if (this.onAttachedCallback == null)
            {
                throw new InitialisationException("OnAttachedCallback must not be null.");
            }
        }

        public override void ExecuteRequest(IAttachLocationListenerRequestAgent agent)
        {
            try
            {
                // The agent's completion signal carries no value, so the wrapper only signals
                // OnRequestExecuted.
                Action callback = () =>
                {
                    OnRequestExecuted();
                };

                agent.AttachLocationListener(OwningView, onlyValidLocations, onLocationChangedCallback, callback);
            }
            catch (Exception exception)
            {
                throw new Exception("Failed to attach location listener.", exception);
            }
        }

        public override void CompleteRequest()
        {
            onAttachedCallback();
        }
    }
}
