/*
 * Turns each connect broadcast into a request that the request manager queues and later runs
 * against an IConnectTcpHardwareServiceClientRequestAgent.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client.Request;

namespace SYNOLIO.Mobile.Client.HardwareIntegration
{
	public class ConnectTcpHardwareServiceClientMessageHandler : BroadcastMessageHandler<ConnectTcpHardwareServiceClientMessage>
	{
		private readonly IRequestManager requestManager;
		
		public ConnectTcpHardwareServiceClientMessageHandler(IRequestManager requestManager)
		{
			this.requestManager = requestManager;
		}
		
		public override void HandleBroadcastMessage(ConnectTcpHardwareServiceClientMessage message)
		{
			// BroadcastController comes from the base handler, while the message's owner and
			// callback reach the request unchanged.
			requestManager.PlaceRequest<IConnectTcpHardwareServiceClientRequestAgent>(new ConnectTcpHardwareServiceClientRequest(BroadcastController, message.Owner, message.ConnectResult));
		}
	}
}
