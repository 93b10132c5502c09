/*
 * Sends a byte array over Bluetooth and reports a bool; the data has the same byte[] shape as
 * IRFIDReader.SendData.
 */
namespace SYNOLIO.Mobile.Client.Request.Bluetooth
{
    public interface IBluetoothWriteRequestAgent : IRequestAgent<BluetoothWriteRequest>
    {
        void BluetoothWrite(object owner, byte[] data, Action<bool> callback);
    }
}
