/*
 * Writes a byte array to the connected Bluetooth device through an agent. The agent's success flag
 * is reported to the caller's callback in CompleteRequest.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client.Controller;
using System;

namespace SYNOLIO.Mobile.Client.Request.Bluetooth
{
    public class BluetoothWriteRequest : Request<IBluetoothWriteRequestAgent>
    {
        private readonly Action<bool> callback;
        /// <summary>
        /// Kept as the same array reference the caller passed, so any change the caller makes to it
        /// before the agent reads it is seen by the write.
        /// </summary>
        private readonly byte[] data;
        private bool success;

        public BluetoothWriteRequest(IBroadcastController broadcastController, IController owner, byte[] data, Action<bool> callback)
            : base(broadcastController, owner)
        {
            this.callback = callback;
            this.data = data;
        }

        public override void ExecuteRequest(IBluetoothWriteRequestAgent agent)
        {
            try
            {
                Action<bool> callback = (success) =>
                {
                    this.success = success;
                    OnRequestExecuted();
                };

                agent.BluetoothWrite(OwningView, data, callback);
            }
            catch(Exception e)
            {
                // The agent's exception is kept as the inner exception, under a message naming the
                // write.
                throw new Exception("Error while writing to bluetooth device", e);
            }
        }

        public override void CompleteRequest()
        {
            if (callback != null)
            {
                callback(success);
            }
        }
    }
}
