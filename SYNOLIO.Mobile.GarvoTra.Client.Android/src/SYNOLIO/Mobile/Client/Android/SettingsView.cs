/*
 * Shows grouped configuration settings in an expandable list and lets the user edit them in place
 * through dialogs, toggle buttons, a barcode scanner and clear buttons. A caller fills the screen
 * through the ISettingsView setters and supplies the Save and UnlockSettings actions. Every edit
 * changes a GroupedConfigurationSetting object inside the shared Settings list, and
 * RefreshSettings then binds or updates the SettingAdapter. OnCreateActivity must run before the
 * setters, since it creates Settings and finds the list view. Leaving the screen runs Save when
 * one is set, and unlocking goes through a password dialog whose result comes back in
 * OnPasswordInputSubmitted.
 */
using Android.App;
using Android.OS;
using Android.Content;
using System;
using Android.Views.InputMethods;
using Android.Widget;
using System.Collections.Generic;
using System.Linq;
using Android.Views;
using SYNOLIO.Mobile.Client.Android.Widgets;
using SYNOLIO.Mobile.Client.Android.Request.Barcode;
using SYNOLIO.Mobile.Client.View;
using SYNOLIO.Mobile.Client.Android.Adapter;
using SYNOLIO.Mobile.Entity;
using SYNOLIO.Mobile.Entity.Util;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Configuration;
using Android.Graphics;
using Android.Util;

namespace SYNOLIO.Mobile.Client.Android
{
    [Activity()]
    public class SettingsView : MobileActionBarActivity, ISettingsView, global::Android.Views.View.IOnClickListener, Widgets.PasswordInputDialog.IPasswordInputDialogContext
    {
        /// <summary>
        /// Read in OnCreateOptionsMenu to show the unlock action as already open and disabled, and
        /// set only through SetIsSettingsLocked.
        /// </summary>
        private bool isSettingsUnLocked = false;
        /// <summary>
        /// Holds the whole options menu rather than a single item, so OnPasswordInputSubmitted can
        /// find the unlock action later; it is null until OnCreateOptionsMenu has run.
        /// </summary>
        private global::Android.Views.IMenu lockMenuItem;
        /// <summary>
        /// Floor applied on save: a PollingPeriod entered below this value is stored as this value
        /// instead.
        /// </summary>
        private const int MINIMUM_POLLING_PERIOD = 30000;
        /// <summary>
        /// The only PollingPeriod value for which the warning text in the edit dialog is hidden.
        /// </summary>
        private const int DESIRED_POLLING_PERIOD = 300000;
        private global::Android.Widget.ExpandableListView list;
        /// <summary>
        /// Device names offered in the Bluetooth spinner; a spinner position is used directly as an
        /// index into this list.
        /// </summary>
        private IList<string> _bluetoothDevices = new List<string>();

        public System.Action Save { get; set; }
        public System.Action UnlockSettings { get; set; }
        protected IList<GroupedConfigurationSetting> Settings { get; set; }

        public IList<GroupedConfigurationSetting> GetSettings()
        {
            return Settings;
        }

        /// <summary>
        /// Copies the given items into the existing Settings list rather than replacing the
        /// reference, so the adapter that already holds that list sees the new contents. Settings
        /// is null until OnCreateActivity has run.
        /// </summary>
        public void SetSettings(IList<GroupedConfigurationSetting> settings)
        {
            Settings.Clear();
            foreach (GroupedConfigurationSetting setting in settings)
            {
                Settings.Add(setting);
            }
            this.RefreshSettings();
        }

        /// <summary>
        /// Stores the flag as passed; it only takes effect the next time the options menu is built.
        /// </summary>
        public void SetIsSettingsLocked(bool isSettingsLocked)
        {
            this.isSettingsUnLocked = isSettingsLocked;
        }

        public void SetBluetoothDevices(IList<string> devices)
        {
            _bluetoothDevices = devices;
        }

        /// <summary>
        /// The setting is looked up on the calling thread, but its value is changed and the list
        /// redrawn on the UI thread, because Android views may only be touched there. An unknown
        /// settingId does nothing.
        /// </summary>
        public void SetServerAddress(string serverAddress, string settingId)
        {
            var serverAddressSetting = this.Settings?.FirstOrDefault(s => s.Key == settingId);
            this.RunOnUiThread(() => {
                
                if (serverAddressSetting != null)
                {
                    serverAddressSetting.Value = serverAddress;
                    this.RefreshSettings();
                }
            });
        }

        /// <summary>
        /// The scanned text is written into the setting named by settingId through
        /// SetServerAddress, so a scan for any setting key replaces that setting's value.
        /// </summary>
        public void StartBarcodeScanning(string settingId)
        {
            BarcodeScanner scanner = new BarcodeScanner(this.Application);
            scanner.ScanSuccess = (result) =>
            {
                this.SetServerAddress(result, settingId);
            };
            scanner.Scan();
        }

        /// <summary>
        /// Sets the value to an empty string rather than null, and, like SetServerAddress, applies
        /// the change on the UI thread.
        /// </summary>
        public void ClearSettingValue(string settingId)
        {
            var setting = this.Settings?.FirstOrDefault(s => s.Key == settingId);
            this.RunOnUiThread(() => {

                if (setting != null)
                {
                    setting.Value = string.Empty;
                    this.RefreshSettings();
                }
            });
        }

        /// <summary>
        /// Handles the buttons inside list rows. Each button carries the setting key as a tag
        /// stored under its own resource id, so the tag key must match the button type.
        /// </summary>
        public void OnClick(global::Android.Views.View v)
        {
            if (v.Id == Resource.Id.SettingListItem_ToggleButton)
            {
                // The key is found with the same Key lookup that OnChildClick and the other
                // handlers use, and an unknown key is ignored.
                string id = v.GetTag(Resource.Id.ListItem_ToggleButton).ToString();

                GroupedConfigurationSetting selectedSetting = Settings.FirstOrDefault(s => s.Key == id);
                if (selectedSetting != null)
                {
                    // The comparison ignores case, so "True" and "true" both flip to "False", and
                    // any other value, including an empty one, becomes "True". The list is not
                    // refreshed here.
                    if (selectedSetting.Value.ToLower() == "true")
                    {
                        selectedSetting.Value = "False";
                    }
                    else
                    {
                        selectedSetting.Value = "True";
                    }
                }
            }
            else if(v.Id == Resource.Id.SettingListItem_ScanButton)
            {
                string settingId = v.GetTag(Resource.Id.ListItem_ScanButton).ToString();
                this.StartBarcodeScanning(settingId);
            }
            else if (v.Id == Resource.Id.SettingListItem_ClearButton)
            {
                string settingId = v.GetTag(Resource.Id.ListItem_ClearButton).ToString();
                this.ClearSettingValue(settingId);
            }

        }

        #region Override base classes

        /// <summary>
        /// Builds the screen and its state. Settings and list are created here, and every other
        /// method depends on them.
        /// </summary>
        protected override void OnCreateActivity(Bundle bundle)
        {
            base.OnCreateActivity(bundle);

            this.Title = this.Resources.GetString(Resource.String.SettingsView_Title);

            this.SupportActionBar.SetDisplayHomeAsUpEnabled(true);

            SetContentView(Resource.Layout.SettingsView);

            // Starts empty; the adapter is created only on the first RefreshSettings.
            Settings = new List<GroupedConfigurationSetting>();

            list = FindViewById<global::Android.Widget.ExpandableListView>(Resource.Id.SettingsView_List);
            list.ChildClick += OnChildClick;

            // Routes the system back action to DoBack, the same path as the toolbar Home button.
            OnBackPressedDispatcher.AddCallback(this, new BackPressedCallback(DoBack, true));
        }

        protected override void UpdateStatus(string message)
        {
        }

        /// <summary>
        /// The base menu is built first and this view's actions are inflated into it. The menu is
        /// kept in lockMenuItem so the unlock action can be updated later.
        /// </summary>
        public override bool OnCreateOptionsMenu(global::Android.Views.IMenu menu)
        {
            base.OnCreateOptionsMenu(menu);
            this.lockMenuItem = menu;
            this.MenuInflater.Inflate(Resource.Menu.SettingsView_Actions, menu);
           
            // When settings are already unlocked, the unlock action shows the open-lock icon and
            // is disabled, so it cannot be pressed again.
            if (isSettingsUnLocked)
            {
                if (menu.FindItem(Resource.Id.SettingsView_ActionButton_Unlock) != null)
                {
                    menu.FindItem(Resource.Id.SettingsView_ActionButton_Unlock).SetIcon(Resource.Drawable.ic_lock_open_white_36dp);
                    menu.FindItem(Resource.Id.SettingsView_ActionButton_Unlock).SetEnabled(false);
                }

            }
            // Removes the Demos action if the menu contains it, so that action is not offered on
            // this screen.
            if (menu.FindItem(Resource.Id.MobileActionBarActivity_ActionButton_Demos) != null)
            {
                menu.RemoveItem(Resource.Id.MobileActionBarActivity_ActionButton_Demos);
            }
            return true;
        }

        /// <summary>
        /// Each check is a separate if rather than else-if, and the method returns true for every
        /// item, so no item falls through to the base handling.
        /// </summary>
        public override bool OnOptionsItemSelected(global::Android.Views.IMenuItem item)
        {
            if (item.ItemId == global::Android.Resource.Id.Home)
            {
                this.DoBack();
            }

            if(item.ItemId == Resource.Id.SettingsView_ActionButton_Unlock)
            {
                this.ShowPasswordInputDialog();
            }

            if(item.ItemId == Resource.Id.SettingsView_ActionButton_Keyboard)
            {
                this.HideKeyboard(HideSoftInputFlags.NotAlways, null);
            }

            return true;
        }

        /// <summary>
        /// The dialog reports back through IPasswordInputDialogContext, that is,
        /// OnPasswordInputSubmitted on this activity.
        /// </summary>
        private void ShowPasswordInputDialog()
        {
            var passwordInputDialog = Widgets.PasswordInputDialog.NewInstance(this, this.Resources.GetString(Resource.String.Enter_Password));
            passwordInputDialog.Show(this.SupportFragmentManager, "SHOW_PASSWORD_INPUT");
        }

        #endregion Override base classes

        /// <summary>
        /// The first call creates and binds the adapter over the Settings list; later calls pass
        /// the list in again and notify, so rows redraw after in-place edits.
        /// </summary>
        private void RefreshSettings()
        {
            SettingAdapter adapter = this.list.ExpandableListAdapter as SettingAdapter;
            
            if (adapter == null)
            {
                adapter = new SettingAdapter(this, Settings);
                this.list.SetAdapter(adapter);
            }
            else
            {
                adapter.SetItems(this.Settings, false);
                adapter.NotifyDataSetChanged();
            }
        }

        /// <summary>
        /// The event gives only group and child positions, so they are turned back into a setting
        /// here. Groups are the distinct Group values sorted, and children are the group's settings
        /// sorted by Name. This maps to the right setting only if the adapter shows rows in that
        /// same order.
        /// </summary>
        private void OnChildClick(object sender, ExpandableListView.ChildClickEventArgs e)
        {
            var groups = this.Settings.Select(s => s.Group).Distinct().OrderBy(s => s).ToList();
            var groupName = groups[e.GroupPosition];

            var settings = this.Settings.Where(s => s.Group == groupName).OrderBy(s => s.Name).ToList();
            GroupedConfigurationSetting selectedSetting = settings[e.ChildPosition];

            // Display-only settings open no editor.
            if (selectedSetting.State == SettingStatus.DisplayOnly)
            {
                return;
            }

            // These three keys are chosen from the known device list instead of being typed.
            if (selectedSetting.Key == "BluetoothBarcodeDevice" || selectedSetting.Key == "BluetoothPrinterDevice" || selectedSetting.Key == "BluetoothRFIDDevice")
            {
                // Bluetooth devices need to be shown slightly differently so we can choose from the list of paired devices.
                var dialog = new MobileAlertDialogFragment();
                dialog.Title = selectedSetting.Name;

                var spinner = new Spinner(this);
                var adapter = new ArrayAdapter<string>(this, global::Android.Resource.Layout.SimpleSpinnerItem, _bluetoothDevices);
                adapter.SetDropDownViewResource(global::Android.Resource.Layout.SimpleSpinnerDropDownItem);

                spinner.Adapter = adapter;

                // Preselects the current device only when its exact name is in the list; otherwise
                // the spinner keeps its default first position.
                if (selectedSetting.Value != null)
                {
                    string selectedValue = this._bluetoothDevices.FirstOrDefault(x => x == selectedSetting.Value);
                    if (selectedValue != null)
                    {
                        spinner.SetSelection(_bluetoothDevices.IndexOf(selectedValue));
                    }
                }

                dialog.MessageView = spinner;

                dialog.PositiveCallback = () =>
                {
                    // If position is 0 (None) we can just save a blank value instead.
                    string deviceToSave = string.Empty;
                    // Position 0 saves an empty value. For example, picking position 2 stores
                    // _bluetoothDevices[2].
                    if (spinner.SelectedItemPosition > 0)
                    {
                        deviceToSave = this._bluetoothDevices[spinner.SelectedItemPosition];
                    }

                    selectedSetting.Value = deviceToSave;
                    this.RefreshSettings();
                };
                dialog.CancelCallback = () =>
                {
                    // Do nothing..
                };
                dialog.Show(this.SupportFragmentManager, "ENTER_VALUE_DIALOG");
            }
            else if (selectedSetting.IsEnum)
            {
                // Any exception thrown while building the enum choices is shown as an error toast,
                // and no dialog opens.
                try
                {
                    var dialog = new MobileAlertDialogFragment();
                    dialog.Title = selectedSetting.Name;

                    var spinner = new Spinner(this);
                    // Maps each int key to a name; the spinner shows the names in dictionary
                    // Values order.
                    Dictionary<int, string> enums = EnumHelper.GetEnumsAsDictionary(selectedSetting.TypeAssemblyQualified);
                    var adapter = new ArrayAdapter<string>(this, global::Android.Resource.Layout.SimpleSpinnerItem, enums.Values.ToArray());

                    spinner.Adapter = adapter;
                    // Preselects the entry that matches the stored value, using the int that
                    // EnumHelper returns for it as the spinner position.
                    spinner.SetSelection(EnumHelper.GetIntFromEnumDictionary(selectedSetting.Value, enums));

                    dialog.MessageView = spinner;

                    dialog.PositiveCallback = () =>
                    {
                        // The spinner position is looked up as a key in enums. The name found is
                        // stored only when the keys run 0, 1, 2 in the same order as the displayed
                        // Values.
                        selectedSetting.Value = enums[spinner.SelectedItemPosition];
                        this.RefreshSettings();
                    };
                    dialog.CancelCallback = () =>
                    {
                        // Do nothing..
                    };
                    dialog.Show(this.SupportFragmentManager, "ENTER_VALUE_DIALOG");
                }
                catch(Exception ex)
                {
                    ShowToast(ex.Message, IToastDuration.Long, IToastType.Error);
                }

            }
            else
            {
                switch (selectedSetting.Type)
                {
                    // Boolean settings are changed with the row's toggle button in OnClick, so
                    // tapping the row itself does nothing.
                    case "Boolean":
                        //no listener for this defined 
                        return;
                    default:
                        global::Android.App.AlertDialog.Builder alert = new global::Android.App.AlertDialog.Builder(this);
                        alert.SetTitle(selectedSetting.Name);

                        EditText input = new EditText(this);
                        input.Text = selectedSetting.Value;

                        // Create main layout
                        LinearLayout mainLayout = new LinearLayout(this);
                        mainLayout.LayoutParameters = new LinearLayout.LayoutParams(
                            ViewGroup.LayoutParams.MatchParent,
                            ViewGroup.LayoutParams.WrapContent);
                        mainLayout.Orientation = global::Android.Widget.Orientation.Vertical;
                        mainLayout.SetPadding(4, 4, 4, 4);

                        var imageView = new global::Android.Widget.ImageView(this);
                        imageView.SetBackgroundResource(Resource.Drawable.keyboard_dismiss_icon);

                        // Converts 36 density-independent pixels to physical pixels, rounding to
                        // the nearest whole pixel. For example, density 2.0 gives 36 × 2 + 0.5 =
                        // 72.5, which becomes 72, and density 1.5 gives 54.5, which becomes 54.
                        DisplayMetrics metrics = this.Resources.DisplayMetrics;
                        float size = 36;
                        float pixels = metrics.Density * size;
                        int finalSize = (int)(pixels + 0.5f);

                        LinearLayout.LayoutParams imageParams = new LinearLayout.LayoutParams(finalSize, finalSize);
                        imageParams.Gravity = GravityFlags.Right;
                        imageParams.TopMargin = 4;
                        

                        imageView.LayoutParameters = imageParams;

                        // The icon closes the soft keyboard without closing the dialog.
                        imageView.Click += delegate (object s, EventArgs i) {
                            this.HideKeyboard(HideSoftInputFlags.NotAlways, mainLayout);
                        };

                        mainLayout.AddView(imageView);

                        // Chooses the keyboard type from the setting's type name. Integer types
                        // get digits only, Double also allows a decimal point, and every other
                        // type gets multi-line text.
                        switch (selectedSetting.Type)
                        {
                            case "Int":
                            case "Int16":
                            case "Int32":
                            case "Int64":
                                input.InputType = global::Android.Text.InputTypes.ClassNumber;
                                break;
                            case "Double":
                                input.InputType = global::Android.Text.InputTypes.ClassNumber | global::Android.Text.InputTypes.NumberFlagDecimal;
                                break;
                            default:
                                input.InputType = global::Android.Text.InputTypes.ClassText | global::Android.Text.InputTypes.TextFlagMultiLine;
                                break;
                        }

                        mainLayout.AddView(input);

                        // Only the PollingPeriod setting gets a red warning line under the input.
                        // It is evaluated once for the starting value and again on every text
                        // change.
                        if (selectedSetting.Key == "PollingPeriod")
                        {
                            // Add hint to say polling period should be changed to more sensible number.
                            TextView errorText = new TextView(this);
                            errorText.TextSize = 14;
                            errorText.Text = this.Resources.GetString(Resource.String.PollinfPeriod_Warning);
                            errorText.SetTextColor(Color.Red);

                            double pollingTime = input.Text.TryParseToDouble();
                            // The warning is hidden only when the parsed value equals
                            // DESIRED_POLLING_PERIOD, because both bounds are the same constant.
                            errorText.Visibility = (pollingTime >= DESIRED_POLLING_PERIOD && pollingTime <= DESIRED_POLLING_PERIOD) ? ViewStates.Gone : ViewStates.Visible;
                            mainLayout.AddView(errorText);

                            // Handle text changed.
                            input.TextChanged += (s, o) =>
                            {
                                double pollingTime = input.Text.TryParseToDouble();
                                errorText.Visibility = (pollingTime >= DESIRED_POLLING_PERIOD && pollingTime <= DESIRED_POLLING_PERIOD) ? ViewStates.Gone : ViewStates.Visible;
                            };
                        }

                        alert.SetView(mainLayout);

                        // Stores the text exactly as typed, except for PollingPeriod: a parsed
                        // value below MINIMUM_POLLING_PERIOD is stored as "30000". For example,
                        // typing 10000 saves "30000".
                        alert.SetPositiveButton(Resource.String.Save, (dialog, which) =>
                        {
                            double pollingTime = input.Text.TryParseToDouble();
                            selectedSetting.Value = selectedSetting.Key == "PollingPeriod" && pollingTime < MINIMUM_POLLING_PERIOD
                                ? MINIMUM_POLLING_PERIOD.ToString()
                                : input.Text;
                            this.RefreshSettings();
                        });

                        alert.SetNegativeButton(Resource.String.Dialog_Cancel, (dialog, which) =>
                        {
                            // Do nothing..
                        });

                        alert.Create();

                        alert.Show();

                        break;
                }
            }
        }

        /// <summary>
        /// When a Save action is set, it runs and a toast confirms it, and this method does not
        /// close the activity. Without a Save action, the activity simply closes.
        /// </summary>
        protected virtual void DoBack()
        {
            if (this.Save != null)
            {
                this.Save();
                ShowToast(Resources.GetString(Resource.String.SettingsSaved), IToastDuration.Short, IToastType.Information);
            }
            else
            {
                Close();
            }
        }

        /// <summary>
        /// Only a non-empty password accepted by ApplicationManager unlocks. In that case
        /// UnlockSettings runs and the unlock action switches to the open icon and is disabled.
        /// This relies on the menu already having been created. Any other input only shows a short
        /// toast.
        /// </summary>
        public void OnPasswordInputSubmitted(string input)
        {
            if (input != null && !string.IsNullOrEmpty(input) && SYNOLIO.Mobile.Client.ApplicationManager.Instance.IsSettingsPasswordValid(input))
            {
                UnlockSettings?.Invoke();
                this.lockMenuItem.FindItem(Resource.Id.SettingsView_ActionButton_Unlock).SetIcon(Resource.Drawable.ic_lock_open_white_36dp);
                this.lockMenuItem.FindItem(Resource.Id.SettingsView_ActionButton_Unlock).SetEnabled(false);
            }
            else
            {
                ShowToast(this.Resources.GetString(Resource.String.Password_Incorrect), IToastDuration.Short, IToastType.Information);
            }
        }
    }
}
