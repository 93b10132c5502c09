/*
 * Handles paired-device requests by fetching the bonded-device list from the shared
 * BluetoothService and passing it to the callback synchronously; the list is empty when permission
 * or the adapter is missing.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client.Request;
using SYNOLIO.Mobile.Client.Request.Bluetooth;
using SYNOLIO.Mobile.Entity;
using System;
using System.Collections.Generic;

namespace SYNOLIO.Mobile.Client.Android.Request.Bluetooth
{
    public class GetPairedDevicesRequestAgent : RequestAgent<GetPairedDevicesRequest>, IGetPairedDevicesRequestAgent
    {
        public GetPairedDevicesRequestAgent(IBroadcastController broadcastController, IRequestManager requestManager) :
            base(broadcastController, requestManager)
        {
        }

        public void GetPairedDevices(object owner, Action<IList<BluetoothDevice>> callback)
        {
            callback(BluetoothService.Instance.GetPairedDevices(owner));
        }
    }
}
