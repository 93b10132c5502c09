/*
 * Hosts one route job in an activity with two action-bar tabs. The details fragment supplied by
 * the subclass and a shared photos fragment are swapped into one content area. The Set methods
 * cache lookup lists and flags, which the Get methods hand back by reference. The many Action and
 * Func properties carry user actions out to whoever drives the view. SetRouteJob and SetPhotos
 * update their state and then raise OnDataChanged on the UI thread. Back pauses the job and then
 * saves it, in that order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Media;
using GalaSoft.MvvmLight.Command;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Android;
using SYNOLIO.Mobile.Client.Broadcast.Entity;
using SYNOLIO.Mobile.Client.IO;
using SYNOLIO.Mobile.Entity;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Dialog;
using SYNOLIO.Mobile.GarvoTra.Client.Android.RouteJob.Dialog;
using SYNOLIO.Mobile.GarvoTra.Client.Android.RouteJob.Fragments;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Util;
using SYNOLIO.Mobile.GarvoTra.Client.RouteJob.View;
using SYNOLIO.Mobile.GarvoTra.Client.Services;
using SYNOLIO.Mobile.GarvoTra.Client.Settings;
using SYNOLIO.Mobile.GarvoTra.Entity;
using ActionBar = AndroidX.AppCompat.App.ActionBar;
using FragmentTransaction = AndroidX.Fragment.App.FragmentTransaction;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android
{
    using SetPhotoRequestType = SYNOLIO.Mobile.GarvoTra.Client.View.SetPhotoRequestType;

    /// <summary>
    /// Screen of one route job: a "details" tab with the job's pager of steps (the fragment each
    /// job kind creates) and a "photos" tab, under a bar with the job status and its timer.
    /// </summary>
    public abstract class RouteJobView : MobileActionBarActivity, IRouteJobView, IRouteJobContext, ActionBar.ITabListener,
        RouteJobOdometerDialog.IOdometerDialogContext, EBADisposalEventDialog.IEBADisposalEventDialogContext, global::Android.Views.View.IOnClickListener
    {
        /// <summary>
        /// Tab tags, also passed to TabSelected. Any other name given to SetCurrentTab selects the
        /// details tab.
        /// </summary>
        private const string TabDetails = "details";
        private const string TabPhotos = "photos";

        /// <summary>
        /// Created once in OnCreateActivity. The same instance is swapped back in each time the
        /// photos tab is chosen.
        /// </summary>
        private RouteJobImagesFragment imagesFragment;
        private ActionBar.Tab detailsTab;
        private ActionBar.Tab photosTab;

        /// <summary>
        /// Each Set method replaces one of these lists or flags by reference, and the matching Get
        /// returns it as is. Setting null makes that Get return null.
        /// </summary>
        private List<MaterialEntity> materials = new List<MaterialEntity>();
        private IList<DisposalSupplierSiteEntity> disposalSites = new List<DisposalSupplierSiteEntity>();
        private List<TermsAndConditionsEntity> termsAndConditions = new List<TermsAndConditionsEntity>();
        private List<ReasonEntity> jobReasons = new List<ReasonEntity>();
        private List<ContainerTypeEntity> containerTypes = new List<ContainerTypeEntity>();
        private List<ReasonEntity> noSignatureReasons = new List<ReasonEntity>();
        private List<PaymentTypeEntity> paymentTypes = new List<PaymentTypeEntity>();
        private List<CustomerMaterialEntity> customerMaterials = new List<CustomerMaterialEntity>();
        private List<TipLocationEntity> tipLocations = new List<TipLocationEntity>();
        private RequirementLevelEnum odometerCaptureRequirementLevel;
        /// <summary>
        /// Passed to the status legend dialog when the status line is tapped.
        /// </summary>
        private TimeTrackingLevel timeTracking;
        private bool isPrintingEnabled;
        private bool isInventoryValidationEnabled;
        private SystemConfiguration systemConfiguration;

        /// <summary>
        /// Raised on the UI thread after the job, the photos or the print status change.
        /// </summary>
        public event EventHandler<EventArgs> OnDataChanged;

        public RouteJobEntity RouteJob { get; private set; }

        public CompanyOutletEntity RouteJobCompanyOutlet { get; private set; }

        /// <summary>
        /// Replaced by a copy of the list each time SetPhotos runs.
        /// </summary>
        public List<ImageFile> Photos { get; private set; } = new List<ImageFile>();

        public CollectionRouteEntity Route { get; set; }

        public RouteJobInputFieldMode RouteJobInputField { get; set; }

        protected RouteJobDetailsFragment DetailsFragment { get; private set; }

        public Action<bool> Save { get; set; }
        public Action PauseRouteJob { get; set; }
        public Action<string> TabSelected { get; set; }
        public Action<int> PageSelected { get; set; }
        public Action<ContainerTypeEntity> ContainerTypeSelected { get; set; }
        public Action<ReasonEntity> JobReasonSelected { get; set; }
        public Action<string> TrackedPageNext { get; set; }
        public Func<byte[], Task<bool>> CaptureCustomerSignature { get; set; }
        public Func<byte[], Task<bool>> CaptureDriverSignature { get; set; }
        public Action<ReasonEntity> CustomerNoSignatureReasonSelected { get; set; }
        public Action<ReasonEntity> DriverNoSignatureReasonSelected { get; set; }
        public Func<ImageFile, Task> TakePhoto { get; set; }
        public Func<ImageFile, Task> DeletePhoto { get; set; }
        public Action Complete { get; set; }
        public Action Reclassify { get; set; }

        /// <summary>The overview page's reclassify button: the driver confirms the new type in the dialog, whose OK invokes Reclassify.</summary>
        public void OnClick(global::Android.Views.View v) => RouteJobReclassifyDialog.NewInstance(this, RouteJob.JobType == JobType.Empty ? JobType.Delivery : JobType.Pickup).Show(SupportFragmentManager, "RouteJobReclassifyDialog");
        public Action<string> BarcodeScanComplete { get; set; }
        public Action<string> LogDiagnostic { get; set; }
        public Action ClearCustomerSignature { get; set; }
        public Action Print { get; set; }
        public Action<DateTime?> SetTimeOnData { get; set; }
        public Action<DateTime?> SetTimeOffData { get; set; }
        public Action<string> DriverNotesChanged { get; set; }
        public Action<string> DriverFeedbackChanged { get; set; }
        public Action<double?> QuantityChanged { get; set; }
        public Action StartDisposal { get; set; }
        public Action<int, bool> OdometerValueChanged { get; set; }
        public Action<EventEntityTypeEnum, EventSource> StateChanged { get; set; }
        public Action ShowSafetySurveyForm { get; set; }
        public Action UpdateContainerLocationAction { get; set; }
        public RelayCommand ShowWasteTransferCommand { get; set; }
        public Action<RouteJobInputFieldMode> OnRouteJobRadioButtonChanged { get; set; }
        public Action<TipLocationEntity> TipLocationSelected { get; set; }
        public Action<TipLocationEntity> ReturnToLocationSelected { get; set; }
        public Action<bool> TransferContainerToNewCustomerAction { get; set; }
        public Action<bool> ModifyEBAIndicatorAction { get; set; }
        public bool HideCSRNotes { get; set; }
        public bool AllowWasteTransfer { get; set; }

        public SystemConfiguration SystemConfiguration
        {
            get => systemConfiguration;
            set
            {
                systemConfiguration = value;
                if (imagesFragment != null)
                {
                    // A null configuration turns the lock off.
                    imagesFragment.LockPhotoCaptureAfterSignatureCapture = value?.LockPhotoCaptureAfterSignatureCapture ?? false;
                }
            }
        }

        /// <summary>
        /// Each job kind supplies its own details fragment, created once per activity.
        /// </summary>
        protected abstract RouteJobDetailsFragment CreateRouteJobDetailsFragment();

        protected override void OnCreateActivity(Bundle bundle)
        {
            base.OnCreateActivity(bundle);
            SetContentView(Resource.Layout.RouteJobView);

            // Both fragments must exist before the tabs are added, because adding the first tab
            // selects it, and OnTabSelected then swaps DetailsFragment into the content area.
            DetailsFragment = CreateRouteJobDetailsFragment();
            imagesFragment = new RouteJobImagesFragment();

            FindViewById<TextView>(Resource.Id.RouteJobView_Status).Click += (s, e) =>
            {
                // The legend is built for the current time tracking level.
                RouteJobStatusLegendDialog.NewInstance(this, timeTracking).Show(SupportFragmentManager, "RouteJobStatusLegendDialog");
            };

            SupportActionBar.NavigationMode = ActionBar.NavigationModeTabs;
            detailsTab = SupportActionBar.NewTab().SetText(Resource.String.job_details).SetTag(new Java.Lang.String(TabDetails)).SetTabListener(this);
            photosTab = SupportActionBar.NewTab().SetText(Resource.String.RouteJobView_Tab_Photos).SetTag(new Java.Lang.String(TabPhotos)).SetTabListener(this);
            SupportActionBar.AddTab(detailsTab);
            SupportActionBar.AddTab(photosTab);
        }

        public override void OnBackPressed()
        {
            // Pause runs before Save, and Save receives true. The base back handling is not
            // called, so the screen stays open unless these handlers leave it.
            PauseRouteJob?.Invoke();
            Save?.Invoke(true);
        }

        public void OnTabSelected(ActionBar.Tab tab, FragmentTransaction ft)
        {
            // The tag is the Java string set in OnCreateActivity, so ToString gives back "details"
            // or "photos".
            var tabName = tab.Tag.ToString();
            ft.Replace(Resource.Id.RouteJobView_Content, tabName == TabPhotos ? imagesFragment : DetailsFragment);
            TabSelected?.Invoke(tabName);
        }

        public void OnTabReselected(ActionBar.Tab tab, FragmentTransaction ft)
        {
        }

        public void OnTabUnselected(ActionBar.Tab tab, FragmentTransaction ft)
        {
        }

        public void SetCurrentTab(string currentTab)
        {
            RunOnUiThread(() =>
            {
                var tab = currentTab == TabPhotos ? photosTab : detailsTab;
                // Only an actual change calls SelectTab. SelectTab runs OnTabSelected, which swaps
                // the fragment and raises TabSelected again.
                if (SupportActionBar.SelectedTab != tab)
                {
                    SupportActionBar.SelectTab(tab);
                }
            });
        }

        public void SetRouteJob(RouteJobEntity routeJob)
        {
            // The job is stored and its outlet looked up on the caller's thread, before the UI
            // update is posted.
            RouteJob = routeJob;
            GetRouteJobCompanyOutlet();
            RunOnUiThread(() =>
            {
                // A details fragment whose view exists redraws its page. Otherwise, for example
                // while the photos tab is shown, only the status line is updated.
                if (DetailsFragment?.View != null)
                {
                    DetailsFragment.RefreshPage();
                }
                else
                {
                    RefreshJobStatus();
                }

                OnDataChanged?.Invoke(this, EventArgs.Empty);
            });
        }

        public void RefreshJobStatus()
        {
            // RouteJob stays null until the first SetRouteJob.
            if (RouteJob == null)
            {
                return;
            }

            RunOnUiThread(() => FindViewById<TextView>(Resource.Id.RouteJobView_Status).Text = RouteJob.Status.ToString());
        }

        public void SetStatusTimer(string elapsedTime)
        {
            RunOnUiThread(() => FindViewById<TextView>(Resource.Id.RouteJobView_StatusTimer).Text = elapsedTime);
        }

        public void SetPhotos(IList<ImageFile> photos, SetPhotoRequestType setPhotoRequestType)
        {
            // photos must not be null, or ToList throws. The copy keeps Photos unchanged when the
            // caller later edits its list.
            Photos = photos.ToList();
            RunOnUiThread(() =>
            {
                // imagesFragment is null before OnCreateActivity.
                imagesFragment?.SetPhotos(photos);
                OnDataChanged?.Invoke(this, EventArgs.Empty);
            });
        }

        public void SetMaterials(List<MaterialEntity> materials) => this.materials = materials;

        public void SetDisposalSites(IList<DisposalSupplierSiteEntity> disposalSites) => this.disposalSites = disposalSites;

        public void SetTermsAndConditions(List<TermsAndConditionsEntity> termsAndConditions) => this.termsAndConditions = termsAndConditions;

        public void SetJobReasons(List<ReasonEntity> jobReasons) => this.jobReasons = jobReasons;

        public void SetContainerTypes(List<ContainerTypeEntity> containerTypes) => this.containerTypes = containerTypes;

        public void SetNoSignatureReasons(List<ReasonEntity> noSignatureReasons) => this.noSignatureReasons = noSignatureReasons;

        public void SetOdometerCaptureRequirementLevel(RequirementLevelEnum odometerCaptureRequirementLevel) => this.odometerCaptureRequirementLevel = odometerCaptureRequirementLevel;

        public void SetTimeTracking(TimeTrackingLevel timeTracking) => this.timeTracking = timeTracking;

        public void SetPaymentTypes(List<PaymentTypeEntity> paymentTypes) => this.paymentTypes = paymentTypes;

        public void SetCustomerMaterials(List<CustomerMaterialEntity> customerMaterials) => this.customerMaterials = customerMaterials;

        public void SetTipLocations(List<TipLocationEntity> tipLocations) => this.tipLocations = tipLocations;

        public void SetPrintingEnabled(bool isZebraPrintingEnabled) => isPrintingEnabled = isZebraPrintingEnabled;

        public void SetInventoryValidationEnabled(bool isInventoryValidationEnabled) => this.isInventoryValidationEnabled = isInventoryValidationEnabled;

        public void SetInventoryValidationListReady(bool isInventoryValidationReady)
        {
        }

        public List<ContainerTypeEntity> GetContainerTypes() => containerTypes;

        public List<MaterialEntity> GetMaterials() => materials;

        public List<ReasonEntity> GetJobReasons() => jobReasons;

        public List<ReasonEntity> GetNoSignatureReasons() => noSignatureReasons;

        public List<CustomerMaterialEntity> GetCustomerMaterials() => customerMaterials;

        public List<TermsAndConditionsEntity> GetTermsAndConditions() => termsAndConditions;

        public List<TipLocationEntity> GetTipLocations() => tipLocations;

        public bool GetPrintingEnabled() => isPrintingEnabled;

        public bool GetInventoryValidationEnabled() => isInventoryValidationEnabled;

        public RequirementLevelEnum GetOdometerCaptureRequirementLevel() => odometerCaptureRequirementLevel;

        public TimeTrackingLevel GetTimeTrackingLevel() => timeTracking;

        public IList<DisposalSupplierSiteEntity> GetDisposalSites() => disposalSites;

        public IList<PaymentTypeEntity> GetPaymentTypes() => paymentTypes;

        public void GetRouteJobCompanyOutlet()
        {
            // Picks the logged-in vehicle's outlet whose id matches the job's. The result is null
            // when no vehicle is logged in, the vehicle is not a VehicleEntity, it has no outlets,
            // or none of them matches.
            RouteJobCompanyOutlet = (ApplicationManager.Instance.LoggedInVehicle as VehicleEntity)?.CompanyOutlets?
                .FirstOrDefault(o => o.CompanyOutletId == RouteJob?.CompanyOutletId);
        }

        public void ShowDisposalRequiredDialog()
        {
            RunOnUiThread(() =>
            {
                // Informational only: OK just closes the dialog.
                new global::Android.App.AlertDialog.Builder(this)
                    .SetMessage(Resource.String.disposalRequired)
                    .SetPositiveButton(Resource.String.Dialog_Ok, (s, e) => { })
                    .Show();
            });
        }

        public void PlayTagReadSoundNotification()
        {
            // Each call creates its own player and releases it once playback finishes.
            MediaPlayer player = MediaPlayer.Create(this, Resource.Raw.success);
            player.Completion += (s, e) => player.Release();
            player.Start();
        }

        public void PrintJobFromZebra(RouteJobEntity routeJob, string customerSignatureTermsAndConditions, string driverSignatureTermsAndConditions, CollectionRouteEntity route, SupplierSiteEntity supplierSite)
        {
            SysUserEntity loggedInUser = null;
            // The user and the charges are read through Broadcast callbacks. PrintJobHelper runs
            // only after both Broadcast calls return, so it sees their results only if the
            // callbacks run during Broadcast. If they do not, the user stays null and the charges
            // stay empty.
            Broadcast(new GetAllEntitiesMessage<SysUserEntity>(users =>
            {
                // Names are compared after ToLower, so case does not matter. Users without a name
                // never match.
                loggedInUser = users.FirstOrDefault(u => u.SysUserName != null && u.SysUserName.ToLower() == ApplicationManager.Instance.LoggedInUsername?.ToLower());
            }));

            List<ChargeEntity> charges = new List<ChargeEntity>();
            Broadcast(new GetAllEntitiesMessage<ChargeEntity>(all => charges = all.ToList()));

            PrintJobHelper.PrintJobFromZebra(routeJob, customerSignatureTermsAndConditions, driverSignatureTermsAndConditions, loggedInUser, route, supplierSite, charges);
        }

        public void UpdatePrintStatus()
        {
            RunOnUiThread(() => OnDataChanged?.Invoke(this, EventArgs.Empty));
        }

        public async void StartBarcodeScanning()
        {
            // The scanner is initialised with the application before every scan. A null result, as
            // from a cancelled scan, raises nothing.
            ZXing.Mobile.MobileBarcodeScanner.Initialize(Application);
            var result = await new ZXing.Mobile.MobileBarcodeScanner().Scan();
            if (result != null)
            {
                BarcodeScanComplete?.Invoke(result.Text);
            }
        }

        /// <summary>
        /// Leaving the disposal site moves the job on from its arrived-at-disposal status.
        /// </summary>
        public void CompleteDisposal()
        {
            // Reported as a change the user made, not one detected automatically.
            StateChanged?.Invoke(EventEntityTypeEnum.DrivingToCustomer, EventSource.User);
        }

        public void EBADrivingToDisposal()
        {
            ShowEBADialog(true);
        }

        public void EBACancelDisposal()
        {
            ShowEBADialog(false);
        }

        private void ShowEBADialog(bool isDrivingToDisposal)
        {
            // Requires RouteJob to be set. Null disposal site and material ids are passed as 0.
            // The flag tells the dialog whether the driver is heading to disposal or cancelling
            // it.
            var dialog = EBADisposalEventDialog.NewInstance(this, isDrivingToDisposal, RouteJob.DefaultDisposalSiteId ?? 0, RouteJob.DisposalSiteDescription,
                RouteJob.MaterialId ?? 0, RouteJob.MaterialDescription, RouteJob.RouteJobId, true, string.Empty, string.Empty, RouteJob.GUID);
            dialog.Show(SupportFragmentManager, "EBADisposalEventDialog");
        }

        public void ModifyEBAIndicators(bool isTriggered = false)
        {
            ModifyEBAIndicatorAction?.Invoke(isTriggered);
        }

        public void ConfirmOdometerValue(int odometerValue, bool isEndOdometer)
        {
            // Called back by the odometer dialog. The flag tells an end reading from a start one.
            OdometerValueChanged?.Invoke(odometerValue, isEndOdometer);
        }

        public void HideRouteJobKeyboard()
        {
            HideKeyboard();
        }
    }
}
