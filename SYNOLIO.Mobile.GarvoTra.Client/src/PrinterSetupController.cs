/*
 * Lets the user pick a paired Bluetooth printer and a label width, and stores both as one JSON
 * string under a fixed key through SaveDataMessage and LoadDataMessage broadcasts. When the screen
 * is activated, it asks for the paired devices and puts a placeholder entry at the top of the
 * list. It then fills the view with the saved device name and width from GetPrinterSetup. Save
 * reads the view, writes the setup and closes the screen, while Cancel closes it without writing
 * anything.
 */
using System;
using System.Collections.Generic;
using GalaSoft.MvvmLight.Messaging;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Broadcast.Bluetooth;
using SYNOLIO.Mobile.Client.Broadcast.Dialog;
using SYNOLIO.Mobile.Client.Broadcast.IO;
using SYNOLIO.Mobile.GarvoTra.Client.Resources;
using SYNOLIO.Mobile.GarvoTra.Client.View;
using SYNOLIO.Mobile.Entity;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SYNOLIO.Mobile.Client.Controller;
using SYNOLIO.Broadcast;

namespace SYNOLIO.Mobile.GarvoTra.Client
{
    public class PrinterSetupController : GarvoTraBaseController<IPrinterSetupView>
    {
        private int _labelWidth;
        private BluetoothDevice _selectedBluetoothDevice;

        public PrinterSetupController(IBroadcastController broadcastController, IToaster toaster)
            : base(broadcastController, toaster)
        {
        }

        public override void AttachView(IPrinterSetupView viewType)
        {
            View.Cancel += OnCancel;
            View.Save += OnSave;
        }

        protected override void OnActivated(object sender, EventArgs e)
        {
            base.OnActivated(sender, e);

            //Get all our paired bluetooth devices to set to the view
            Broadcast(new GetPairedDevicesMessage(this, (pairedDevices) =>
            {
                List<BluetoothDevice> removeDups = new List<BluetoothDevice>();
                removeDups.AddRange(pairedDevices);
                // The placeholder has an empty Address, and OnSave treats an empty address as "no
                // device", so saving with it selected stores "" as the device name.
                removeDups.Insert(0, new BluetoothDevice
                {
                    Name = strings.SelectADevice + "...",
                    Address = ""
                });

                View.SetBluetoothDevices(removeDups);

                // Get the hardware setup
                int savedLabelWidth = 0;
                var savedDeviceName = "";
                var printerSetup = GetPrinterSetup();
                if (printerSetup != null)
                {
                    // These casts hold because GetPrinterSetup only ever puts a string under
                    // "device" and a boxed int under "labelWidth".
                    savedDeviceName = (string) printerSetup["device"];
                    savedLabelWidth = (int) printerSetup["labelWidth"];
                }

                View.SetLabelWidth(savedLabelWidth);
                // The saved value is the device's Name rather than its Address, because that is
                // all SavePrinterSetup stores.
                View.SetSelectedDevice(savedDeviceName);
            }));
        }

        protected override void OnDeactivated(object sender, EventArgs e)
        {
            base.OnDeactivated(sender, e);

            // Save any changed values
            _labelWidth = View.GetLabelWidth();
            _selectedBluetoothDevice = View.GetSelectedDevice();
        }

        private string GetFileKey()
        {
            // All reads and writes share this one constant key, so only one printer setup is kept.
            return string.Format("PrinterSetup");
        }

        private void SavePrinterSetup(string deviceName, int labelWidth)
        {
            // The property names here must match the keys that GetPrinterSetup reads back, e.g.
            // {"device":"P1","labelWidth":600}.
            var printerDevice = new { device = deviceName, labelWidth = labelWidth };
            string serializedDataString = JsonConvert.SerializeObject(printerDevice);
            Broadcast(new SaveDataMessage(GetFileKey(), serializedDataString, null));
        }

        /// <summary>
        /// Returns printer setup as a dictionary "{"device", "deviceName"}, {"labelWidth", labelWidth}
        /// </summary>
        public Dictionary<string, object> GetPrinterSetup()
        {
            string data = null;
            // The code reads data straight after the broadcast. If the callback has not set it by
            // then, data stays null and the defaults below are returned.
            Broadcast(new LoadDataMessage(GetFileKey(), (d) => data = d));

            var printerSetup = new Dictionary<string, object>
            {
                {"device", ""},
                {"labelWidth", 832}
            };

            if (!string.IsNullOrEmpty(data))
            {
                // The stored string must contain both "device" and "labelWidth", which
                // SavePrinterSetup always writes.
                JObject obj = JsonConvert.DeserializeObject<JObject>(data);

                string deviceName = obj["device"].ToObject<string>();
                int labelWidth = obj["labelWidth"].ToObject<int>();

                // A width of zero or less is ignored, so a stored 0 gives 832 and a stored 600
                // gives 600. The device name is taken as stored, even when it is empty.
                if (labelWidth > 0)
                    printerSetup["labelWidth"] = labelWidth;
                printerSetup["device"] = deviceName;
            }

            return printerSetup;
        }

        private void OnSave()
        {
            _labelWidth = View.GetLabelWidth();
            _selectedBluetoothDevice = View.GetSelectedDevice();

            var savedDeviceName = "";

            // A null selection or the empty-address placeholder leaves the saved name as "".
            if (_selectedBluetoothDevice != null && !string.IsNullOrEmpty(_selectedBluetoothDevice.Address))
            {
                savedDeviceName = _selectedBluetoothDevice.Name;
            }

            SavePrinterSetup(savedDeviceName, _labelWidth);
            Close();
        }

        private void OnCancel()
        {
            Close();
        }

    }
}
