/*
 * Printer setup form that lists Bluetooth devices and can preselect one by name. Handlers for Save
 * read back the chosen device and the label width.
 */
using SYNOLIO.Mobile.Client.View;
using SYNOLIO.Mobile.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.View
{
    public interface IPrinterSetupView : IView
    {
        Action Cancel { get; set; }
        Action Save { get; set; }
        void SetBluetoothDevices(IList<BluetoothDevice> devices);
        void SetLabelWidth(int width);
        void SetSelectedDevice(string devicename);
        int GetLabelWidth();
        BluetoothDevice GetSelectedDevice();
    }
}
