/*
 * An abstract activity that walks the user through a sequence of setup pages, each shown as a
 * fragment in one container. Which pages exist comes from two flags kept in stateBundle, and the
 * page list is built from them once in OnCreateActivity. The current page is tracked only by its
 * fragment tag, the page's type name, so the live fragment is always fetched from the fragment
 * manager and its index is found by matching that name in WizardPages. OnNext validates the
 * current page and either moves forward or, past the last page, calls Save; OnBack and the system
 * back stack move backwards.
 */
using Android.App;
using Android.Bluetooth;
using Android.OS;
using Android.Views;
using Android.Widget;
using SYNOLIO.Mobile.Client.Android.Fragments;
using SYNOLIO.Mobile.Client.Android.Request.Barcode;
using SYNOLIO.Mobile.Client.Controller;
using SYNOLIO.Mobile.Client.View;
using AndroidX.Fragment.App;
using Java.Lang;
using System;
using System.Collections.Generic;
using System.Linq;
using Console = System.Console;

namespace SYNOLIO.Mobile.Client.Android
{
    public abstract class StartupWizardView : MobileActionBarActivity, IStartupWizardView
    {
        public Action Save { get; set; }
        public ConfigurationCollection ConfigurationData;

        private const string StateKey = nameof(StartupWizardView) + "_State";
        /// <summary>
        /// Holds the page-required flags so they are saved and restored together under StateKey.
        /// </summary>
        private Bundle stateBundle = new Bundle();

        private bool IsServerPageRequired { get { return stateBundle.GetBoolean(nameof(IsServerPageRequired)); } set { stateBundle.PutBoolean(nameof(IsServerPageRequired), value); } }
        private bool IsDeviceFriendlyPageRequired { get { return stateBundle.GetBoolean(nameof(IsDeviceFriendlyPageRequired)); } set { stateBundle.PutBoolean(nameof(IsDeviceFriendlyPageRequired), value); } }

        protected List<StartupWizardPage> WizardPages = new List<StartupWizardPage>();

        protected const string SAVEDSTATE_BUNDLE_CURRENT_PAGE_INDEX = "CURRENT_PAGE";
        protected string CurrentPageTag;
        /// <summary>
        /// Looks the fragment up by tag rather than keeping a reference, so a fragment recreated by
        /// the system is still found; setting it only records the type name.
        /// </summary>
        protected StartupWizardPage CurrentPage { get { return string.IsNullOrEmpty(CurrentPageTag) ? null : SupportFragmentManager.FindFragmentByTag(CurrentPageTag) as StartupWizardPage;  } set { CurrentPageTag = value == null ? null : value.GetType().Name; } }
        protected int CurrentPageIndex
        {
            get
            {
                // Yields -1 when no page is current or the tag matches no page in the list.
                return WizardPages.IndexOf(WizardPages.FirstOrDefault(p => p.GetType().Name == CurrentPageTag));
            }
        }

        public ConfigurationCollection GetConfiguration()
        {
            return ConfigurationData;
        }

        public void SetConfiguration(ConfigurationCollection configurationData)
        {
            ConfigurationData = configurationData;
            // Lets the visible page re-read the new configuration; before any page is shown, the
            // data is only stored.
            if (CurrentPage != null)
                CurrentPage.RefreshConfigurationData();
        }

        public void StartBarcodeScanning()
        {
            var barcodeScanner = new BarcodeScanner(Application);
            barcodeScanner.ScanSuccess = (result) =>
            {
                // Forwards the scanned text, which only takes effect if the server address page is
                // the one showing.
                SetServerAddress(result);
            };
            barcodeScanner.Scan();
        }

        public void SetServerAddress(string serverAddress)
        {
            // Marshals the update onto the UI thread, since it touches a fragment's views and may
            // come from a scan callback.
            if (CurrentPage is ServerAddressPage serverAddressPage)
                RunOnUiThread(() =>
                {
                    serverAddressPage.SetServerAddress(serverAddress);
                });
        }


        public string GetDeviceName()
        {
            var bluetoothAdapter = BluetoothAdapter.DefaultAdapter;
            // Returns null on a device without a Bluetooth adapter.
            return bluetoothAdapter?.Name;
        }

		protected override void OnCreateActivity(Bundle bundle)
		{
			base.OnCreateActivity(bundle);

            SetContentView(Resource.Layout.StartupWizardView);

            Title = Resources.GetString(Resource.String.StartupWizardView_Title);

            if(bundle != null)
            {
                // On recreation the saved flags replace the fresh bundle, so the page list is
                // rebuilt to match the earlier run.
                stateBundle = bundle.GetBundle(StateKey);
            }

            // The list is built in this fixed order, so when both flags are set the server page is
            // index 0 and the device name page index 1.
            if (IsServerPageRequired)
                WizardPages.Add(new ServerAddressPage());
            if (IsDeviceFriendlyPageRequired)
                WizardPages.Add(new DeviceFriendlyNamePage());

            if (bundle != null)
            {
                var currentPageIndex = bundle.GetInt(SAVEDSTATE_BUNDLE_CURRENT_PAGE_INDEX);

                // Only the tag is restored; the matching fragment is the one the fragment manager
                // recreated, not the new list instance.
                if (currentPageIndex >= 0)
                    CurrentPage = WizardPages[currentPageIndex];
                else
                    CurrentPage = null;
            }

            FindViewById<Button>(Resource.Id.StartupWizardView_Button_Back).Click += OnBack;
            FindViewById<Button>(Resource.Id.StartupWizardView_Button_Next).Click += OnNext;
            // The system back key pops a page; the current page follows the one shown again.
            SupportFragmentManager.BackStackChanged += (s, e) => { CurrentPage = SupportFragmentManager.FindFragmentById(Resource.Id.StartupWizardView_FragmentContainer) as StartupWizardPage; RefreshWizardNavigation(); };
        }

        protected override void UpdateStatus(string message)
        {
            FindViewById<TextView>(Resource.Id.StartupWizardView_TextView_Status).Text = message;
        }

		protected override void OnResumeFragments()
		{
            base.OnResumeFragments();

            // When no page is showing, for example on a first start where the saved index was -1,
            // OnNext opens the first page.
            if (CurrentPage == null)
                OnNext(null, null);

            RefreshWizardNavigation();

        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            outState.PutBundle(StateKey, stateBundle);
            // Saves -1 when no page is current, which the restore path turns back into no current
            // page.
            outState.PutInt(SAVEDSTATE_BUNDLE_CURRENT_PAGE_INDEX, CurrentPageIndex);
        }

        private void RefreshWizardNavigation()
        {
            // Back is disabled on the first page and when no page is current, because both give an
            // index of 0 or less.
            FindViewById<Button>(Resource.Id.StartupWizardView_Button_Back).Enabled = CurrentPageIndex > 0;
        }

        private void OnBack(object sender, EventArgs e)
        {
            var nextPageIndex = CurrentPageIndex - 1;

            // On the first page the index goes to -1, so the button does nothing.
            if (nextPageIndex < 0)
                return;

            var page = WizardPages[nextPageIndex];
            var transaction = SupportFragmentManager.BeginTransaction();
            transaction.SetCustomAnimations(global::Android.Resource.Animation.SlideInLeft, global::Android.Resource.Animation.SlideOutRight);
            // Replaces without adding to the back stack, so a later system back press does not
            // return to the page just left.
            transaction.Replace(Resource.Id.StartupWizardView_FragmentContainer, page, page.GetType().Name);
            transaction.Commit();
            // Runs the transaction immediately so the CurrentPage lookup by tag finds the new
            // fragment.
            SupportFragmentManager.ExecutePendingTransactions();

            CurrentPage = page;

            RefreshWizardNavigation();
        }

        private void OnNext(object sender, EventArgs e)
        {
            // The current page can veto moving on; with no current page there is nothing to
            // validate.
            if (CurrentPage != null)
                if (!CurrentPage.Validate())
                    return;

            var nextPageIndex = CurrentPageIndex + 1;
            // Past the last page the wizard finishes: with two pages, moving on from index 1 gives
            // 2, which triggers Save; with no pages, the first call saves at once.
            if(nextPageIndex >= WizardPages.Count)
            {
                if (Save != null)
                    Save();
                else
                    ShowToast("ERROR: Save method not implemented.", IToastDuration.Long, IToastType.Error);
                return;
            }

            var page = WizardPages[nextPageIndex];
            var transaction = SupportFragmentManager.BeginTransaction();
            transaction.SetCustomAnimations(global::Android.Resource.Animation.SlideInLeft, global::Android.Resource.Animation.SlideOutRight);
            transaction.Replace(Resource.Id.StartupWizardView_FragmentContainer, page, page.GetType().Name);
            // The first page is not put on the back stack, so the system back key cannot pop the
            // wizard to an empty container.
            if (nextPageIndex > 0)
                transaction.AddToBackStack(null);
            transaction.Commit();
            SupportFragmentManager.ExecutePendingTransactions();

            CurrentPage = page;

            RefreshWizardNavigation();
        }

        public void SetServerAddressPageRequired(bool isRequired)
        {
            // Only affects the page list built in OnCreateActivity, so it has to be set before
            // that list is built.
            IsServerPageRequired = isRequired;
        }

        public void SetDeviceNamePageRequired(bool isRequired)
        {
            IsDeviceFriendlyPageRequired = isRequired;
        }
    }
}
