/*
 * Android implementation of the Bluetooth connect request. The agent adds no logic of its own and
 * hands the owner, device address, device name and both callbacks unchanged to the shared
 * BluetoothService instance.
 */
using System;
using SYNOLIO.Mobile.Client.Request;
using SYNOLIO.Mobile.Client.Request.Bluetooth;
using SYNOLIO.Broadcast;

namespace SYNOLIO.Mobile.Client.Android.Request.Bluetooth
{
    public class BluetoothConnectRequestAgent : RequestAgent<BluetoothConnectRequest>, IBluetoothConnectRequestAgent
    {
        public BluetoothConnectRequestAgent(IBroadcastController broadcastController, IRequestManager requestManager) : base(broadcastController, requestManager)
        {
        }

        public void BluetoothConnect(object owner, String deviceAddress, string deviceName, Action<bool> connectSuccess, Action<byte[]> onDataReceived)
        {
            BluetoothService.Instance.ConnectDevice(owner, deviceAddress, deviceName, connectSuccess, onDataReceived);
        }
    }
}
