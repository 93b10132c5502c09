/*
 * Android agent for the Bluetooth connected-state query. It forwards the owner and result callback
 * unchanged to the shared BluetoothService instance and keeps no state of its own.
 */
using System;
using SYNOLIO.Mobile.Client.Request;
using SYNOLIO.Mobile.Client.Request.Bluetooth;
using SYNOLIO.Broadcast;

namespace SYNOLIO.Mobile.Client.Android.Request.Bluetooth
{
    public class BluetoothConnectedRequestAgent : RequestAgent<BluetoothConnectedRequest>, IBluetoothConnectedRequestAgent
    {
        public BluetoothConnectedRequestAgent(IBroadcastController broadcastController, IRequestManager requestManager) : base(broadcastController, requestManager)
        {
        }

        public void IsBluetoothConnected(object owner, Action<bool> callback)
        {
            BluetoothService.Instance.IsConnected(owner, callback);
        }
    }
}
