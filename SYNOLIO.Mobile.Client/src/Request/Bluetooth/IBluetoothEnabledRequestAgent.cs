/*
 * Asks whether Bluetooth is switched on; the answer arrives through the callback.
 */
namespace SYNOLIO.Mobile.Client.Request.Bluetooth
{
    public interface IBluetoothEnabledRequestAgent : IRequestAgent<BluetoothEnabledRequest>
    {
        void IsBluetoothEnabled(object owner, Action<bool> callback);
    }
}
