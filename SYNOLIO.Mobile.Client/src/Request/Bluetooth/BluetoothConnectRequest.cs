/*
 * Connects to a Bluetooth device by address and name through an agent, in two steps.
 * ExecuteRequest starts the connect and records the agent's success flag. CompleteRequest then
 * passes that flag to the caller's connectResult. Received data goes straight from the agent to
 * onDataReceived, without passing through this request.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client.Controller;
using System;

namespace SYNOLIO.Mobile.Client.Request.Bluetooth
{
    public class BluetoothConnectRequest : Request<IBluetoothConnectRequestAgent>
    {
        private readonly Action<bool> connectResult;
        private readonly Action<byte[]> onDataReceived;
        /// <summary>
        /// Holds the agent's answer between the two steps; it is false until the agent reports.
        /// </summary>
        private bool connectSuccess;

        private readonly string deviceAddress;
	    private readonly string deviceName;

        public BluetoothConnectRequest(IBroadcastController broadcastController, IController owner, string deviceAddress, string deviceName, Action<bool> connectResult, Action<byte[]> onDataReceived)
			: base(broadcastController, owner)
        {
            this.deviceAddress = deviceAddress;
	        this.deviceName = deviceName;
            this.connectResult = connectResult;
            this.onDataReceived = onDataReceived;
        }

        public override void ExecuteRequest(IBluetoothConnectRequestAgent agent)
        {
            try
            {
                // This local shadows the field of the same name. The agent gets this wrapper,
                // never the caller's callback directly.
                Action<bool> connectResult = (success) =>
                {
                    connectSuccess = success;
                    OnRequestExecuted();
                };

                agent.BluetoothConnect(OwningView, deviceAddress, deviceName, connectResult, onDataReceived);
            }
            catch(Exception e)
            {
                throw new Exception("Error while attempting bluetooth connect", e);
            }
        }

        public override void CompleteRequest()
        {
            if (connectResult != null)
            {
                connectResult(connectSuccess);
            }
        }
    }
}
