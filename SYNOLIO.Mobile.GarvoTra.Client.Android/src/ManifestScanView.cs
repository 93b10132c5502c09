/*
 * Lets the user pick a material profile, scan or type a manifest barcode, and pass save actions
 * back to the caller. SetMaterialProfiles fills the profile list and the spinner. After that,
 * SetMaterialProfile and spinner selection events copy the chosen profile's details into read-only
 * fields. A scan writes the barcode field on the UI thread and then raises BarcodeScanned. Back
 * and Home go to Cancel, and the Closed event is passed on to OnViewClosed.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;

using SYNOLIO.Mobile.GarvoTra.Client.View;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client.Android;
using SYNOLIO.Mobile.Client.Android.Request.Barcode;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android
{
    /// <summary>
    /// Activity for scanning a manifest label barcode against a chosen material profile.
    /// Save-and-reset and save-and-close are handed to the callbacks; the view itself stores
    /// nothing.
    /// </summary>
    public class ManifestScanView : MobileActivity, IManifestScanView, global::Android.Widget.AdapterView.IOnItemSelectedListener
    {
        /// <summary>
        /// Starts empty, so GetMaterialProfile returns null and a refresh does nothing until
        /// SetMaterialProfiles is called. Its order must match the spinner rows.
        /// </summary>
        private IList<CustomerSiteManifestMaterialProfileEntity> _profiles = new List<CustomerSiteManifestMaterialProfileEntity>();

        public Action OnViewClosed { get; set; }

        public Action Cancel { get; set; }

        public Action SaveAndReset { get; set; }

        public Action SaveAndClose { get; set; }

        /// <summary>
        /// Raised only when a scan succeeds; typing a barcode by hand does not raise it.
        /// </summary>
        public Action BarcodeScanned { get; set; }

        protected override void OnCreateActivity(Bundle bundle)
        {
            base.OnCreateActivity(bundle);

            SetContentView(Resource.Layout.ManifestScanView);

            Title = Resources.GetString(Resource.String.Title_ManifestScan);

            SupportActionBar.SetDisplayHomeAsUpEnabled(true);

            var scanButton = FindViewById<Button>(Resource.Id.ManifestScanView_ScanButton);
            // Each press starts a separate scan. Earlier scans are not cancelled, so any of them
            // that succeeds still overwrites the field.
            scanButton.Click += (s, e) =>
            {
                StartScanning();
            };

            var closeButton = FindViewById<Button>(Resource.Id.ManifestScanView_CloseButton);
            // The button only invokes the callback and does not close the activity. With no
            // SaveAndClose set, pressing it does nothing.
            closeButton.Click += (s, e) =>
            {
                SaveAndClose?.Invoke();
            };

            var resetButton = FindViewById<Button>(Resource.Id.ManifestScanView_ResetButton);
            // Like the close button, this neither clears the fields nor stores anything; the
            // handler decides what to reset.
            resetButton.Click += (s, e) =>
            {
                SaveAndReset?.Invoke();
            };

            Closed += OnClosed;

            // The system back press is routed to DoBack, so a Cancel handler takes the place of
            // the default close.
            OnBackPressedDispatcher.AddCallback(this, new BackPressedCallback(DoBack, true));
        }

        private void OnClosed(object sender, EventArgs e)
        {
            OnViewClosed?.Invoke();
        }

        /// <summary>
        /// Status messages are not shown on this screen.
        /// </summary>
        protected override void UpdateStatus(string message)
        {
        }

        public override bool OnOptionsItemSelected(global::Android.Views.IMenuItem item)
        {
            switch (item.ItemId)
            {
                // Unlike DoBack, Home with no Cancel set does not call Close; it only falls
                // through to the base handler.
                case global::Android.Resource.Id.Home:
                    Cancel?.Invoke();
                    break;
                default:
                    return base.OnOptionsItemSelected(item);
            }

            return base.OnOptionsItemSelected(item);
        }

        private void DoBack()
        {
            if (Cancel != null)
            {
                Cancel.Invoke();
                return;
            }
            // Reached only when no Cancel handler is set.
            Close();
        }

        public CustomerSiteManifestMaterialProfileEntity GetMaterialProfile()
        {
            var list = FindViewById<Spinner>(Resource.Id.ManifestScanView_MaterialProfileSpinner);
            var selectedIndex = list.SelectedItemPosition;
            // SelectedItemPosition is -1 when nothing is selected, for example with an empty list,
            // so that case and any stale position both give null.
            if (selectedIndex >= 0 && selectedIndex < _profiles.Count)
            {
                return _profiles[selectedIndex];
            }
            return null;
        }

        public string GetBarcode()
        {
            var text = FindViewById<EditText>(Resource.Id.ManifestScanView_BarcodeText);
            // The raw field text is returned untrimmed and may be empty; checking it is left to
            // the caller.
            return text.Text;
        }

        public void SetBarcode(string barcode)
        {
            var text = FindViewById<EditText>(Resource.Id.ManifestScanView_BarcodeText);
            text.Text = barcode;
        }

        /// <summary>
        /// Matches on ManifestMaterialProfileId and still refreshes when nothing matches. Profile
        /// must not be null.
        /// </summary>
        public void SetMaterialProfile(CustomerSiteManifestMaterialProfileEntity profile)
        {
            int index = 0;
            for (index = 0; index < _profiles.Count; ++index)
            {
                var entity = _profiles[index];
                if (entity.ManifestMaterialProfileId == profile.ManifestMaterialProfileId)
                {
                    var list = FindViewById<Spinner>(Resource.Id.ManifestScanView_MaterialProfileSpinner);
                    list.SetSelection(index);
                    break;
                }
            }
            // Android raises no selection event when SetSelection picks the row already selected,
            // so this explicit refresh keeps the fields current in that case too.
            RefreshProfileAttributes();
        }

        public void SetMaterialProfiles(IList<CustomerSiteManifestMaterialProfileEntity> profiles)
        {
            // The list is kept by reference but the adapter gets a copied array of descriptions.
            // If the list is reordered after this call, its positions no longer match the spinner.
            _profiles = profiles;
            var data = _profiles.Select(x => x.Description).ToArray();

            var adapter = new ArrayAdapter<string>(this, global::Android.Resource.Layout.SimpleSpinnerItem, data);
            adapter.SetDropDownViewResource(global::Android.Resource.Layout.SimpleSpinnerDropDownItem);

            var listView = FindViewById<Spinner>(Resource.Id.ManifestScanView_MaterialProfileSpinner);
            listView.Adapter = adapter;
            // Registering the listener is what makes later selections call OnItemSelected and
            // refresh the profile fields.
            listView.OnItemSelectedListener = this;
        }

        /// <summary>
        /// May be called from a background thread, so the toast is posted to the UI thread. labelId
        /// fills the format slot of the success message.
        /// </summary>
        public void ShowSaveSuccess(string labelId)
        {
            RunOnUiThread(() =>
            {
                // The success text is a resource format string with a single placeholder, which
                // here receives labelId.
                string str = string.Format(Resources.GetString(Resource.String.Message_Manifest_Print_Scan_Success),
                   labelId);
                ShowToast(str, SYNOLIO.Mobile.Client.IToastDuration.Short, SYNOLIO.Mobile.Client.IToastType.Success);
            });
        }
        /// <summary>
        /// Each press builds a new scanner. The result arrives through a callback, so the field
        /// update and BarcodeScanned are posted to the UI thread.
        /// </summary>
        private void StartScanning()
        {
            // The scanner is built from the application context rather than from this activity.
            var request = new BarcodeScanner(this.Application);
            request.ScanSuccess = (string result) =>
            {
                RunOnUiThread(() =>
                {
                    var barcodeText = FindViewById<EditText>(Resource.Id.ManifestScanView_BarcodeText);
                    barcodeText.Text = result;
                    // BarcodeScanned is raised only after the text has been set, so a handler that
                    // calls GetBarcode sees the new value.
                    BarcodeScanned?.Invoke();
                });
            };
            request.Scan();
        }

        public void OnItemSelected(AdapterView parent, global::Android.Views.View view, int position, long id)
        {
            // Events with a null view, such as those raised while an adapter is being attached,
            // are ignored.
            if (view != null && parent != null)
            {
                switch (parent.Id)
                {
                    // Only the profile spinner is handled; this screen has no other spinner that
                    // registers this listener.
                    case Resource.Id.ManifestScanView_MaterialProfileSpinner:
                        RefreshProfileAttributes();
                        break;

                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Copies the selected profile's material and container type text into the read-only
        /// fields. An out-of-range selection leaves them unchanged.
        /// </summary>
        private void RefreshProfileAttributes()
        {
            var list = FindViewById<Spinner>(Resource.Id.ManifestScanView_MaterialProfileSpinner);
            var selectedIndex = list.SelectedItemPosition;
            if (selectedIndex >= 0 && selectedIndex < _profiles.Count)
            {
                var profile = _profiles[selectedIndex];
                FindViewById<TextView>(Resource.Id.ManifestScanView_Material).Text = profile.Material;
                // The container type shown is the profile's own text, not a lookup by id, so no
                // other list has to be loaded first.
                FindViewById<TextView>(Resource.Id.ManifestScanView_ContainerType).Text = profile.ContainerType;
            }
        }

        /// <summary>
        /// With nothing selected, the fields keep whatever the last refresh wrote.
        /// </summary>
        public void OnNothingSelected(AdapterView parent)
        {
        }
    }
}
