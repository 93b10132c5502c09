/*
 * Android agent for the Bluetooth disconnect request. It passes the owner and boolean callback
 * straight to BluetoothService.Instance.Disconnect, so any success or failure reporting comes from
 * that service.
 */
using System;
using SYNOLIO.Mobile.Client.Request;
using SYNOLIO.Mobile.Client.Request.Bluetooth;
using SYNOLIO.Broadcast;

namespace SYNOLIO.Mobile.Client.Android.Request.Bluetooth
{
    public class BluetoothDisconnectRequestAgent : RequestAgent<BluetoothDisconnectRequest>, IBluetoothDisconnectRequestAgent
    {
        public BluetoothDisconnectRequestAgent(IBroadcastController broadcastController, IRequestManager requestManager) : base(broadcastController, requestManager)
        {
        }

        public void BluetoothDisconnect(object owner, Action<bool> callback)
        {
            BluetoothService.Instance.Disconnect(owner, callback);
        }
    }
}
