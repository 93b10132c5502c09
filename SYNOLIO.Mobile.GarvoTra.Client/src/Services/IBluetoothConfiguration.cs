/*
 * Read-only Bluetooth settings for barcode, printer and RFID devices; the device type enums come
 * from GarvoTraConfigurationCollection through the static using.
 */
using static SYNOLIO.Mobile.GarvoTra.Client.GarvoTraConfigurationCollection;

namespace SYNOLIO.Mobile.GarvoTra.Client.Services
{
    public interface IBluetoothConfiguration
    {
        string BluetoothBarcodeDevice { get; }
        bool BluetoothBarcodeDeviceEnabled { get; }
        string BluetoothPrinterDevice { get; }
        string BluetoothPrinterDeviceAddress { get; }
        BluetoothRFIDDeviceTypes BluetoothRFIDDeviceType { get; }
        string BluetoothRFIDDevice { get; }
        BluetoothPrinterDeviceTypes BluetoothPrinterDeviceType { get; }
    }
}
