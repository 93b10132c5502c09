/*
 * Runs the helper login screen, where a helper signs in by scanning a QR code. The scan button
 * starts a BarcodeScanner, turns the scanned text into a HelperLoginModel and hands it to whatever
 * callback is stored in ScanQrResult; IsScannerActive is raised while the scan runs. A nested
 * dialog builds the same kind of model from typed route, vehicle and username fields and sends it
 * to the callback it copied from the activity. The toolbar Home button and the system back button
 * both reach DoBack, which closes the activity.
 */
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using System;
using SYNOLIO.Mobile.GarvoTra.Client.Controller;
using SYNOLIO.Mobile.GarvoTra.Client.View;
using SYNOLIO.Mobile.Client.Android.Mvvm;
using SYNOLIO.Mobile.Client.Android.Widgets;
using Android.Content;
using SYNOLIO.Mobile.Client.Android;
using SYNOLIO.Mobile.Client.Android.Request.Barcode;
using SYNOLIO.Mobile.GarvoTra.Client.Models;
using Environment = Android.OS.Environment;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Util;
using AndroidX.Fragment.App;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android
{
    /// <summary>
    /// The login page for the helper
    /// </summary>
    public class HelperLoginView : MvvmActivity<HelperLoginController>, IHelperLoginView
    {
        public Action<HelperLoginModel> ScanQrResult { get; set; }

        public bool IsScannerActive { get; set; }

        #region Constructor

        protected override void UpdateStatus(string message)
        {

        }

        #endregion Constructor

        #region Override Methods

        protected override void OnCreateActivity(Bundle bundle)
        {
            base.OnCreateActivity(bundle);

            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            SetContentView(SYNOLIO.Mobile.Client.Android.Resource.Layout.Helper_Login);
			
            FindViewById<ImageButton>(SYNOLIO.Mobile.Client.Android.Resource.Id.qr_scan_button).Click += OnScanQrClick;
            Title = Resources.GetString(Resource.String.HelperLoginView_Title);

            // Registering DoBack with the back dispatcher makes the system back button take the
            // same path as the toolbar Home button.
            OnBackPressedDispatcher.AddCallback(this,
                    new BackPressedCallback(DoBack));
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // respond to menu item selection
            if (item.ItemId == global::Android.Resource.Id.Home)
            {
                DoBack();
                // Returning true marks Home as handled, so the base class never sees it.
                return true;
            }
            return base.OnOptionsItemSelected(item);
        }

        private void DoBack()
        {
            Close();
        }

        #endregion Override Methods

        #region QR Reader

        /// <summary>
        /// Handles when the Scan QR button is clicked
        /// </summary>
        /// <param name="sender">they're the sender</param>
        /// <param name="eventArgs">event args</param>
        private async void OnScanQrClick(object sender, EventArgs eventArgs)
        {
            // The flag is raised before the scanner starts and is only lowered after the scan
            // returns and the short delay has passed.
            IsScannerActive = true;
            var scanner = new BarcodeScanner(Application);
            try
            {
                var result = await scanner.ScanAsync();
                await System.Threading.Tasks.Task.Delay(100); // keyboard bug https://github.com/zxing/zxing/issues/1170
                IsScannerActive = false;

                // A null or empty scan result invokes nothing, so the callback only ever receives
                // decoded content.
                if (!string.IsNullOrEmpty(result))
                {
                    // If no ScanQrResult is set, the decoded model is dropped.
                    ScanQrResult?.Invoke(result.Deserialize<HelperLoginModel>());
                }
            }
            catch (Exception) {
                // The catch covers the scan, the deserialization and the callback alike, so any
                // failure in them shows the same toast.
                ShowError();
            }
        }

        private void OnHelpeInitDebugClick(object sender, EventArgs eventArgs)
        {
            var dlg = HelperDebuggingDialog.NewInstance(this);
            // NewInstance copies ScanQrResult as it is at this moment, so the dialog keeps that
            // callback even if the property is reassigned later.
            dlg.Show(SupportFragmentManager, "SHOW_HELPERDEBUG_DIALOG");
        }

        private void ShowError()
        {
            Toast.MakeText(this, Resource.String.TruckDetailsView_ScannerError, ToastLength.Long).Show();
        }

        #endregion QR Reader

        /// <summary>
        /// In app alternative to scanning a helper QR code, used for debugging
        /// </summary>
        class HelperDebuggingDialog : MobileDialogFragment, MobileDialogFragment.IMobileDialogEventListener
        {
            /// <summary>
            /// Holds the delegate copied from the activity at creation; reassigning the activity's
            /// ScanQrResult afterwards does not change this field.
            /// </summary>
            public Action<HelperLoginModel> Action;

            #region Methods

            /// <summary>
            /// The dialog listens to its own buttons, which routes every click to
            /// DialogButtonClicked.
            /// </summary>
            protected override IMobileDialogEventListener DialogEventListener => this;

            public void DialogButtonClicked(MobileDialogFragment dialog, string buttonTag)
            {
                // "YES" is the tag of the setup button added in OnCreateContentView; any other
                // tag, such as "CANCEL", only dismisses the dialog.
                if (buttonTag == "YES")
                {
                    WriteDebuggingInfo();
                }
                this.Dismiss();
            }

            #endregion Methods

            #region Constructor

            public static HelperDebuggingDialog NewInstance(Activity context)
            {
                var dialog = new HelperDebuggingDialog();

                dialog.Title = "DEBUGGING HELPER MODE SETUP";
                // Only a HelperLoginView carries ScanQrResult, so any other activity is rejected
                // with an ArgumentException.
                if (!(context is HelperLoginView))
                {
                    throw new ArgumentException("Invalid context passed to dialog");
                }

                var loginCtx = (context as HelperLoginView);
                dialog.Action = loginCtx.ScanQrResult;
                return dialog;
            }

            public override global::Android.Views.View OnCreateContentView(global::Android.Views.LayoutInflater inflater, global::Android.Views.ViewGroup container, Bundle savedInstanceState)
            {
                var view = inflater.Inflate(Resource.Layout.HelperDebuggingMode_Fragment_Dialog, null, false);

                // The buttons are only added on a fresh creation, not when saved state is being
                // restored.
                if (savedInstanceState == null)
                {
                    this.AddButton(ParentContext.Resources.GetString(Resource.String.TruckAddView_Button_Cancel), "CANCEL", true);
                    this.AddButton(ParentContext.Resources.GetString(Resource.String.ViewHelperDebuggingDialog_SetupDeviceButton), "YES", true);
                }

                // With Cancelable false, back presses and outside touches do not close the dialog,
                // so it only closes through its buttons.
                this.Cancelable = false;

                return view;
            }

            #endregion Constructor

            private void WriteDebuggingInfo()
            {
                // With no callback there is nowhere to send the typed details, so an exception is
                // thrown instead.
                if(Action == null)
                {
                    throw new ArgumentException("lol nope");
                }

                // int.Parse throws on an empty or non-numeric route or vehicle id; the exception
                // leaves DialogButtonClicked before Dismiss is reached.
                var routeId = Dialog.FindViewById<EditText>(Resource.Id.ViewHelperDebuggingDialog_RoutetId).Text;
                var vehicleId = Dialog.FindViewById<EditText>(Resource.Id.ViewHelperDebuggingDialog_VehicleId).Text; 
                var username = Dialog.FindViewById<EditText>(Resource.Id.ViewHelperDebuggingDialog_Username).Text;
                
                Action?.Invoke(
                new HelperLoginModel {
                    RouteId = int.Parse(routeId),
                    VehicleId = int.Parse(vehicleId),
                    Username = username 
                });
            }
        }
    }
}
