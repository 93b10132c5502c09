/*
 * Hosts the manifest tab of a job editor: it adds a tab showing a list of manifest labels with
 * scan totals, and turns three barcode sources into calls to BarcodeScanComplete. Keystrokes from
 * a keyboard-style scanner are buffered in OnKeyDown and flushed by a background polling thread
 * once input has been idle for over a second; the camera scanner and the manual-entry dialog
 * report directly. Label lists and totals arrive through the Set methods, which forward them to
 * the inner fragment on the UI thread. Both the activity and the fragment keep what they receive,
 * so the fragment can render it when its view is created later. User actions on rows and buttons
 * go back out through the Action properties.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using SYNOLIO.Mobile.GarvoTra.Client.Manifest.View;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client.Android.Request.Barcode;
using SYNOLIO.Mobile.Client;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using AndroidAlertDialog = Android.App.AlertDialog;
using AndroidTabLayout = AndroidX.AppCompat.App.ActionBar.Tab;
using AndroidView = Android.Views.View;
using IDialogInterfaceOnClickListener = Android.Content.IDialogInterfaceOnClickListener;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Manifest
{
    /// <summary>
    /// Activity that extends the base job editor with a manifest tab; it is its own tab listener
    /// and the click listener for row edit and delete buttons, which carry a label id in a view
    /// tag.
    /// </summary>
    public class ManifestJobEditorView : JobEditorView, SYNOLIO.Mobile.GarvoTra.Client.Manifest.View.IManifestJobEditorView, AndroidView.IOnClickListener
    {
        #region Properties
        private const string TABNAME_MANIFEST = "manifest";

        /// <summary>
        /// Characters typed by the keyboard-style scanner since the last flush; the poller swaps in
        /// a new list under _scannerKeyLock rather than clearing this one, so it then owns the old
        /// list alone.
        /// </summary>
        List<char> _scannerKeyBuffer = new List<char>();
        readonly object _scannerKeyLock = new object();
        Thread _scannerKeyboardThread;
        bool _killScannerKeyboardThread = false;
        /// <summary>
        /// UTC time of the latest key event, or null after a flush; the poller flushes only when
        /// this is more than a second old.
        /// </summary>
        DateTime? _lastScannerKeyEvent = null;
        protected bool IsManifestRequired = false;

        private ManifestJobEditorFragment _manifestFragment;
        /// <summary>
        /// Latest list from SetScannedManifestLabels; OnClick and OnItemSelected resolve tagged
        /// label ids against it, and the fragment reads it when its view is created.
        /// </summary>
        private IList<ManifestLabelEntity> manifestLabels;

        public Action BarcodeScanning { get; set; }
        public Action<ManifestLabelEntity> ResetScannedLabel { get; set; }
        public Action<ManifestLabelEntity> LabelClicked { get; set; }
        public Action<ManifestLabelEntity> LabelEdited { get; set; }
        public Action<ManifestLabelEntity> EditLabel { get; set; }
        public Action<ManifestLabelEntity> DeleteLabel { get; set; }
        public Action PrintLabels { get; set; }
        /// <summary>
        /// The flag is true only on the camera scanner path; keyboard scanner input and manual
        /// entry pass false.
        /// </summary>
        public Action<string, bool> BarcodeScanComplete { get; set; }

        /// <summary>
        /// Created in AddManifestTab and compared by reference in OnTabSelected to route selection
        /// to the manifest fragment.
        /// </summary>
        public AndroidTabLayout _manifestTab;
        #endregion

        #region Set up
        /// <summary>
        /// Creates the single manifest fragment that is reused for every selection of the tab,
        /// bridges its manual barcode entry into BarcodeScanComplete, and starts the keyboard
        /// scanner poller.
        /// </summary>
        protected override void OnCreateActivity(Bundle bundle)
        {
            base.OnCreateActivity(bundle);

            SetContentView(Resource.Layout.activity_manifest_job_editor);
            _manifestFragment = new JobManifestFragment();
            JobManifestFragment jobManifestFragment = (JobManifestFragment)_manifestFragment;
            jobManifestFragment.BarcodeManuallyEntered += (barcode) =>
            {
                if (BarcodeScanComplete != null) BarcodeScanComplete(barcode, false);
            };


            // A background thread does not keep the process alive; its reference is kept so
            // OnRestart can tell whether it has ended.
            Thread thread = new Thread(() =>
            {
                _killScannerKeyboardThread = false;
                BarcodeScannerKeyboardThread();
            })
            {
                IsBackground = true
            };
            _scannerKeyboardThread = thread;
            thread.Start();
        }

        /// <summary>
        /// The manifest tab is appended after the base tabs and is added without being selected.
        /// </summary>
        protected override void AddTabs()
        {
            base.AddTabs();
            AddManifestTab();
        }

        /// <summary>
        /// The base call runs first; for the manifest tab name the tab is then selected explicitly,
        /// which leads to OnTabSelected below.
        /// </summary>
        protected override void SetCurrentTab(string tabName)
        {
            base.SetCurrentTab(tabName);
            if (tabName == TABNAME_MANIFEST)
            {
                SupportActionBar.SelectTab(_manifestTab);
            }
        }

        /// <summary>
        /// Returns the row last tapped or long-pressed in the fragment, or null before any row was
        /// chosen or after the scan button was pressed.
        /// </summary>
        public ManifestLabelEntity GetManifestLabel()
        {
            return ((JobManifestFragment)_manifestFragment).GetSelectedManifestLabel();
        }

        /// <summary>
        /// Only removes the tab; passing true later does not add it back.
        /// </summary>
        public void SetIsManifestRequired(bool isManifestRequired)
        {
            IsManifestRequired = isManifestRequired;
            if (!IsManifestRequired)
            {
                SupportActionBar.RemoveTab(_manifestTab);
            }
        }

        /// <summary>
        /// May be called from any thread; the list is stored and forwarded on the UI thread. A null
        /// list is stored but not forwarded, so the fragment keeps showing its previous rows.
        /// </summary>
        public void SetScannedManifestLabels(IList<ManifestLabelEntity> manifestLabels)
        {
            RunOnUiThread(() =>
            {
                this.manifestLabels = manifestLabels;
                if (manifestLabels != null)
                {
                    ((JobManifestFragment)_manifestFragment).SetScannedManifestLabels(this.manifestLabels);
                }
            });
        }

        /// <summary>
        /// Marshals the totals to the UI thread; the fragment stores them even before its view
        /// exists and draws them once it does.
        /// </summary>
        public void SetManifestLabelSummary(int totalScanned, int totalLabels, IList<Tuple<string, int, int>> profileTotals)
        {
            RunOnUiThread(() =>
             {
                 ((JobManifestFragment)_manifestFragment).SetManifestLabelSummary(totalScanned, totalLabels, profileTotals);
             });
        }

        public void OnClick(AndroidView v)
        {
            // A view that has already handled a tap is ignored, so a double tap cannot edit or
            // delete twice; a delete button is clickable again once its confirmation dialog is shown.
            if (!v.Clickable)
                return;

            v.Clickable = false;

            // The tag holds a label id that is resolved against manifestLabels; an id missing from
            // that list yields null.
            int manifestLabelId = (int)v.GetTag(Resource.Id.MANIFEST_LABEL_TAG);
            var manifestLabel = this.manifestLabels.FirstOrDefault(x => x.ManifestLabelId == manifestLabelId);

            // The edit button is left non-clickable after EditLabel is raised.
            if (v.Id == Resource.Id.joe_row_edit)
            {
                EditLabel(manifestLabel);
            }
            else if (v.Id == Resource.Id.joe_row_delete)
            {
                DeleteConfirmation(manifestLabel);
                v.Clickable = true;
            }
        }

        /// <summary>
        /// Raises LabelClicked for the tagged label; the view stays non-clickable afterwards, so
        /// later selections of the same view return early.
        /// </summary>
        public void OnItemSelected(AdapterView parent, AndroidView view, int position, long id)
        {
            if (!view.Clickable)
                return;

            view.Clickable = false;
            int manifestLabelId = (int)view.GetTag(Resource.Id.MANIFEST_LABEL_TAG);
            var manifestLabel = this.manifestLabels.FirstOrDefault(x => x.ManifestLabelId == manifestLabelId);

            LabelClicked(manifestLabel);
        }

        public void ActivateManifestPage()
        {
            SupportActionBar.SelectTab(_manifestTab);
        }

        private void AddManifestTab()
        {
            _manifestTab = SupportActionBar.NewTab();
            _manifestTab.SetIcon(Resource.Drawable.tab_manifest);
            // Registering this activity as listener makes selection of the tab call OnTabSelected.
            _manifestTab.SetTabListener(this);
            SupportActionBar.AddTab(_manifestTab, false /* should select */);
        }
        #endregion

        /// <summary>
        /// The manifest tab puts the reused manifest fragment into the shared fragment container
        /// and records the tab name itself instead of calling the base; every other tab is left to
        /// the base.
        /// </summary>
        public override void OnTabSelected(AndroidTabLayout tab, AndroidX.Fragment.App.FragmentTransaction ft)
        {
            if (tab == _manifestTab)
            {
                if (_manifestFragment != null)
                {
                    ft.Replace(Resource.Id.fragment_payWidget, _manifestFragment);
                }

                _currentTabName = TABNAME_MANIFEST;
            }
            else
            {
                base.OnTabSelected(tab, ft);
            }
        }

        public void ScrollToLabel(ManifestLabelEntity label)
        {
            ((JobManifestFragment)_manifestFragment).ScrollToLabel(label);
        }

        /// <summary>
        /// Each call creates a new scanner bound to the application; a successful result is
        /// reported with the flag set to true.
        /// </summary>
        public void StartBarcodeScanner()
        {
            var barcodeScanner = new BarcodeScanner(Application);
            barcodeScanner.ScanSuccess = (result) =>
            {
                if (BarcodeScanComplete != null) BarcodeScanComplete(result, true);
            };
            barcodeScanner.Scan();
        }

        /// <summary>
        /// Polls every 500 ms and flushes a burst of keystrokes once no key has arrived for over a
        /// second. For example, keys typed between 0.0 s and 0.2 s are not flushed at the 0.5 s or
        /// 1.0 s polls (0.3 s and 0.8 s idle) but at the 1.5 s poll (1.3 s idle), so one barcode
        /// reaches the handler 1 to 1.5 s after its last key.
        /// </summary>
        void BarcodeScannerKeyboardThread()
        {
            while (!_killScannerKeyboardThread)
            {
                // The idle test reads the shared fields outside the lock; the swap is done under
                // the lock, so a key arriving meanwhile lands either in the list being flushed or
                // in the new one.
                if (_lastScannerKeyEvent != null && _lastScannerKeyEvent.Value < DateTime.UtcNow.AddSeconds(-1) && _scannerKeyBuffer.Count > 0)
                {
                    List<char> keys;
                    lock (_scannerKeyLock)
                    {
                        keys = _scannerKeyBuffer;
                        _lastScannerKeyEvent = null;
                        _scannerKeyBuffer = new List<char>();
                    }
                    StringBuilder sb = new StringBuilder();
                    foreach (var c in keys)
                    {
                        sb.AppendFormat("{0}", c);
                    }
                    var barcode = sb.ToString();

                    // The toast is posted to the UI thread, while BarcodeScanComplete is raised on
                    // this background thread, so its handler cannot touch views directly.
                    RunOnUiThread(() =>
                    {
                        // The barcode is upper-cased only for the toast; the handler receives it
                        // as typed.
                        string toastMessage = string.Format(Resources.GetString(Resource.String.ManifestBarcodeScanned), barcode.ToUpper());
                        ShowToast(toastMessage, IToastDuration.LONG, IToastType.SUCCESS);
                    });
                    
                    if (BarcodeScanComplete != null)
                    {
                        BarcodeScanComplete(barcode, false);
                    }
                }
                Thread.Sleep(500);
            }
        }

        /// <summary>
        /// Records each key press for the poller. The character is read with Num Lock treated as
        /// on, so keypad keys give digits; keys without a character (value 0) are not buffered but
        /// still refresh the timestamp, which delays the flush. The event is always passed on to
        /// the base.
        /// </summary>
        public override bool OnKeyDown(Keycode keyCode, KeyEvent e)
        {
            char pressedKey = (char)e.GetUnicodeChar(MetaKeyStates.NumLockOn);
            lock (_scannerKeyLock)
            {
                if (pressedKey != '\0')
                {
                    _scannerKeyBuffer.Add(pressedKey);
                }
                _lastScannerKeyEvent = DateTime.UtcNow;
            }
            return base.OnKeyDown(keyCode, e);
        }

        protected override void OnStop()
        {
            // Ends the keyboard scanner loop at its next poll; the flag is reset to false when the
            // thread is started in OnCreateActivity or OnRestart.
            _killScannerKeyboardThread = true;
            base.OnStop();
        }

        /// <summary>
        /// If the old poller is still alive because it had not yet seen the stop flag, clearing the
        /// flag lets it keep running and no second thread is started.
        /// </summary>
        protected override void OnRestart()
        {
            base.OnRestart();
            _killScannerKeyboardThread = false;
            if (_scannerKeyboardThread == null || !_scannerKeyboardThread.IsAlive)
            {
                _scannerKeyboardThread = new Thread(BarcodeScannerKeyboardThread) { IsBackground = true };
                _scannerKeyboardThread.Start();
            }
        }

        /// <summary>
        /// Shows a delete confirmation on the UI thread; only the positive button raises
        /// DeleteLabel for the given label, and cancel does nothing.
        /// </summary>
        protected void DeleteConfirmation(ManifestLabelEntity manifestLabel)
        {
            RunOnUiThread(() =>
            {
                var confirmDialog = new AndroidAlertDialog.Builder(this);
                confirmDialog.SetIcon(global::Android.Resource.Drawable.IcMenuDelete);
                confirmDialog.SetTitle(Resources.GetString(Resource.String.ManifestDeleteLabelTitle));
                confirmDialog.SetMessage(Resources.GetString(Resource.String.ManifestDeleteLabelMessage));
                confirmDialog.SetPositiveButton(Resource.String.ContinueButton, (a, b) =>
                {
                    RunOnUiThread(() =>
                    {
                        AndroidAlertDialog confirmDialogAlert = confirmDialog.Create();
                        DeleteLabel(manifestLabel);
                        confirmDialogAlert.Dismiss();
                    });
                });
                confirmDialog.SetNegativeButton(Resource.String.CancelButton, (a, b) => { });

                var confirmDialogAlert = confirmDialog.Create();
                if (!confirmDialogAlert.IsShowing)
                    confirmDialogAlert.Show();
            });
        }
        /// <summary>
        /// Base for fragments hosted by this activity, giving them typed access to the hosting
        /// editor.
        /// </summary>
        protected abstract class ManifestJobEditorFragment : JobFragment
        {
            protected ManifestJobEditorFragment()
            {
            }

            /// <summary>
            /// Constructor the Xamarin.Android runtime uses when it wraps an existing Java
            /// instance.
            /// </summary>
            protected ManifestJobEditorFragment(IntPtr javaReference, JniHandleOwnership transfer)
                : base(javaReference, transfer)
            {
            }

            /// <summary>
            /// Null when the fragment is detached or hosted by an activity of another type.
            /// </summary>
            protected ManifestJobEditorView EditorActivity
            {
                get { return Activity as ManifestJobEditorView; }
            }
        }

        /// <summary>
        /// Fragment for the manifest tab: it shows the label list and the scan totals, lets rows be
        /// selected or reset, and collects typed barcodes through a dialog for which it is the
        /// button listener.
        /// </summary>
        protected class JobManifestFragment : ManifestJobEditorFragment, IDialogInterfaceOnClickListener
        {
            #region Set up

            AndroidView fragmentView;
            /// <summary>
            /// Position and label from the last tap or long press; the label is cleared when the
            /// scan button is pressed.
            /// </summary>
            int _selectedPosition = -1;
            ManifestLabelEntity selectedManifestLabel;

            IList<ManifestLabelEntity> _manifestLabels;

            int _totalScanned;
            int _totalLabels;
            IList<Tuple<string, int, int>> _profileTotals;

            /// <summary>
            /// Input box of the most recent manual-entry dialog; each new dialog replaces it, and
            /// OnClick reads its text.
            /// </summary>
            EditText _manualBarcodeField;
            public Action<string> BarcodeManuallyEntered { get; set; }

            /// <summary>
            /// Without a job the bare layout is returned and no buttons are wired. Otherwise the
            /// buttons are wired to the activity's hooks, and the list and totals already held are
            /// rendered, since they may have been set before this view existed.
            /// </summary>
            public override AndroidView OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
            {
                fragmentView = base.OnCreateView(inflater, container, savedInstanceState);

                if (EditorActivity.Job == null)
                {
                    return fragmentView;
                }

                Button scanBarcodeButton = fragmentView.FindViewById<Button>(Resource.Id.joe_LabelScanner);
                scanBarcodeButton.Click += (s, e) =>
                {
                    if (EditorActivity.BarcodeScanning != null)
                    {
                        // Clearing the selection makes GetManifestLabel return null for a scan
                        // started here.
                        selectedManifestLabel = null;
                        EditorActivity.BarcodeScanning();
                    }
                };

                Button manualInputButton = fragmentView.FindViewById<Button>(Resource.Id.joe_OpenLabelManualInput);
                manualInputButton.Click += (s, e) => { OnClickManualInput(); };

                Button printLabelsButton = fragmentView.FindViewById<Button>(Resource.Id.joe_PrintLabels);
                printLabelsButton.Click += (s, e) =>
                {
                    if (EditorActivity.PrintLabels != null)
                    {
                        EditorActivity.PrintLabels();
                    }
                };

                TextView profileText = fragmentView.FindViewById<TextView>(Resource.Id.joe_ManifestLabelProfileSummary);
                // Tapping the profile summary text toggles the per-profile panel between visible
                // and gone.
                profileText.Click += (s, e) =>
                {
                    LinearLayout profileSummaryPanel = fragmentView.FindViewById<LinearLayout>(Resource.Id.joe_ManifestLabelProfileSummaryPanel);
                    if (profileSummaryPanel.Visibility == ViewStates.Visible)
                        profileSummaryPanel.Visibility = ViewStates.Gone;
                    else
                        profileSummaryPanel.Visibility = ViewStates.Visible;
                };

                SetScannedManifestLabels(EditorActivity.manifestLabels);
                UpdateManifestLabelSummary();

                return fragmentView;
            }
            #endregion

            /// <summary>
            /// Before the view exists the list is only stored. The adapter and its click handlers
            /// are created on the first call that has a view; later calls hand the adapter the new
            /// list, so the handlers are not subscribed twice.
            /// </summary>
            public void SetScannedManifestLabels(IList<ManifestLabelEntity> manifestLabels)
            {
                _manifestLabels = manifestLabels;

                if (fragmentView != null && manifestLabels != null)
                {
                    ListView listview = fragmentView.FindViewById<ListView>(Resource.Id.joe_ManifestLabelListView);
                    ManifestLabelListAdapter adapter = listview.Adapter as ManifestLabelListAdapter;

                    if (adapter == null)
                    {
                        adapter = new ManifestLabelListAdapter(Activity, manifestLabels);
                        listview.Adapter = adapter;

                        listview.ChoiceMode = ChoiceMode.Single;
                        listview.ItemClick += OnClickManifestLabelRow;
                        listview.ItemLongClick += OnLongClickManifestLabelRow;
                    }
                    else
                    {
                        adapter.SetLabels(manifestLabels);
                    }
                }
            }

            public void SetManifestLabelSummary(int totalScanned, int totalLabels, IList<Tuple<string, int, int>> profileTotals)
            {
                _totalScanned = totalScanned;
                _totalLabels = totalLabels;
                _profileTotals = profileTotals;

                UpdateManifestLabelSummary();
            }

            /// <summary>
            /// Rebuilds the summary from the stored totals: a line with the scanned and total label
            /// counts, then one cell per profile tuple, laid out two per row and shown as Item1
            /// followed by Item2 / Item3.
            /// </summary>
            private void UpdateManifestLabelSummary()
            {
                if (fragmentView != null && Activity != null)
                {
                    TextView summaryView = fragmentView.FindViewById<TextView>(Resource.Id.joe_ManifestLabelTotalSummary);
                    summaryView.Text = string.Format(Activity.Resources.GetString(Resource.String.ManifestLabelTotalSummary), _totalScanned, _totalLabels);

                    LinearLayout profileTotals = fragmentView.FindViewById<LinearLayout>(Resource.Id.joe_ManifestLabelProfileSummaryPanel);
                    // Old rows are removed first, so repeated calls do not stack entries.
                    profileTotals.RemoveAllViews();

                    var linearLayoutParams = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.WrapContent);

                    LinearLayout profileSummary;
                    profileSummary = new LinearLayout(Activity) { Orientation = Orientation.Horizontal };
                    profileSummary.LayoutParameters = linearLayoutParams;

                    for (int cnt = 1; cnt <= _profileTotals.Count; cnt++)
                    {
                        Tuple<string, int, int> total = _profileTotals[cnt - 1];

                        LinearLayout profileLayout = new LinearLayout(Activity) { Orientation = Orientation.Horizontal };
                        // Each cell has weight 1, so two cells split a row equally; inside a cell
                        // the label has weight 3 and the value weight 1, giving them three
                        // quarters and one quarter of its width.
                        var layoutParams = new LinearLayout.LayoutParams(0, LinearLayout.LayoutParams.WrapContent, 1);
                        profileLayout.LayoutParameters = layoutParams;
                        var color = new global::Android.Graphics.Color(AndroidX.Core.Content.ContextCompat.GetColor(Activity, Resource.Color.OffWhiteBackgroundColor));
                        profileLayout.SetBackgroundColor(color);
                        // 10 dip converted to pixels for the vertical padding; the horizontal
                        // padding of 5 is in raw pixels.
                        var padding = (int)global::Android.Util.TypedValue.ApplyDimension(global::Android.Util.ComplexUnitType.Dip, 10, Activity.Resources.DisplayMetrics);
                        profileLayout.SetPadding(5, padding, 5, padding);


                        TextView labelTextView = new TextView(Activity);
                        labelTextView.Text = total.Item1 + ": ";
                        labelTextView.LayoutParameters = new LinearLayout.LayoutParams(0, LinearLayout.LayoutParams.WrapContent, 3);
                        labelTextView.SetTextAppearance(Activity, Resource.Style.ManifestLabelSummaryLabelText);

                        TextView valueTextView = new TextView(Activity);
                        valueTextView.Text = string.Format("{0} / {1}", total.Item2, total.Item3);
                        valueTextView.LayoutParameters = new LinearLayout.LayoutParams(0, LinearLayout.LayoutParams.WrapContent, 1);
                        padding = (int)global::Android.Util.TypedValue.ApplyDimension(global::Android.Util.ComplexUnitType.Dip, 10, Activity.Resources.DisplayMetrics);
                        valueTextView.SetPadding(padding, 0, padding, 0);
                        valueTextView.SetTextAppearance(Activity, Resource.Style.ManifestLabelSummaryValueText);

                        profileLayout.AddView(labelTextView);
                        profileLayout.AddView(valueTextView);
                        profileSummary.AddView(profileLayout);

                        // After every second cell the row is committed and a new one is started.
                        // With three totals, cells 1 and 2 form the first row at cnt 2, and cell 3
                        // goes into a new row that the loop leaves uncommitted.
                        if (cnt % 2 == 0)
                        {
                            profileTotals.AddView(profileSummary);
                            profileSummary = new LinearLayout(Activity) { Orientation = Orientation.Horizontal };
                            profileSummary.LayoutParameters = linearLayoutParams;
                        }
                    }

                    // An odd count leaves a half-filled row, which a blank weight-1 panel pads so
                    // the last cell keeps half the width before the row is added. With an even
                    // count, zero included, the pending empty row is dropped.
                    if (_profileTotals.Count % 2 != 0)
                    {
                        var blankPanelLayoutParams = new LinearLayout.LayoutParams(0, LinearLayout.LayoutParams.WrapContent, 1);
                        LinearLayout blankPanel = new LinearLayout(Activity);
                        blankPanel.LayoutParameters = blankPanelLayoutParams;
                        profileSummary.AddView(blankPanel);
                        profileTotals.AddView(profileSummary);
                    }
                }
            }

            /// <summary>
            /// Scrolls to the label's position in this fragment's list; IndexOf gives -1 for a
            /// label not in the list, and then nothing scrolls.
            /// </summary>
            public void ScrollToLabel(ManifestLabelEntity label)
            {
                Activity.RunOnUiThread(() =>
                {
                    ListView listview = fragmentView.FindViewById<ListView>(Resource.Id.joe_ManifestLabelListView);

                    int position = _manifestLabels.IndexOf(label);
                    if (position >= 0 && position < _manifestLabels.Count)
                    {
                        listview.SmoothScrollToPosition(position);
                    }
                });
            }

            public ManifestLabelEntity GetSelectedManifestLabel()
            {
                return selectedManifestLabel;
            }

            protected override int GetLayoutResourceId()
            {
                return Resource.Layout.fragment_manifest_job_editor;
            }

            /// <summary>
            /// Each call builds a new dialog with a fresh input box set for capital letters; both
            /// of its buttons report to this fragment's OnClick.
            /// </summary>
            private void OnClickManualInput()
            {

                var builder = new AndroidAlertDialog.Builder(Activity);
                builder.SetTitle(Resource.String.ManifestBarcodeManualEntryTitle);
                _manualBarcodeField = new EditText(Activity);
                _manualBarcodeField.InputType = global::Android.Text.InputTypes.TextFlagCapCharacters;
                _manualBarcodeField.Text = string.Empty;
                builder.SetView(_manualBarcodeField);
                builder.SetPositiveButton(Resource.String.JobSummaryAddNote, this);
                builder.SetNegativeButton(Resource.String.Cancel, this);
                builder.Show();
            }

            /// <summary>
            /// Only the positive button acts, and the text is trimmed and upper-cased before it is
            /// raised. The emptiness test runs before trimming, so text of only spaces is passed on
            /// as an empty string.
            /// </summary>
            public void OnClick(IDialogInterface dialog, int which)
            {
                if (which == (int)DialogButtonType.Positive)
                {
                    if (_manualBarcodeField != null && !string.IsNullOrEmpty(_manualBarcodeField.Text) && BarcodeManuallyEntered != null)
                    {
                        BarcodeManuallyEntered(_manualBarcodeField.Text.Trim().ToUpper());
                    }
                }
            }

            /// <summary>
            /// A long press selects the row and, only if its label has already been scanned, asks
            /// for confirmation and then raises ResetScannedLabel; a label not yet scanned just
            /// becomes selected.
            /// </summary>
            private void OnLongClickManifestLabelRow(object sender, AdapterView.ItemLongClickEventArgs e)
            {
                ListView listview = fragmentView.FindViewById<ListView>(Resource.Id.joe_ManifestLabelListView);
                ManifestLabelListAdapter adapter = listview.Adapter as ManifestLabelListAdapter;

                _selectedPosition = e.Position;
                selectedManifestLabel = adapter[_selectedPosition];

                Activity.RunOnUiThread(() =>
                {
                    if (selectedManifestLabel != null && selectedManifestLabel.HasBeenScanned)
                    {
                        var confirmDialog = new AndroidAlertDialog.Builder(Activity);
                        confirmDialog.SetIcon(global::Android.Resource.Drawable.IcMenuDelete);
                        confirmDialog.SetTitle(Resource.String.ManifestResetLabelTitle);
                        confirmDialog.SetMessage(Resource.String.ManifestResetLabelMessage);
                        confirmDialog.SetPositiveButton(Resource.String.ContinueButton, (a, b) =>
                        {
                            Activity.RunOnUiThread(() =>
                            {
                                AndroidAlertDialog confirmDialogAlert = confirmDialog.Create();
                                if (EditorActivity.ResetScannedLabel != null)
                                {
                                    EditorActivity.ResetScannedLabel(selectedManifestLabel);
                                }
                                confirmDialogAlert.Dismiss();
                            });
                        });
                        confirmDialog.SetNegativeButton(Resource.String.CancelButton, (a, b) => { });

                        var confirmDialogAlert = confirmDialog.Create();
                        if (!confirmDialogAlert.IsShowing)
                            confirmDialogAlert.Show();
                    }
                });

            }

            /// <summary>
            /// A tap selects the label, clears the single-choice check so the row does not stay
            /// highlighted, and raises LabelClicked.
            /// </summary>
            private void OnClickManifestLabelRow(object sender, AdapterView.ItemClickEventArgs e)
            {
                ListView listview = fragmentView.FindViewById<ListView>(Resource.Id.joe_ManifestLabelListView);
                ManifestLabelListAdapter adapter = listview.Adapter as ManifestLabelListAdapter;

                _selectedPosition = e.Position;
                selectedManifestLabel = adapter[_selectedPosition];

                listview.SetItemChecked(e.Position, false);

                if (EditorActivity.LabelClicked != null)
                {
                    EditorActivity.LabelClicked(selectedManifestLabel);
                }
            }
        }
    }
}
