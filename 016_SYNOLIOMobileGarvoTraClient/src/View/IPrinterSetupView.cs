using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Broadcast.Bluetooth;
using SYNOLIO.Mobile.Client.Broadcast.Dialog;
using SYNOLIO.Mobile.Client.Broadcast.IO;
using SYNOLIO.Mobile.Client.Controller;
using SYNOLIO.Mobile.Client.View;
using SYNOLIO.Mobile.Entity;
using SYNOLIO.Mobile.GarvoTra.Client.Resources;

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
