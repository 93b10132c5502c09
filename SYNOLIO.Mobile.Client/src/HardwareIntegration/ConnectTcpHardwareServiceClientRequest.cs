/*
 * Asks the agent to connect, stores the boolean it reports, and hands that value to the caller's
 * callback. ExecuteRequest gives the agent a callback that records the result and then signals
 * OnRequestExecuted; CompleteRequest forwards whatever value is stored at that moment.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client.Controller;
using SYNOLIO.Mobile.Client.Request;
using System;

namespace SYNOLIO.Mobile.Client.HardwareIntegration
{
	public class ConnectTcpHardwareServiceClientRequest : Request<IConnectTcpHardwareServiceClientRequestAgent>
	{

		/// <summary>
		/// Defaults to false until the agent's callback sets it.
		/// </summary>
		bool connectResult;
		readonly Action<bool> connectTcpHardwareServiceRequestCallback;

		public ConnectTcpHardwareServiceClientRequest(IBroadcastController broadcastController, IController owner, Action<bool> connectTcpHardwareServiceRequestCallback)
		: base(broadcastController, owner)
		{
			this.connectTcpHardwareServiceRequestCallback = connectTcpHardwareServiceRequestCallback;
		}

		public override void ExecuteRequest(IConnectTcpHardwareServiceClientRequestAgent agent)
		{
			try
			{
				// The agent may answer later; storing the result before signalling means
				// completion sees the reported value.
				Action<bool> isConnectedRequestDelegate = (bool connectResult) =>
				{
					this.connectResult = connectResult;
					OnRequestExecuted();
				};
				agent.ConnectTcpHardwareServiceClient(OwningView, isConnectedRequestDelegate);

			}
			catch (System.Exception exception)
			{
				// Only exceptions raised while the agent call is on the stack are wrapped; the
				// original becomes the inner exception.
				throw new System.Exception("Could not connect hardware services.", exception);
			}
		}

		public override void CompleteRequest()
		{
			// A null callback turns completion into a no-op.
			if (connectTcpHardwareServiceRequestCallback != null)
			{
				connectTcpHardwareServiceRequestCallback(connectResult);
			}
		}
	}
}
