/*
 * Removes a location listener through an agent, handing it the change callback given to this
 * request. CompleteRequest calls onDetachedCallback after the agent signals completion.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client.Controller;
using System;

namespace SYNOLIO.Mobile.Client.Request.Location
{
    public class DetachLocationListenerRequest : Request<IDetachLocationListenerRequestAgent>
    {
        private readonly Action<Location> onLocationChangedCallback;
        private readonly Action onDetachedCallback;

        public DetachLocationListenerRequest(IBroadcastController broadcastController, IController owner, Action<Location> onLocationChangedCallback, Action onDetached)
            : base(broadcastController, owner)
        {
            onDetachedCallback = onDetached;
            this.onLocationChangedCallback = onLocationChangedCallback;

            // The check runs on the stored field after assignment. A null onDetached fails
            // construction with InitialisationException, since CompleteRequest calls it unguarded.
            if (onDetachedCallback == null)
            {
                throw new InitialisationException("onDetached must not be null.");
            }
        }

        public override void ExecuteRequest(IDetachLocationListenerRequestAgent agent)
        {
            try
            {
                // Carries no result; it only signals OnRequestExecuted.
                Action callback = () =>
                {
                    OnRequestExecuted();
                };

                agent.DetachLocationListener(OwningView, onLocationChangedCallback, callback);
            }
            catch (Exception exception)
            {
                // Synchronous agent errors are rethrown, with the agent's exception as the inner
                // exception.
                throw new Exception("Failed to detach location listener.", exception);
            }
        }

        public override void CompleteRequest()
        {
            onDetachedCallback();
        }
    }
}
