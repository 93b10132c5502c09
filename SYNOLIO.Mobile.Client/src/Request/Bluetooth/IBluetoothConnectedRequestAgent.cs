/*
 * Asks whether a Bluetooth link is up; the answer arrives through the bool callback, not as a
 * return value.
 */
namespace SYNOLIO.Mobile.Client.Request.Bluetooth
{
    public interface IBluetoothConnectedRequestAgent : IRequestAgent<BluetoothConnectedRequest>
    {
        void IsBluetoothConnected(object owner, Action<bool> callback);
    }
}
