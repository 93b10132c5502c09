/*
 * Turns each disconnect broadcast into a request that the request manager queues and later runs
 * against an IDisconnectTcpHardwareServiceClientRequestAgent.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client.Request;

namespace SYNOLIO.Mobile.Client.HardwareIntegration
{
	public class DisconnectTcpHardwareServiceClientMessageHandler : BroadcastMessageHandler<DisconnectTcpHardwareServiceClientMessage>
	{
		private readonly IRequestManager requestManager;
		
		public DisconnectTcpHardwareServiceClientMessageHandler(IRequestManager requestManager)
		{
			this.requestManager = requestManager;
		}
		
		public override void HandleBroadcastMessage(DisconnectTcpHardwareServiceClientMessage message)
		{
			// BroadcastController comes from the base handler, while the message's owner and
			// callback reach the request unchanged.
			requestManager.PlaceRequest<IDisconnectTcpHardwareServiceClientRequestAgent>(new DisconnectTcpHardwareServiceClientRequest(BroadcastController, message.Owner, message.DisconnectResult));
		}
	}
}
