using System;
using System.Collections.Generic;
using System.Linq;
using Android.Media;
using Android.Views;
using Android.Widget;
using Android.OS;
using Android.App;
using Android.Content;
using Android.Util;
using SYNOLIO.Mobile.GarvoTra.Client.Android.RouteJob;
using SYNOLIO.Mobile.GarvoTra.Client.View;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Broadcast.Notification;
using System.Threading.Tasks;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Fragments;
using SYNOLIO.Mobile.Client.Android;
using ZXing.Mobile;
using SYNOLIO.Mobile.Client.View;
using SYNOLIO.Mobile.GarvoTra.Client.Android.RouteJob.Adapter;
using SYNOLIO.Mobile.GarvoTra.Client.Android.RouteJob.Dialog;
using System.Threading;
using System.Text;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android
{
    /// <summary>
    /// A screen comprising controls for scanning the items of a job. Controls will be enabled or disabled depending on hardware capabilities.
    /// </summary>
    public class ScannedItemView : MobileActionBarActivity, IScannedItemView, global::Android.Views.View.IOnClickListener
    {
        /// <summary>
        /// Null whenever camera scanning is stopped. StopScanning clears it and RestartScanning
        /// creates a new one, so every use goes through a null check.
        /// </summary>
        private ZXing.Mobile.ZXingScannerFragment scannerFragment = null;
        /// <summary>
        /// Incremented by StopScanning so that a pending restart started earlier does not run.
        /// </summary>
        private volatile int scanGeneration = 0;
        /// <summary>
        /// This tag is given to the fragment placed in the zxingfragment container.
        /// </summary>
        private const string ZxingTag = "ZXING_SCAN";
        private const int DelayBetweenScans = 2;
        ListView list;
        private ExpectedScannedItem expected;
        private JobContainerTypeMaterialCombination expectedCombo;
        private AndroidX.ConstraintLayout.Widget.ConstraintLayout scanFragment;
        private CheckBox checkBox;
        private CheckBox flashCheck;
        private LinearLayout flashCheckLayout;
        private RouteJobEntity job;
        private IBarcodeScanner barcodeScanner;
        /// <summary>
        /// SetItems may replace this list. The click handlers index it by list position, so it must
        /// hold the same items in the same order as the current adapter.
        /// </summary>
        private List<ScannedItem> items = new List<ScannedItem>();
        /// <summary>
        /// Chooses which list, adapter and click handler are used. Set only through
        /// SetIsMaterialComboScan.
        /// </summary>
        private bool IsMaterialCombinationScan { get; set; }

        /// <summary>
        /// Delegate corresponding to the action to call when the fill level is entered. (Compartment job : Fill Level edit text)
        /// </summary>
        public System.Action<double> FillLevelEntered { get; set; }

        /// <summary>
        /// Delegate corresponding to the action to call when weight is entered (CNW jobs).
        /// </summary>
        public System.Action<Decimal> WeightEntered { get; set; }

        /// <summary>
        /// Delegate corresponding to the action to call when a barcode is entered.
        /// </summary>
        public System.Action<String> BarcodeEntered { get; set; }
        /// <summary>
        /// Delegate corresponding to action invoked when a barcode is scanned
        /// </summary>
        public System.Action<String> BarcodeScanned { get; set; }

        /// <summary>
        /// Delegate corresponding to the action to generate a barcode when a nil barcode is present.
        /// </summary>
        public System.Action GenerateBarcode { get; set; }

        /// <summary>
        /// Delegate corresponding to the action to generate a scanned item barcode when a nil barcode is present.
        /// </summary>
        public System.Action GenerateScannedItem { get; set; }
        /// <summary>
        /// Delegate corresponding to the action to call when an item of the list is selected.
        /// </summary>
        public System.Action<ScannedItem> ItemSelected { get; set; }

        /// <summary>
        /// Delegate corresponding to the action to remove the item with the given GUID.
        /// </summary>
        public System.Action<System.Guid> RemoveItem { get; set; }
        /// <summary>
        /// Action to save the configurations about the scanner
        /// </summary>
        public System.Action<bool, bool> SaveConfigurationAction { get; set; }

        /// <summary>
        /// Method to implement OnClick actions on views
        /// </summary>
        /// <param name="v"> View to be acted upon </param>
        public void OnClick(global::Android.Views.View v)
        {
            // Each row button carries its item's GUID as a string tag. new Guid throws if that tag
            // is missing or is not a GUID.
            if (v.Id == Resource.Id.RemoveItemButton)
            {
                Guid guid = new Guid((string)v.GetTag(Resource.Id.guid));                
                RemoveItem?.Invoke(GetItemByGUID(guid).GUID);
            }

            // The edit button opens a DeleteScannedItemDialog for the tagged item.
            if (v.Id == Resource.Id.EditItemButton)
            {
                Guid guid = new Guid((string)v.GetTag(Resource.Id.guid));                
                DeleteScannedItemDialog confirmationDialog = DeleteScannedItemDialog.NewInstance(this, GetItemByGUID(guid));
                confirmationDialog.Show(SupportFragmentManager, "DeleteScannedItemDialog");
            }
        }

        /// <summary>
        /// Set the route job for this job scan page.
        /// </summary>
        public void SetRouteJob(RouteJobEntity job, JobContainerTypeMaterialCombination expected = null, bool IsInitializingPage = false)
        {
            // Everything here touches views, so the whole body runs on the UI thread and job is
            // only set once it runs.
            RunOnUiThread(() =>
            {
                this.job = job;
                scanFragment = FindViewById<AndroidX.ConstraintLayout.Widget.ConstraintLayout>(Resource.Id.scan_fragment);
                LinearLayout barcodeLayout;
                // Stockpile jobs bind a different set of checkbox views. Either way, the same four
                // fields are used afterwards.
                if (job.JobType == JobType.Stockpile)
                {
                    checkBox = FindViewById<CheckBox>(Resource.Id.scannerCheckBox);
                    flashCheck = FindViewById<CheckBox>(Resource.Id.flashCheckBox);
                    barcodeLayout = FindViewById<LinearLayout>(Resource.Id.barcodeScannerCheckboxLayout);
                    flashCheckLayout = FindViewById<LinearLayout>(Resource.Id.flashCheckboxLayout);
                }
                else 
                {
                    checkBox = FindViewById<CheckBox>(Resource.Id.isComboBarcode);
                    flashCheck = FindViewById<CheckBox>(Resource.Id.isComboBarcodeFlash);
                    barcodeLayout = FindViewById<LinearLayout>(Resource.Id.barcode_scanner_checkbox_layout);
                    flashCheckLayout = FindViewById<LinearLayout>(Resource.Id.flash_checkbox_layout); 
                }
                // initialize the height of the barcode Scanner 1/4 of the screen height for the Compact tab only
                DisplayMetrics metrics = new DisplayMetrics();
                WindowManager.DefaultDisplay.GetMetrics(metrics);
                // Width in dp is pixels divided by density. For example, 1080 × 2340 px at density
                // 3.0 gives 360 dp, which is at most 480, so the scanner gets 1080 × 585 px.
                float dpWidth = metrics.WidthPixels / Resources.DisplayMetrics.Density;
                if (dpWidth <= 480)
                {

                    LinearLayout.LayoutParams scannerfragmentlayoutparams = new LinearLayout.LayoutParams(
                    metrics.WidthPixels,metrics.HeightPixels/4);
                    scanFragment.LayoutParameters = scannerfragmentlayoutparams; 
                }

                // set actions
                barcodeLayout.Click += delegate
                {
                    checkBox.Checked = !checkBox.Checked;
                };

                flashCheckLayout.Click += delegate
                {
                    flashCheck.Checked = !flashCheck.Checked;
                };

                // SaveConfigurationAction takes the new state and a flag. The flag is false for
                // the scanner-visibility setting and true for the flashlight setting.
                checkBox.CheckedChange += delegate
                {
                    if (checkBox.Checked)
                    {
                        scanFragment.Visibility = ViewStates.Visible;
                        SaveConfigurationAction(true,false);
                    }
                    else
                    {
                        scanFragment.Visibility = ViewStates.Gone;
                        SaveConfigurationAction(false,false);
                    }
                };
                // The flashlight setting is saved even when no camera fragment exists to switch
                // the torch.
                flashCheck.CheckedChange += delegate
                {
                    if (flashCheck.Checked)
                    {
                        scannerFragment?.Torch(true);
                        SaveConfigurationAction(true, true);
                    }
                    else
                    {
                        scannerFragment?.Torch(false);
                        SaveConfigurationAction(false, true);
                    }
                };





                // On first load with scanning enabled, the camera view is shown and the flashlight
                // row stays hidden. Scan shows that row only after it knows whether the camera has
                // a torch.
                if (this.job.IsBarcodeScanningEnabled)
                {

                    barcodeLayout.Visibility = ViewStates.Visible;
                    if(IsInitializingPage)
                    {
                        flashCheckLayout.Visibility = ViewStates.Gone;
                        scanFragment.Visibility = ViewStates.Visible;
                    }
                }
                else
                {
                    
                    // Without barcode scanning, only the flashlight row is hidden here. The
                    // barcode row keeps its layout visibility.
                    flashCheckLayout.Visibility = ViewStates.Gone;

                }


                // This expected is the method parameter, not the field of the same name.
                if (expected != null)
                {
                    // Counts only Load actions of material-combination items with this
                    // combination's id. Items of other types and other actions do not add to
                    // progress.
                    var actualQuantity = job.ScannedItems.Where(x => x.Id == expected.ContainerTypeMaterialCombinationId && x.ItemType.Equals(ScannedItemType.MaterialCombination) && x.ActionType.Equals(ScannedItemActionType.Load)).Count();
                    RunOnUiThread(() =>
                    {
                        FindViewById<ProgressBar>(Resource.Id.scanProgress).Max = expected.ExpectedQuantity;
                        // The bar is capped at its maximum, but the text shows the raw count. With
                        // 5 expected and 7 scanned, the bar is full and the text reads "7 / 5".
                        FindViewById<ProgressBar>(Resource.Id.scanProgress).Progress = expected.ExpectedQuantity <= actualQuantity ? expected.ExpectedQuantity : actualQuantity;
                        FindViewById<TextView>(Resource.Id.scanProgressText).Text = $"{actualQuantity.ToString()} / {expected.ExpectedQuantity.ToString()}";
                    });
                }
                else
                {
                    TextView totalQuantityTextView = FindViewById<TextView>(Resource.Id.totalQuantityText);
                    totalQuantityTextView.Visibility = ViewStates.Visible;
                    // Without an expected combination, the count covers every scanned item of any
                    // type or action.
                    totalQuantityTextView.Text = string.Format(this.Resources.GetString(Resource.String.ScannedItem_TotalScannedText), job.ScannedItems.Count().ToString());
                }
            });
        }

        /// <summary>
        /// Set whether this page scans material combinations and initialize the matching controls.
        /// </summary>
        public void SetIsMaterialComboScan(bool isMaterialComboScan)
        {
            // Both init methods read job and set list. Until this has run, SetItems only stores
            // the items.
            IsMaterialCombinationScan = isMaterialComboScan;

            if(IsMaterialCombinationScan)
                InitComboItems();
            else
                InitNonComboItems();
        }

        /// <summary>
        /// Set the scanned items shown on this job scan page.
        /// </summary>
        public void SetItems(List<ScannedItem> items)
        {
            // Null clears the current list in place, so an adapter already holding it sees it
            // empty. A non-null list is kept by reference.
            if (items == null)
                this.items.Clear();
            else
                this.items = items;

            // list is null until an init method runs, and that method builds its adapter from the
            // stored items.
            if (list != null)
            {
                if (IsMaterialCombinationScan)
                    SetComboAdapter();
                else
                    SetNonComboAdapter();
            }
                
        }

        /// <summary>
        /// Select the given item in the list and scroll to it.
        /// </summary>
        public void SetSelectedItem(ScannedItem item, bool isMaterialScanEnabled = false)
        {
            RunOnUiThread(() =>
            {
                if (list != null)
                {
                    if (isMaterialScanEnabled)
                    {
                        // If the list's adapter is not of this type, nothing is selected or
                        // scrolled.
                        if (list.Adapter is ScannedItemAdapter adapter)
                        {
                            var atPosition = adapter.GetItemPosition(item);
                            list.SetItemChecked(atPosition, true);
                            // Scroll only when the position lies within the adapter's range.
                            if (atPosition >= 0 && atPosition < adapter.Count)
                                list.SmoothScrollToPosition(atPosition);
                        }
                    }
                    else
                    {
                        if (list.Adapter is ScannedCombinationItemAdapter comboAdapter)
                        {
                            var atPosition = comboAdapter.GetItemPosition(item);
                            list.SetItemChecked(atPosition, true);
                            if (atPosition >= 0 && atPosition < comboAdapter.Count)
                                list.SmoothScrollToPosition(atPosition);
                        }
                    } 
                }
            });
        }

        /// <summary>
        /// Set the expected item for this job scan page and show it in the title.
        /// </summary>
        public void SetExpectedItem(ExpectedScannedItem item)
        {
            // A null is stored as the field, but the title is left as it was.
            expected = item;

            RunOnUiThread(() =>
            {
                if (expected != null)
                {
                    Title = String.Format(this.Resources.GetString(Resource.String.ScannedItem_Title), expected.Description);
                }
            });
        }

        /// <summary>
        /// Set the expected material combination for this job scan page and show it in the title.
        /// </summary>
        public void SetExpectedComboItem(JobContainerTypeMaterialCombination item)
        {
            expectedCombo = item;

            // Reads job, so SetRouteJob must already have set it.
            if (job.IsFillLevelEnabled)
            {
                FindViewById<TextView>(Resource.Id.fillLevelLabel).Visibility = ViewStates.Visible;
            }

            RunOnUiThread(() =>
            {
                if (expectedCombo != null)
                {
                    Title = String.Format(this.Resources.GetString(Resource.String.ScannedItem_Title), $"{expectedCombo.ContainerTypeDescription} : {expectedCombo.MaterialDescription}");
                }
            });
        }

        /// <summary>
        /// Manage menu items
        /// </summary>
        /// <param name="item"></param>
        /// <returns>Boolean</returns>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // Home is the action bar's up arrow enabled in OnCreateActivity, and it behaves like
            // back.
            switch (item.ItemId)
            {
                case global::Android.Resource.Id.Home:
                    {
                        OnBackPressed();
                        return true;
                    }
            }
            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// Method called to play a sound when an event is to be logged
        /// </summary>
        public void PlaySound(bool isError = false)
        {
            // Volume 100 is the top of ToneGenerator's 0–100 range, on the music stream. Both
            // tones last 300 ms, and errors use a different tone.
            ToneGenerator toneGenerator = new ToneGenerator(global::Android.Media.Stream.Music, 100);

            if (isError)
            {
                toneGenerator.StartTone(Tone.CdmaAnswer, 300);
            }
            else
            {
                toneGenerator.StartTone(Tone.DtmfD, 300);
            }

        }

        /// <summary>
        /// Method called to vibrate when an event is to be logged
        /// </summary>
        public void Vibrate()
        {
            var vibrator = (Vibrator)GetSystemService(Context.VibratorService);
            // Vibrates for 250 ms.
            vibrator.Vibrate(250);
        }

        /// <summary>
        ///     Initiate haptic feedback.
        /// </summary>
        /// <param name="type">The haptic feedback type.</param>
        public void HapticFeedback(ScannedItemHapticFeedbackType type)
        {
            var hapticTone = new System.Action(() => { PlaySound(); });
            var hapticErrorTone = new System.Action(() => { PlaySound(true); });
            var hapticVibration = new System.Action(() => { Vibrate(); });

            // Tone and vibration start together. Success repeats them twice and completion three
            // times, with 300 ms sleeps that block the calling thread for 300 or 600 ms. Other
            // types give no feedback.
            switch (type)
            {
                case ScannedItemHapticFeedbackType.ScanUnexpectedItem:
                    Parallel.Invoke(hapticErrorTone, hapticVibration);
                    break;
                case ScannedItemHapticFeedbackType.ScanSuccess:
                    {
                        Parallel.Invoke(hapticTone, hapticVibration);
                        Thread.Sleep(300);
                        Parallel.Invoke(hapticTone, hapticVibration); //Scan two times to signify success
                        break;
                    }
                case ScannedItemHapticFeedbackType.JobCompletion:
                    {
                        Parallel.Invoke(hapticTone, hapticVibration);
                        Thread.Sleep(300);
                        Parallel.Invoke(hapticTone, hapticVibration);
                        Thread.Sleep(300);
                        Parallel.Invoke(hapticTone, hapticVibration);
                        break;
                    }                    
            }
        }

        /// <summary>
        /// Initialize Combo Items
        /// </summary>
        void InitComboItems()
        {
            FindViewById<LinearLayout>(Resource.Id.noncomboconfiguration).Visibility = ViewStates.Gone;
            FindViewById<LinearLayout>(Resource.Id.combocongiguration).Visibility = ViewStates.Visible;

            FindViewById<ImageButton>(Resource.Id.enterBarcodeComboButton).Click += (s, e) =>
            {
                // Combo entry passes 0 as the barcode length and the page title as the
                // description.
                EnterBarcodeDialog confirmationDialog = EnterBarcodeDialog.NewInstance(this, job, 0, Title);
                confirmationDialog.Show(SupportFragmentManager, "EnterBarcodeDialog");
            };

            // Generating a scanned item can be disabled only for stockpile jobs that have manual
            // barcode entry turned off.
            if (job.IsManualBarcodeEntryEnabled || job.JobType != JobType.Stockpile)
            {
                FindViewById<ImageButton>(Resource.Id.generateBarcodeComboButton).Enabled = true;
                FindViewById<ImageButton>(Resource.Id.generateBarcodeComboButton).Click += (s, e) =>
                {
                    GenerateScannedItem?.Invoke();
                };
            }
            else
                FindViewById<ImageButton>(Resource.Id.generateBarcodeComboButton).Enabled = false;

            // Save only leaves the page and invokes no delegate.
            FindViewById<ImageButton>(Resource.Id.saveComboButton).Click += (s, e) =>
            {
                OnBackPressed();
            };

            list = FindViewById<ListView>(Resource.Id.combo_list);
            list.ItemClick += OnComboItemClick;

            SetComboAdapter();
        }

        void SetComboAdapter()
        {
            RunOnUiThread(() =>
            {
                // An existing adapter is reused and given the new items. The fill-level flag is
                // only read when the adapter is first created.
                var adapter = list.Adapter as ScannedCombinationItemAdapter;
                if (adapter == null)
                {
                    adapter = new ScannedCombinationItemAdapter(this, items, job.IsFillLevelEnabled);
                }
                else
                    adapter.SetItems(items);

                list.Adapter = adapter;
                adapter.NotifyDataSetChanged();
            });
        }

        void OnComboItemClick(object item, AdapterView.ItemClickEventArgs e)
        {
            // e.Position indexes items directly, which relies on the adapter being built from this
            // same list.
            ItemSelected?.Invoke(items[e.Position]);
            // Selection is reported for every click, but the fill-level dialog opens only for
            // fill-level jobs.
            if (job.IsFillLevelEnabled)
            {
                EnterFillLevelDialog confirmationDialog = EnterFillLevelDialog.NewInstance(this, null,items[e.Position]);
                confirmationDialog.Show(SupportFragmentManager, "EnterFillLevelDialog");
            }
        }

        void OnItemClick(object item, AdapterView.ItemClickEventArgs e)
        {
            ItemSelected?.Invoke(items[e.Position]);
            // Reads expected, so SetExpectedItem must have been called before an item is clicked.
            EnterWeightDialog confirmationDialog = EnterWeightDialog.NewInstance(this, expected.Description, items[e.Position]);
            confirmationDialog.Show(SupportFragmentManager, "EnterWeightDialog");
        }

        /// <summary>
        /// Initialize Non Combo Items
        /// </summary>
        void InitNonComboItems()
        {
            FindViewById<LinearLayout>(Resource.Id.noncomboconfiguration).Visibility = ViewStates.Visible;
            FindViewById<LinearLayout>(Resource.Id.combocongiguration).Visibility = ViewStates.Gone;

            FindViewById<ImageButton>(Resource.Id.generateBarcodeButton).Click += (s, e) =>
            {
                GenerateBarcode?.Invoke();
            };
            
            FindViewById<ImageButton>(Resource.Id.enterBarcodeButton).Click += (s, e) =>
            {
                // Reads expected when clicked, so SetExpectedItem must have run first.
                EnterBarcodeDialog confirmationDialog = EnterBarcodeDialog.NewInstance(this, job, expected.ExpectedBarcodeLength, expected.Description);
                confirmationDialog.Show(SupportFragmentManager, "EnterBarcodeDialog");
            };

            FindViewById<ImageButton>(Resource.Id.saveButton).Click += (s, e) =>
            {
                OnBackPressed();
            };

            list = FindViewById<ListView>(Resource.Id.scanned_item_list);
            list.ItemClick += OnItemClick;

            SetNonComboAdapter();
        }

        void SetNonComboAdapter()
        {
            RunOnUiThread(() =>
            {
                var adapter = list.Adapter as ScannedItemAdapter;
                if (adapter == null)
                {
                    adapter = new ScannedItemAdapter(this, items);
                }
                else
                    adapter.SetItems(items);

                list.Adapter = adapter;
                adapter.NotifyDataSetChanged();
            });
        }

        private void RestartScanning()
        {
            // The continuations run on thread-pool threads. Scanning starts about 1.5 s after this
            // call, and until then scannerFragment may still be null.
            int generation = scanGeneration;
            Task.Delay(1000).ContinueWith(t =>
            {
                if (generation != scanGeneration)
                    return;
                // ZXing.Net.Mobile's scanner is initialized with the application before its
                // fragment is created.
                ZXing.Mobile.MobileBarcodeScanner.Initialize(this.Application);
                scannerFragment = new ZXing.Mobile.ZXingScannerFragment();
                // CommitAllowingStateLoss commits even after the activity state is saved, so the
                // replacement can be lost if that state is restored.
                SupportFragmentManager.BeginTransaction().Replace(Resource.Id.zxingfragment, scannerFragment, ZxingTag)
                    .CommitAllowingStateLoss();
                // The commit is asynchronous, so Scan waits for the new fragment before starting.
                Task.Delay(500).ContinueWith(s => { if (generation == scanGeneration) Scan(); });
            });
        }

        private void StopScanning()
        {
            // Scanning stops before the torch is turned off and the fragment is removed. Clearing
            // the field afterwards makes later torch and scan calls do nothing.
            scanGeneration++;
            scannerFragment?.StopScanning();

            if (scannerFragment != null)
            {
                scannerFragment.Torch(false);
                SupportFragmentManager.BeginTransaction().Remove(scannerFragment).CommitAllowingStateLoss();
            }

            scannerFragment = null;
        }

        /// <summary>
        /// Method called to  scan via the scanner view
        /// </summary>
        void Scan()
        {
            // The continuous scanner does not report another result within 5000 ms of the last
            // one.
            MobileBarcodeScanningOptions scanningOptions = new MobileBarcodeScanningOptions()
            {
                DelayBetweenContinuousScans = 5000
            };

            scannerFragment?.StartScanning(
                    (ZXing.Result result) =>
                    {
                        //Pause analysis of barcode scanning to avoid repeat scanning
                        scannerFragment?.PauseAnalysis();
                        //Call barcode scanned action
                        String resultText = result?.Text;
                        BarcodeScanned?.Invoke(resultText);

                        //Resume scanning
                        scannerFragment?.ResumeAnalysis();

                        RunOnUiThread(() =>
                        {
                            //Hide the Barcode Scanner UI into the UI thread
                            if (!GarvoTraConfigurationCollection.Instance.IsBaleScannerVisible)
                                scanFragment.Visibility = ViewStates.Gone;
                        });
                    }, scanningOptions);

            // Setting Checked fires the CheckedChange handlers from SetRouteJob, but only when the
            // value changes. Restoring the saved state therefore also saves it again and switches
            // visibility or the torch.
            RunOnUiThread(() =>
            {
                try
                { 
                    //Set the checkbox for the barcode scanner UI
                    if (GarvoTraConfigurationCollection.Instance.IsBaleScannerVisible && (job.IsBarcodeScanningEnabled))
                            checkBox.Checked = true;
                    else
                    {
                        checkBox.Checked = false;
                        scanFragment.Visibility = ViewStates.Gone;
                    }

                    //Set the checkbox for the flashLight 
                    if (scannerFragment != null && scannerFragment.HasTorch)
                    {
                        flashCheckLayout.Visibility = ViewStates.Visible;
                        if (GarvoTraConfigurationCollection.Instance.IsBaleScannerFlashLightOn)
                        {
                            flashCheck.Checked = true;
                            scannerFragment.Torch(true);
                        }
                        else
                        {
                            flashCheck.Checked = false;
                            scannerFragment.Torch(false);
                        }
                    }
                    else
                    {
                        flashCheckLayout.Visibility = ViewStates.Gone;
                    }
                }
                catch (System.NullReferenceException error)
                {
                    // checkBox, flashCheck, flashCheckLayout and scanFragment are assigned only in
                    // SetRouteJob. If Scan runs before that, the exception is broadcast rather
                    // than thrown.
                    base.Broadcast(new NotificationMessage(error, "Scan"));
                }
            });
        }

        /// <summary>
        /// Called when the activity is first created and where we will initialize our presenter.
        /// </summary>
        protected override void OnCreateActivity(Bundle bundle)
        {
            base.OnCreateActivity(bundle);
            // SetExpectedItem or SetExpectedComboItem later replaces this default title.
            Title = this.Resources.GetString(Resource.String.ScannedItem_Title);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            SetContentView(Resource.Layout.ScannedItemView);

            //Set the barcode receiver object 
            barcodeScanner = new ZebraReceiver(x =>
            {
                // Hardware scanner reads go through the same BarcodeScanned delegate as camera
                // reads.
                BarcodeScanned?.Invoke(x);
            });

        }

        /// <summary>
        /// Override the OnResume method. Useful to initiate the barcode scanner as well as register the barcode receiver.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            // Returns at once, and the camera starts later on a background continuation.
            RestartScanning();

            barcodeScanner.Register(this);
        }

        /// <summary>
        /// Method called when the activity is paused. Unregisters the barcode receiver and stops the camera scanner.
        /// </summary>
        protected override void OnPause()
        {
            // The hardware receiver is unregistered before the base pause, and the camera is
            // stopped after it.
            barcodeScanner.Unregister(this);
            base.OnPause();
            StopScanning();
        }

        protected override void UpdateStatus(String message)
        {
            // Writes the view directly, so callers must already be on the UI thread.
            FindViewById<TextView>(Resource.Id.scanMessage).Text = message;
        }

        /// <summary>
        /// Method called to retrieve a scanned item with a specific GUID from the list.
        /// </summary>
        /// <param name="guid"> The GUID of the item to be retrieved </param>
        ScannedItem GetItemByGUID(Guid guid)
        {
            // Returns null when no item has this GUID.
            return items.FirstOrDefault(x => x.GUID.Equals(guid));
        }
    }
}
