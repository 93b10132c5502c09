/*
 * Asks for a placed request by agent interface type and id. The handler writes the request it
 * finds into the settable Request property, which is null until then.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client.Request;
using System;

namespace SYNOLIO.Mobile.Client.Broadcast.Request
{
    public class GetRequestMessage : BroadcastMessage
    {
        public Type RequestAgentInterfaceType { get; private set; }
        public int RequestId { get; private set; }
        public IRequest Request { get; set; }

        public GetRequestMessage(Type requestAgentInterfaceType, int requestId)
        {
            RequestAgentInterfaceType = requestAgentInterfaceType;
            RequestId = requestId;
        }
    }
}
