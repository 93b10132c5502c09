/*
 * Drops the Bluetooth link and reports the outcome as a bool through the callback.
 */
namespace SYNOLIO.Mobile.Client.Request.Bluetooth
{
    public interface IBluetoothDisconnectRequestAgent : IRequestAgent<BluetoothDisconnectRequest>
    {
        void BluetoothDisconnect(object owner, Action<bool> callback);
    }
}
