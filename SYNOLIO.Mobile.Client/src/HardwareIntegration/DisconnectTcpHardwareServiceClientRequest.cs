/*
 * Asks the agent to disconnect, keeps the boolean it reports, and passes that value to the
 * caller's callback at completion. ExecuteRequest gives the agent a callback that stores the
 * result and then signals OnRequestExecuted; CompleteRequest forwards the stored value, which
 * stays false if the agent has not answered.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client.Controller;
using SYNOLIO.Mobile.Client.Request;
using System;

namespace SYNOLIO.Mobile.Client.HardwareIntegration
{
	public class DisconnectTcpHardwareServiceClientRequest : Request<IDisconnectTcpHardwareServiceClientRequestAgent>
	{

		/// <summary>
		/// Defaults to false until the agent's callback sets it.
		/// </summary>
		bool disconnectResult;
		readonly Action<bool> disconnectTcpHardwareServiceRequestCallback;

		public DisconnectTcpHardwareServiceClientRequest(IBroadcastController broadcastController, IController owner, Action<bool> disconnectTcpHardwareServiceRequestCallback)
		: base(broadcastController, owner)
		{
			this.disconnectTcpHardwareServiceRequestCallback = disconnectTcpHardwareServiceRequestCallback;
		}

		public override void ExecuteRequest(IDisconnectTcpHardwareServiceClientRequestAgent agent)
		{
			try
			{
				// Receives the disconnect result from the agent and stores it before signalling,
				// so completion reads the reported value.
				Action<bool> isConnectedRequestDelegate = (bool disconnectResult) =>
				{
					this.disconnectResult = disconnectResult;
					OnRequestExecuted();
				};
				agent.DisconnectTcpHardwareServiceClient(OwningView, isConnectedRequestDelegate);

			}
			catch (System.Exception exception)
			{
				// Only exceptions thrown while the agent call is on the stack are wrapped; the
				// original becomes the inner exception.
				throw new System.Exception("Could not disconnect hardware services.", exception);
			}
		}

		public override void CompleteRequest()
		{
			// A null callback turns completion into a no-op.
			if (disconnectTcpHardwareServiceRequestCallback != null)
			{
				disconnectTcpHardwareServiceRequestCallback(disconnectResult);
			}
		}
	}
}
