/*
 * Fetches the paired Bluetooth devices and passes them to the callback as a list.
 */
using SYNOLIO.Mobile.Entity;

namespace SYNOLIO.Mobile.Client.Request.Bluetooth
{
    public interface IGetPairedDevicesRequestAgent : IRequestAgent<GetPairedDevicesRequest>
    {
        void GetPairedDevices(object owner, Action<IList<BluetoothDevice>> callback);
    }
}
