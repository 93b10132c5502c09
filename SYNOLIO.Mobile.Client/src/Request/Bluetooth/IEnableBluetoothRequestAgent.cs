/*
 * Requests that Bluetooth be turned on; the outcome comes back as a bool through the callback.
 */
namespace SYNOLIO.Mobile.Client.Request.Bluetooth
{
    public interface IEnableBluetoothRequestAgent : IRequestAgent<EnableBluetoothRequest>
    {
        void EnableBluetooth(object owner, Action<bool> callback);
    }
}
