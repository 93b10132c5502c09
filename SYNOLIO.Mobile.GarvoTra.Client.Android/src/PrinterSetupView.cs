/*
 * Activity screen where the user picks a Bluetooth printer from a spinner and enters a label
 * width, exposed through IPrinterSetupView. A caller fills the spinner with SetBluetoothDevices
 * before calling SetSelectedDevice or GetSelectedDevice, since both index into the list that
 * method stores. The toolbar Home button, the system back press and the save menu item are
 * forwarded to the Cancel and Save actions the caller assigns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SYNOLIO.Mobile.GarvoTra.Client.View;
using SYNOLIO.Mobile.Client.Android;
using SYNOLIO.Mobile.Entity;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Activity;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android
{
    public class PrinterSetupView : MobileActivity, IPrinterSetupView
    {
        /// <summary>
        /// Device list backing the spinner; its indices match spinner positions, which is how a
        /// selection maps back to a device.
        /// </summary>
        private IList<BluetoothDevice> _devices;

        public Action Cancel { get; set; }
        public Action Save { get; set; }

        protected override void OnCreateActivity(Bundle bundle)
        {
            base.OnCreateActivity(bundle);
            SetContentView(Resource.Layout.PrinterSetup);
            Title = Resources.GetString(Resource.String.PrinterSetup);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);

            // Routes the system back press through DoBack, so it behaves like the Home button when
            // Cancel is set.
            OnBackPressedDispatcher.AddCallback(this, new BackPressedCallback(DoBack, true));
        }

        protected override void UpdateStatus(string message)
        {
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.MenuPrinterSetup, menu);

            return base.OnCreateOptionsMenu(menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case global::Android.Resource.Id.Home:
                    if (Cancel != null)
                    {
                        Cancel();
                    }

                    break;
                case Resource.Id.printerSetupSave:
                    if (Save != null)
                    {
                        Save();
                    }

                    break;

                default:
                    return base.OnOptionsItemSelected(item);
            }

            // Handled items still pass through to the base implementation after their action has
            // been invoked.
            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// Falls back to closing the activity when no Cancel action has been assigned.
        /// </summary>
        private void DoBack()
        {
            if (Cancel != null)
            {
                Cancel();
            }
            else
            {
                Close();
            }
        }

        public BluetoothDevice GetSelectedDevice()
        {
            var devicesSpinner = FindViewById<global::Android.Widget.Spinner>(Resource.Id.printerSetupDevices);
            // A position outside the stored list, such as -1 when nothing is selected, yields
            // null.
            var selectedIndex = devicesSpinner.SelectedItemPosition;
            if (selectedIndex >= 0 && selectedIndex < _devices.Count)
            {
                return _devices[selectedIndex];
            }

            return null;
        }

        public int GetLabelWidth()
        {
            var width = 0;
            var labelWidthtx = FindViewById<EditText>(Resource.Id.labelWidth);
            // Empty text reads as 0; any other text is converted with Convert.ToInt32.
            if (!string.IsNullOrEmpty(labelWidthtx.Text))
            {
                width = Convert.ToInt32(labelWidthtx.Text);
            }
            return width;
        }

        public void SetLabelWidth(int width)
        {
            var labelWidth = FindViewById<EditText>(Resource.Id.labelWidth);
            // A width of 0 or less shows 832 instead of the value passed.
            labelWidth.Text = width > 0 ? width.ToString() : "832";
        }

        public void SetSelectedDevice(string devicename)
        {
            var selectedIndex = 0;
            // Selects the first device whose Name matches exactly; with no match the spinner
            // selection is left unchanged.
            for (selectedIndex = 0; selectedIndex < _devices.Count; selectedIndex++)
            {
                var info = _devices[selectedIndex];
                if (info.Name == devicename)
                {
                    var devicesSpinner = FindViewById<global::Android.Widget.Spinner>(Resource.Id.printerSetupDevices);
                    devicesSpinner.SetSelection(selectedIndex);
                    break;
                }
            }
        }

        public void SetBluetoothDevices(IList<BluetoothDevice> devices)
        {
            _devices = devices;

            // Spinner labels are the device names in list order, so position i shows _devices[i].
            var values = _devices.Select(x => x.Name).ToArray();

            var adapter = new ArrayAdapter<string>(this, global::Android.Resource.Layout.SimpleSpinnerItem, values);
            adapter.SetDropDownViewResource(global::Android.Resource.Layout.SimpleSpinnerDropDownItem);
            var devicesSpinner = FindViewById<global::Android.Widget.Spinner>(Resource.Id.printerSetupDevices);
            devicesSpinner.Adapter = adapter;
        }
    }
}
