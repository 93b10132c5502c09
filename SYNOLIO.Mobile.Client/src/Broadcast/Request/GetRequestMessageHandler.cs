/*
 * Answers GetRequestMessage by looking up a request through the request manager, whose GetRequest
 * needs the agent type as a generic argument known only at run time.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client.Request;
using System.Reflection;

namespace SYNOLIO.Mobile.Client.Broadcast.Request
{
    public class GetRequestMessageHandler : BroadcastMessageHandler<GetRequestMessage>
    {
        private readonly IRequestManager requestManager;

        public GetRequestMessageHandler(IRequestManager requestManager)
        {
            this.requestManager = requestManager;
        }

        public override void HandleBroadcastMessage(GetRequestMessage message)
        {
            // Reflection closes GetRequest<T> over the message's type. MakeGenericMethod throws if
            // that type does not implement IRequestAgent, and exceptions thrown inside are wrapped
            // by Invoke.
            MethodInfo method = this.GetType().GetMethod(nameof(GetRequest), BindingFlags.NonPublic | BindingFlags.Instance);
            MethodInfo genericMethod = method.MakeGenericMethod(message.RequestAgentInterfaceType);
            genericMethod.Invoke(this, new object[] { message });
            message.Handled = true;
        }

        private void GetRequest<T>(GetRequestMessage message) where T : IRequestAgent
        {
            message.Request = requestManager.GetRequest<T>(message.RequestId);
        }
    }
}
