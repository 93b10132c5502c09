/*
 * Handles enable-Bluetooth requests by forwarding to the shared BluetoothService, which calls back
 * at once or after the system enable prompt returns to the owning activity.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client.Request;
using SYNOLIO.Mobile.Client.Request.Bluetooth;
using System;

namespace SYNOLIO.Mobile.Client.Android.Request.Bluetooth
{
    public class EnableBluetoothRequestAgent : RequestAgent<EnableBluetoothRequest>, IEnableBluetoothRequestAgent
    {
        public EnableBluetoothRequestAgent(IBroadcastController broadcastController, IRequestManager requestManager) :
            base(broadcastController, requestManager)
        {
        }

        public void EnableBluetooth(object owner, Action<bool> callback)
        {
            BluetoothService.Instance.EnableBluetooth(owner, callback);
        }
    }
}
