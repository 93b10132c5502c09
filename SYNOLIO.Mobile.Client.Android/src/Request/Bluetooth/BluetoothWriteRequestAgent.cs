/*
 * Handles Bluetooth write requests by passing owner, data and callback straight to the shared
 * BluetoothService, whose current connection decides the result; the callback gets false when
 * nothing is connected.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client.Request;
using SYNOLIO.Mobile.Client.Request.Bluetooth;
using System;

namespace SYNOLIO.Mobile.Client.Android.Request.Bluetooth
{
    public class BluetoothWriteRequestAgent : RequestAgent<BluetoothWriteRequest>, IBluetoothWriteRequestAgent
    {
        public BluetoothWriteRequestAgent(IBroadcastController broadcastController, IRequestManager requestManager) :
            base(broadcastController, requestManager)
        {
        }
        public void BluetoothWrite(object owner, byte[] data, Action<bool> callback)
        {
            BluetoothService.Instance.WriteData(owner, data, callback);
        }
    }
}
