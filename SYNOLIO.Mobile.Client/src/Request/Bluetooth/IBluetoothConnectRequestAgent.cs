/*
 * Connects to a device by address and name; success comes back as a bool, and incoming bytes go to
 * onDataReceived, which has the same shape as IRFIDReader.ProcessReceivedData.
 */
namespace SYNOLIO.Mobile.Client.Request.Bluetooth
{
    public interface IBluetoothConnectRequestAgent : IRequestAgent<BluetoothConnectRequest>
    {
        void BluetoothConnect(object owner, string deviceAddress, string deviceName, Action<bool> callback, Action<byte[]> onDataReceived);
    }
}
