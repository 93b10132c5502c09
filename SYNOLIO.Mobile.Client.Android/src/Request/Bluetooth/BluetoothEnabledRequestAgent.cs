/*
 * Android agent that answers whether Bluetooth is enabled by forwarding the owner and callback to
 * the shared BluetoothService instance. The agent holds no state and makes no checks of its own.
 */
using System;
using SYNOLIO.Mobile.Client.Request;
using SYNOLIO.Mobile.Client.Request.Bluetooth;
using SYNOLIO.Broadcast;

namespace SYNOLIO.Mobile.Client.Android.Request.Bluetooth
{
    public class BluetoothEnabledRequestAgent : RequestAgent<BluetoothEnabledRequest>, IBluetoothEnabledRequestAgent
    {
        public BluetoothEnabledRequestAgent(IBroadcastController broadcastController, IRequestManager requestManager) : base(broadcastController, requestManager)
        {
        }

        public void IsBluetoothEnabled(object owner, Action<bool> callback)
        {
            BluetoothService.Instance.IsBluetoothEnabled(owner, callback);
        }
    }
}
