/*
 * Base page for route job screens where a container's serial number or tag is typed in or scanned.
 * OnCreateView inflates the collection layout and hooks a Zebra receiver to the data context's
 * scan callback. InitTagAndSerial then picks the container type for the page's work type and
 * builds the serial and tag radio choices from that type's mandatory and visible flags. OnResume
 * attaches the text, click and radio handlers and registers the scanner; OnPause detaches the text
 * and click handlers and unregisters it. The setters push values into the view, and RefreshMatches
 * updates the expected-versus-entered checkboxes after each change.
 */
using System;
using System.Linq;
using Android.Content;
using Android.OS;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Widget;
using SYNOLIO.Mobile.GarvoTra.Client.RouteJob.View;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client.Utils;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.RouteJob.Fragments
{
    using View = global::Android.Views.View;
    /// <summary>
    /// Subclasses must handle container note edits. InitTagAndSerial tests whether the instance is
    /// a DropPage, RemovalPage or RepairPage to decide which container work item supplies the
    /// container type.
    /// </summary>
    public abstract class ScanPage : RouteJobDetailsPage
    {
        /// <summary>
        /// Created in OnCreateView and then registered and unregistered with the activity in
        /// OnResume and OnPause, so those two calls rely on OnCreateView having run first.
        /// </summary>
        protected IBarcodeScanner barcodeScanner;

        /// <summary>
        /// Optional listener told the new input mode whenever OnRadioButtonChanged handles the
        /// serial or tag button, after the data context's own callback has run.
        /// </summary>
        public Action<RouteJobInputFieldMode> RadioButtonChangedAction { get; set; }

        /// <summary>
        /// Forwards each scanned string to DataContext.BarcodeScanComplete; if the data context or
        /// its callback is null, the scan is dropped.
        /// </summary>
        public Action<string> barcodeAction;

        /// <summary>
        /// Set by InitTagAndSerial. While it is null, the radio layout is left as inflated, and
        /// IsSerialNoOrTagMandatoryAndNotEmpty reports success.
        /// </summary>
        public ContainerTypeEntity ContainerType { get; set; }

        // Last formatted tag value shown in the hint
        private string lastFormattedTag;

        /// <summary>
        /// The scanner is built before the layout is inflated. InitTagAndSerial is given the
        /// freshly inflated view because the fragment's View property is not set yet at this point.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            barcodeAction = (s) => {
                DataContext?.BarcodeScanComplete?.Invoke(s);
            };
            barcodeScanner = new ZebraReceiver(barcodeAction);

            View view = inflater.Inflate(Resource.Layout.RouteJobCollectionPage, container, false);

            InitTagAndSerial(view);

            return view;
        }

        public override void OnResume()
        {
            base.OnResume();

            // Refresh runs before the handlers below are attached, so any text it sets
            // synchronously does not trigger them.
            Refresh();

            if (View != null)
            {
                View.FindViewById<AutoCompleteTextView>(Resource.Id.RouteJobCollection_SerialNo).TextChanged += OnSerialNoChanged;
                View.FindViewById<AutoCompleteTextView>(Resource.Id.RouteJobCollection_Tag).TextChanged += OnTagChanged;
                View.FindViewById<EditText>(Resource.Id.RouteJobCollection_ExpectedTag).TextChanged += OnExpectedTagChanged;
                View.FindViewById<EditText>(Resource.Id.RouteJobCollection_ExpectedSerialNo).TextChanged += OnExpectedSerialNoChanged;
                View.FindViewById<EditText>(Resource.Id.RouteJobCollection_ContainerNotes).TextChanged += OnContainerNotesChanged;
                View.FindViewById<Button>(Resource.Id.RouteJobCollection_ScanBarcode).Click += OnScanButtonClicked;
                View.FindViewById<RadioGroup>(Resource.Id.RouteJobCollection_TagOrSerial).CheckedChange += (sender, args) => OnRadioButtonChanged(sender, args, View);
                View.FindViewById<TextView>(Resource.Id.RouteJobCollection_Container).Visibility = ViewStates.Visible;
                // Pairs with Unregister in OnPause; the receiver listens only while the page is
                // resumed.
                barcodeScanner.Register(this.Activity);
            }

        }

        /// <summary>
        /// Chooses the container type and lays out the serial and tag radio buttons. The container
        /// type id defaults to the first container work item. It is replaced by the Dropped,
        /// Removed or Repair work item when this page is a DropPage, RemovalPage or RepairPage.
        /// </summary>
        public void InitTagAndSerial(View view)
        {
            var serialNoEditText = view.FindViewById<AutoCompleteTextView>(Resource.Id.RouteJobCollection_SerialNo);
            var serialNoRadioButton = view.FindViewById<RadioButton>(Resource.Id.RouteJobCollection_RadioButtonSerialNo);
            var tagEditText = view.FindViewById<AutoCompleteTextView>(Resource.Id.RouteJobCollection_Tag);
            var tagRadioButton = view.FindViewById<RadioButton>(Resource.Id.RouteJobCollection_RadioButtonTag);
            var radioGroup = view.FindViewById<RadioGroup>(Resource.Id.RouteJobCollection_TagOrSerial);

            var tagOrSerialLabel = view.FindViewById<TextView>(Resource.Id.RouteJobCollection_TagOrSerialLabel);
            var serialNoLayout = view.FindViewById<LinearLayout>(Resource.Id.RouteJobCollection_SerialNoLayout);

            // The red asterisk is placed in front of the serial or tag label only when that field
            // is mandatory.
            var asterisk = new SpannableString(Resources.GetString(Resource.String.Fragment_RouteJobCollection_RequiredField));
            asterisk.SetSpan(new ForegroundColorSpan(global::Android.Graphics.Color.Red), 0, asterisk.Length(), 0);
            var normalSerialSpanString = new SpannableString(Resources.GetString(Resource.String.Fragment_RouteJobCollection_SerialNo));
            var normalTagSpanString = new SpannableString(Resources.GetString(Resource.String.Fragment_RouteJobCollection_Tag));

            if (DataContext != null)
            {
                var routeJob = DataContext.RouteJob;
                var containerTypeItemString = view.FindViewById<TextView>(Resource.Id.RouteJobCollection_Container).Text;
                // This needs a route job, at least one known container type and at least one work
                // item. Otherwise ContainerType keeps its previous value, which may be null and
                // lead to the early return below.
                if (routeJob != null && DataContext.GetContainerTypes().Count > 0 && routeJob.ContainerWorkItems.Count > 0)
                {
                    int? containerTypeId = routeJob.ContainerWorkItems.First().ContainerTypeId;

                    if (this is DropPage)
                    {
                        containerTypeId = routeJob.GetContainerWorkItem(ContainerWorkEntity.ContainerWorkType.Dropped).ContainerTypeId;
                    }
                    else if (this is RemovalPage)
                    {
                        containerTypeId = routeJob.GetContainerWorkItem(ContainerWorkEntity.ContainerWorkType.Removed).ContainerTypeId;
                    }
                    else if (this is RepairPage)
                    {
                        containerTypeId = routeJob.GetContainerWorkItem(ContainerWorkEntity.ContainerWorkType.Repair).ContainerTypeId;
                    }

                    // If no container type has this id, ContainerType becomes null, the container
                    // label keeps its layout text, and the method returns before the radio group
                    // is touched.
                    ContainerType = DataContext.GetContainerTypes().FirstOrDefault(e => e.ContainerTypeId == containerTypeId);
                    if (ContainerType != null)
                    {
                        view.FindViewById<TextView>(Resource.Id.RouteJobCollection_Container).Text = ContainerType.Description;
                    }
                }
            }


            // Without a container type or the serial controls, the radio group keeps the buttons
            // from the layout and none is checked here.
            if (ContainerType == null || serialNoEditText == null || serialNoRadioButton == null)
            {
                return;
            }

            // Both buttons are detached and re-added only if they should be shown. Serial is
            // always added before tag, so serial becomes child 0, which SetRadioButton uses as the
            // default.
            radioGroup.RemoveAllViews();

            // When neither mandatory flag has a value, both buttons are offered without asterisks
            // and the label and serial layout are shown. Otherwise each field follows its own
            // flags: mandatory adds it with an asterisk, visible adds it plain, and neither hides
            // its text box and button.
            if ((!ContainerType.IsSerialNumberMandatory.HasValue && !ContainerType.IsTagNumberMandatory.HasValue))

            {
                AddRadioButtonToGroup(serialNoRadioButton, radioGroup);
                AddRadioButtonToGroup(tagRadioButton, radioGroup);
                tagOrSerialLabel.Visibility = ViewStates.Visible;
                serialNoLayout.Visibility = ViewStates.Visible;
            }
            else
            {
                if (ContainerType.IsSerialNumberMandatory.Value == true)
                {
                    SpannableStringBuilder builder = new SpannableStringBuilder();
                    builder.Append(asterisk);
                    builder.Append(normalSerialSpanString);
                    serialNoRadioButton.SetText(builder, TextView.BufferType.Spannable);
                    AddRadioButtonToGroup(serialNoRadioButton, radioGroup);
                }
                else
                {
                    if (ContainerType.IsSerialNumberVisible.Value == true)
                    {
                        AddRadioButtonToGroup(serialNoRadioButton, radioGroup);
                    }
                    else
                    {
                        serialNoEditText.Visibility = ViewStates.Gone;
                        serialNoRadioButton.Visibility = ViewStates.Gone;
                    }
                }
                // Missing tag controls end the method here, so SetRadioButton is skipped and no
                // button is checked.
                if (tagEditText == null || tagRadioButton == null)
                {
                    return;
                }
                if (ContainerType.IsTagNumberMandatory.Value == true)
                {
                    SpannableStringBuilder builder = new SpannableStringBuilder();
                    builder.Append(asterisk);
                    builder.Append(normalTagSpanString);
                    tagRadioButton.SetText(builder, TextView.BufferType.Spannable);
                    AddRadioButtonToGroup(tagRadioButton, radioGroup);
                }
                else
                {
                    if (ContainerType.IsTagNumberVisible.Value == true)
                    {
                        AddRadioButtonToGroup(tagRadioButton, radioGroup);
                    }
                    else
                    {
                        tagEditText.Visibility = ViewStates.Gone;
                        tagRadioButton.Visibility = ViewStates.Gone;
                    }
                }
                // Example: both mandatory flags false and both visible flags false leave the group
                // empty and hide the label and layout. SetRadioButton then finds no children and
                // does nothing.
                if (!ContainerType.IsTagNumberVisible.Value && !ContainerType.IsSerialNumberVisible.Value)
                {
                    tagOrSerialLabel.Visibility = ViewStates.Gone;
                    serialNoLayout.Visibility = ViewStates.Gone;
                }
            }

            SetRadioButton(view);

        }

        /// <summary>
        /// The button may have been set to Gone earlier, so it is made visible again as it rejoins
        /// the group.
        /// </summary>
        private void AddRadioButtonToGroup(RadioButton radioButton, RadioGroup radioGroup)
        {
            radioButton.Visibility = ViewStates.Visible;
            radioGroup.AddView(radioButton);
        }

        /// <summary>
        /// Without a view nothing happens. Choosing serial shows the serial box and hides the tag
        /// box, while choosing tag does the reverse and also focuses the tag box. Either choice
        /// notifies the data context and then RadioButtonChangedAction. Any other checked id is
        /// ignored.
        /// </summary>
        private void OnRadioButtonChanged(object sender, RadioGroup.CheckedChangeEventArgs e, View view = null)
        {
            if (view == null)
            {
                return;
            }
            switch (e.CheckedId)
            {
                case Resource.Id.RouteJobCollection_RadioButtonSerialNo:
                    view.FindViewById<AutoCompleteTextView>(Resource.Id.RouteJobCollection_Tag).Visibility = ViewStates.Gone;
                    view.FindViewById<AutoCompleteTextView>(Resource.Id.RouteJobCollection_SerialNo).Visibility = ViewStates.Visible;
                    DataContext?.OnRouteJobRadioButtonChanged?.Invoke(RouteJobInputFieldMode.SerialNo);
                    RadioButtonChangedAction?.Invoke(RouteJobInputFieldMode.SerialNo);
                    break;
                case Resource.Id.RouteJobCollection_RadioButtonTag:
                    view.FindViewById<AutoCompleteTextView>(Resource.Id.RouteJobCollection_SerialNo).Visibility = ViewStates.Gone;
                    view.FindViewById<AutoCompleteTextView>(Resource.Id.RouteJobCollection_Tag).Visibility = ViewStates.Visible;
                    view.FindViewById<AutoCompleteTextView>(Resource.Id.RouteJobCollection_Tag).RequestFocus();
                    DataContext?.OnRouteJobRadioButtonChanged?.Invoke(RouteJobInputFieldMode.Tag);
                    RadioButtonChangedAction?.Invoke(RouteJobInputFieldMode.Tag);
                    break;
            }
        }

        /// <summary>
        /// Returns true when there is nothing to check: no route job, or neither mandatory flag has
        /// a value. If both fields are mandatory, both must pass IsNullOrHasWhiteSpace; otherwise
        /// any mandatory field that passes is enough. Example: serial mandatory, tag not, serial
        /// "A1" gives true. Both mandatory with an empty tag gives false. Both flags false gives
        /// true.
        /// </summary>
        public bool IsSerialNoOrTagMandatoryAndNotEmpty(ContainerWorkEntity.ContainerWorkType containerWorkType)
        {
            var routeJob = DataContext?.RouteJob;
            // A null ContainerType makes both conditional reads null, so the check also passes in
            // that case.
            if (routeJob == null || (ContainerType?.IsSerialNumberMandatory == null && ContainerType?.IsTagNumberMandatory == null))
            {
                return true;
            }

            var containerWork = routeJob.GetContainerWorkItem(containerWorkType);
            var serialNoRequired = ContainerType.IsSerialNumberMandatory == true;
            var tagRequired = ContainerType.IsTagNumberMandatory == true;

            var serialNoIsValid = serialNoRequired && !containerWork.SerialNumber.IsNullOrHasWhiteSpace();
            var tagIsValid = tagRequired && !containerWork.Tag.IsNullOrHasWhiteSpace();

            //If both are required
            if (serialNoRequired && tagRequired)
            {
                return serialNoIsValid && tagIsValid;
            }

            //If at least one is required
            return (!serialNoRequired && !tagRequired) || serialNoIsValid || tagIsValid;
        }

        /// <summary>
        /// Removes the text and click handlers and unregisters the scanner before the base pause
        /// runs.
        /// </summary>
        public override void OnPause()
        {
            if (View != null)
            {
                View.FindViewById<EditText>(Resource.Id.RouteJobCollection_ExpectedTag).TextChanged -= OnExpectedTagChanged;

                View.FindViewById<AutoCompleteTextView>(Resource.Id.RouteJobCollection_Tag).TextChanged -= OnTagChanged;
                View.FindViewById<EditText>(Resource.Id.RouteJobCollection_ExpectedSerialNo).TextChanged -= OnExpectedSerialNoChanged;
                View.FindViewById<AutoCompleteTextView>(Resource.Id.RouteJobCollection_SerialNo).TextChanged -= OnSerialNoChanged;
                View.FindViewById<EditText>(Resource.Id.RouteJobCollection_ContainerNotes).TextChanged -= OnContainerNotesChanged;

                View.FindViewById<Button>(Resource.Id.RouteJobCollection_ScanBarcode).Click -= OnScanButtonClicked;

                barcodeScanner.Unregister(this.Activity);
            }

            base.OnPause();
        }

        /// <summary>
        /// The page is read-only when the job has not started, is not actionable, already has a
        /// valid customer signature, or belongs to a read-only route group. DataContext and its
        /// RouteJob must be non-null.
        /// </summary>
        public override bool IsReadOnly()
        {
            return !DataContext.RouteJob.StartTime.HasValue || !DataContext.RouteJob.IsActionable || DataContext.RouteJob.IsCustomerSignatureValid || DataContext.RouteJob.IsRouteGroupReadonly;
        }

        /// <summary>
        /// Clears the serial and tag error markers before locking the form, so read-only fields do
        /// not keep showing validation errors. The form inside the scroll view is then enabled or
        /// disabled as a whole.
        /// </summary>
        protected override void SetReadOnlyMode()
        {
            bool isReadOnly = IsReadOnly();

            if (isReadOnly)
            {
                View.FindViewById<AutoCompleteTextView>(Resource.Id.RouteJobCollection_Tag).Error = null;
                View.FindViewById<AutoCompleteTextView>(Resource.Id.RouteJobCollection_SerialNo).Error = null;
            }

            ScrollView formScrollView = View.FindViewById<ScrollView>(Resource.Id.RouteJobCollection_Layout);
            SYNOLIO.Mobile.GarvoTra.Client.Android.Util.ReadOnlyModeHelper.EnableDisablePage(formScrollView, isReadOnly);

        }

        public virtual void SetContainerType(string containerType)
        {
            if (View != null)
            {
                View.FindViewById<TextView>(Resource.Id.RouteJobCollection_Container).Text = containerType;
            }
        }

        /// <summary>
        /// Returns null rather than empty text while the view does not exist yet, and the same
        /// pattern holds for GetSerialNo.
        /// </summary>
        public string GetTag()
        {
            if (View != null)
            {
                return View.FindViewById<AutoCompleteTextView>(Resource.Id.RouteJobCollection_Tag).Text;
            }

            return null;
        }

        /// <summary>
        /// Assigning Text also fires OnTagChanged while the handlers are attached, so
        /// RefreshMatches can run twice. The diagnostics log the cursor before and after the
        /// change, or -1 if the box was not found.
        /// </summary>
        public void SetTag(string tag)
        {
            if (View != null)
            {
                var tv = View.FindViewById<AutoCompleteTextView>(Resource.Id.RouteJobCollection_Tag);
                DataContext?.LogDiagnostic?.Invoke($"ScanPage.SetTag(prog): incoming='{tag}' currentText='{tv?.Text}' cursorBefore={tv?.SelectionStart ?? -1}");
                tv.Text = tag;
                DataContext?.LogDiagnostic?.Invoke($"ScanPage.SetTag(prog): after; newText='{tv?.Text}' cursorAfter={tv?.SelectionStart ?? -1}");
                RefreshMatches();
            }
        }

        /// <summary>
        /// The work is posted to the UI thread, and nothing happens if the fragment has no
        /// activity, no view, or no hint view. The hint is hidden and lastFormattedTag cleared when
        /// the formatted value is empty or exactly equal to the raw text. Example: raw "abc" and
        /// formatted "ABC" show the hint and store "ABC"; raw "ABC" and formatted "ABC" hide it.
        /// </summary>
        public void SetTagFormattedHint(string formattedTag)
        {
            // Ensure everything happens on the UI thread
            this.Activity?.RunOnUiThread(() =>
            {
                if (View == null)
                {
                    return;
                }

                var hintTv = View.FindViewById<TextView>(Resource.Id.RouteJobCollection_TagFormattedHint);
                if (hintTv == null)
                {
                    return;
                }

                // Read raw from the actual EditText to avoid stale bindings
                var tv = View.FindViewById<AutoCompleteTextView>(Resource.Id.RouteJobCollection_Tag);
                var raw = tv?.Text;

                // Diagnostics: capture inputs and visibility before decision
                DataContext?.LogDiagnostic?.Invoke($"ScanPage.SetTagFormattedHint: formatted='{formattedTag}' rawTag='{raw}' hintVisible={hintTv.Visibility == ViewStates.Visible}");

                // If the formatted value is empty, or matches the raw text exactly, hide the hint
                if (string.IsNullOrEmpty(formattedTag) || string.Equals(raw, formattedTag, StringComparison.Ordinal))
                {
                    hintTv.Visibility = ViewStates.Gone;
                    hintTv.Text = string.Empty;
                    lastFormattedTag = null;
                    DataContext?.LogDiagnostic?.Invoke("ScanPage.SetTagFormattedHint: hint hidden");
                }
                else
                {
                    // The resource string is formatted with the formatted tag as its argument.
                    hintTv.Text = Resources.GetString(Resource.String.Fragment_RouteJobCollection_FormattedTag, formattedTag);
                    hintTv.Visibility = ViewStates.Visible;
                    lastFormattedTag = formattedTag;
                    DataContext?.LogDiagnostic?.Invoke("ScanPage.SetTagFormattedHint: hint shown");
                }
                // Also refresh expected vs actual match checkboxes after any tag change
                RefreshMatches();
            });
        }

        /// <summary>
        /// A null or empty tag changes nothing, so an expected tag that was shown earlier stays
        /// visible. The same rule holds for SetExpectedSerialNumber.
        /// </summary>
        public virtual void SetExpectedTag(string tag)
        {
            if (View != null && !string.IsNullOrEmpty(tag))
            {
                View.FindViewById<LinearLayout>(Resource.Id.RouteJobCollection_ExpectedTagLayout).Visibility = ViewStates.Visible;
                View.FindViewById<EditText>(Resource.Id.RouteJobCollection_ExpectedTag).Text = tag;
                RefreshMatches();
            }
        }

        public string GetSerialNo()
        {
            if (View != null)
            {
                return View.FindViewById<AutoCompleteTextView>(Resource.Id.RouteJobCollection_SerialNo).Text;
            }

            return null;
        }

        public void SetSerialNo(string serialNo)
        {
            if (View != null)
            {
                View.FindViewById<AutoCompleteTextView>(Resource.Id.RouteJobCollection_SerialNo).Text = serialNo;
                RefreshMatches();
            }
        }

        /// <summary>
        /// Child 0 is the default. The data context's RouteJobInputField overrides it when it is
        /// SerialNo or Tag. OnRadioButtonChanged is called directly so that field visibility and
        /// callbacks update even when Check raises no event, for example during OnCreateView before
        /// the CheckedChange handler is attached.
        /// </summary>
        public void SetRadioButton(View view)
        {
            //set checked radio button to user selectable radio buttons
            if (view != null && view.FindViewById<RadioGroup>(Resource.Id.RouteJobCollection_TagOrSerial).ChildCount > 0)
            {
                var defaultRadioButton = view.FindViewById<RadioGroup>(Resource.Id.RouteJobCollection_TagOrSerial).GetChildAt(0);
                var radioGroup = view.FindViewById<RadioGroup>(Resource.Id.RouteJobCollection_TagOrSerial);
                var checkRadioButton = (RadioButton)defaultRadioButton;

				// The pattern match passes only for a non-null SerialNo or Tag value; any other
				// value keeps the first child checked.
				if (DataContext?.RouteJobInputField is RouteJobInputFieldMode specifiedRadioButton
                    && specifiedRadioButton == RouteJobInputFieldMode.SerialNo)
                {
                    checkRadioButton = view.FindViewById<RadioButton>(Resource.Id.RouteJobCollection_RadioButtonSerialNo);
                }
                else if (DataContext?.RouteJobInputField is RouteJobInputFieldMode specifiedRadioButtonTwo
					 && specifiedRadioButtonTwo == RouteJobInputFieldMode.Tag)
                {
                    checkRadioButton = view.FindViewById<RadioButton>(Resource.Id.RouteJobCollection_RadioButtonTag);
                }

                radioGroup.Check(checkRadioButton.Id);
                OnRadioButtonChanged(radioGroup, new RadioGroup.CheckedChangeEventArgs(checkRadioButton.Id), view);
            }
        }

        public void SetExpectedSerialNumber(string serialNo)
        {
            if (View != null && !string.IsNullOrEmpty(serialNo))
            {
                View.FindViewById<LinearLayout>(Resource.Id.RouteJobCollection_ExpectedSerialNoLayout).Visibility = ViewStates.Visible;
                View.FindViewById<EditText>(Resource.Id.RouteJobCollection_ExpectedSerialNo).Text = serialNo;
                RefreshMatches();
            }
        }

        /// <summary>
        /// Only acts when inventory validation is enabled; otherwise any existing error on the
        /// serial box is left as it is.
        /// </summary>
        public void SetSerialNoValidation(bool isValid)
        {
            if ((View != null) && (DataContext != null) && DataContext.GetInventoryValidationEnabled())
            {
                if (isValid == false)
                {
                    View.FindViewById<AutoCompleteTextView>(Resource.Id.RouteJobCollection_SerialNo).Error = Resources.GetString(Resource.String.Fragment_RouteJobCollection_SerialNoCheckFailed);
                }
                else
                {
                    View.FindViewById<AutoCompleteTextView>(Resource.Id.RouteJobCollection_SerialNo).Error = null;
                }
            }
        }

        public void SetContainerNotes(string containerNotes)
        {
            if (View != null)
            {
                View.FindViewById<EditText>(Resource.Id.RouteJobCollection_ContainerNotes).Text = containerNotes;
            }
        }

        protected abstract void OnContainerNotesChanged(object sender, TextChangedEventArgs e);

        protected virtual void OnExpectedSerialNoChanged(object sender, TextChangedEventArgs e)
        {
            RefreshMatches();
        }

        protected virtual void OnSerialNoChanged(object sender, TextChangedEventArgs e)
        {
            RefreshMatches();
        }

        protected virtual void OnExpectedTagChanged(object sender, TextChangedEventArgs e)
        {
            RefreshMatches();
        }

        /// <summary>
        /// Only logs the edit and refreshes matches. lastFormattedTag is not cleared here, so a
        /// typed edit is still compared through the last formatted value until SetTagFormattedHint
        /// runs again.
        /// </summary>
        protected virtual void OnTagChanged(object sender, TextChangedEventArgs e)
        {
            var tv = sender as AutoCompleteTextView;
            DataContext?.LogDiagnostic?.Invoke($"ScanPage.OnTagChanged: newText='{e.Text}' start={e.Start} before={e.BeforeCount} after={e.AfterCount} cursor={tv?.SelectionStart ?? -1} prevLastFormatted='{lastFormattedTag}'");
            // When user edits the raw field, refresh match indicators immediately
            RefreshMatches();
        }

        /// <summary>
        /// Requires View to be non-null. Each checkbox is both checked and enabled only on an
        /// exact, case-sensitive match, so a mismatch shows an unchecked, greyed-out box. Example:
        /// expected "T-01", raw "t01" and lastFormattedTag "T-01" count as a match. The serial
        /// number is compared raw, with no formatting.
        /// </summary>
        private void RefreshMatches()
        {
            var expected = View.FindViewById<EditText>(Resource.Id.RouteJobCollection_ExpectedTag).Text;
            var raw = View.FindViewById<AutoCompleteTextView>(Resource.Id.RouteJobCollection_Tag).Text;
            // Prefer the formatted value if present
            var effective = !string.IsNullOrEmpty(lastFormattedTag) ? lastFormattedTag : raw;
            bool isMatchTag = expected == effective;
            DataContext?.LogDiagnostic?.Invoke($"ScanPage.RefreshMatches: expected='{expected}' raw='{raw}' effective='{effective}' match={isMatchTag} lastFormatted='{lastFormattedTag}'");
            View.FindViewById<CheckBox>(Resource.Id.RouteJobCollection_ExpectedTagCheckbox).Checked = isMatchTag;
            View.FindViewById<CheckBox>(Resource.Id.RouteJobCollection_ExpectedTagCheckbox).Enabled = isMatchTag;

            var expectedSerial = View.FindViewById<EditText>(Resource.Id.RouteJobCollection_ExpectedSerialNo).Text;
            var serial = View.FindViewById<AutoCompleteTextView>(Resource.Id.RouteJobCollection_SerialNo).Text;
            bool isMatchSerial = expectedSerial == serial;
            View.FindViewById<CheckBox>(Resource.Id.RouteJobCollection_ExpectedSerialNoCheckbox).Checked = isMatchSerial;
            View.FindViewById<CheckBox>(Resource.Id.RouteJobCollection_ExpectedSerialNoCheckbox).Enabled = isMatchSerial;
        }

        /// <summary>
        /// Does nothing when there is no data context.
        /// </summary>
        void OnScanButtonClicked(object sender, EventArgs e)
        {
            DataContext?.StartBarcodeScanning();
        }

        /// <summary>
        /// Scan pages have no extra work when the user moves to the next or previous page.
        /// </summary>
        public override void DoPageNextSpecificOperations()
        {
            
        }

        public override void DoPageBackSpecificOperations()
        {
            
        }
    }
}
