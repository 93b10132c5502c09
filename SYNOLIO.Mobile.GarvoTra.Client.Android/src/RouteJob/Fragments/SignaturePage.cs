/*
 * Provides the abstract base for the route job signature step: a fragment where the customer
 * either signs on a pad with a printed name or a reason for not signing is picked. Subclasses
 * supply the stored signature, reason ids, terms id and the callbacks that persist them through
 * the abstract members, and this class drives the controls from them. OnCreateView finds the
 * controls, wires their handlers and restores an unfinished signature from JSON kept on the route
 * job. Each resume runs Refresh, which reloads the reasons, applies read-only rules and fills the
 * waste transfer details. The next button runs IsNextValid, then SetSignature, and only moves on
 * when both succeed.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Android.Adapter;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Util;
using SYNOLIO.Mobile.GarvoTra.Client.Resources;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Entity.Util;
using Newtonsoft.Json;
using SYNOLIO.Mobile.Client.Android;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.RouteJob.Fragments
{
    using View = global::Android.Views.View;
    /// <summary>
    /// Signing and choosing a no-signature reason are kept mutually exclusive: whenever one path
    /// becomes active, the controls of the other are disabled or cleared.
    /// </summary>
    public abstract class SignaturePage : RouteJobDetailsPage
    {
        #region Abstracts

        /// <summary>
        /// Called with null when the spinner returns to its placeholder position, and by
        /// SetSignature with the chosen reason when no new signature is being captured.
        /// </summary>
        public abstract Action<ReasonEntity> NoSignatureReasonSelected { get; }
        /// <summary>
        /// Receives the rendered pad image bytes; its result decides whether the pad is cleared and
        /// whether the next button moves on.
        /// </summary>
        public abstract Func<byte[], Task<bool>> CaptureSignature { get; }
        public abstract Action RefreshSignatureNameAction { get; }
        /// <summary>
        /// A non-null, non-empty array means a signature is already stored: SetSignature then
        /// captures nothing, and DisableInput shows it as an image.
        /// </summary>
        public abstract byte[] SavedSignature { get; }
        public abstract int? TermsAndConditionsId { get; }
        /// <summary>
        /// Reason ids of null or zero and below are treated throughout as no reason.
        /// </summary>
        public abstract int? SavedNoSignatureReasonId { get; }
        public abstract bool IsSignatureRequired { get; }
        public abstract bool IsSignatureValid { get; }
        public abstract bool TermsAndConditionsAgreedTo { get; set; }
        /// <summary>
        /// Set from the spinner's selection and reset to null when the placeholder at position 0 is
        /// chosen; RefreshNoSignatureReasons prefers it over the saved id.
        /// </summary>
        public abstract int? CurrentlySelectedNoSignatureReasonId { get; set; }

        #endregion

        #region Controls

        /// <summary>
        /// Indexed in step with the spinner positions; OnCreateView starts it empty and each
        /// Refresh replaces it with the reasons from the data context.
        /// </summary>
        protected List<ReasonEntity> noSignatureReasons { get; set; }
        protected Spinner noSignatureReasonSpinner { get; set; }
        protected Xamarin.Controls.SignaturePadView signaturePadView { get; set; }
        protected EditText printedName { get; set; }
        protected CheckBox termsAndConditionsCheckbox { get; set; }

        #endregion

        #region Virtual Properties

        /// <summary>
        /// Extra read-only rules for a subclass, run by SetReadOnlyMode after the generic
        /// disabling; null means none.
        /// </summary>
        public virtual Action SetReadOnlyModeRules { get; }

        #endregion

        #region Android Handlers

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            View view = inflater.Inflate(Resource.Layout.fragment_route_job_signature, container, false);
            // Until Refresh loads the reasons, any spinner selection falls into the handler's else
            // branch, because the position check fails against an empty list.
            noSignatureReasons = new List<ReasonEntity>();

            if (view != null)
            {
                // Controls are only looked up and handlers only attached when a route job exists;
                // otherwise the bare inflated view is returned.
                if (DataContext?.RouteJob != null)
                {
                    noSignatureReasonSpinner = view.FindViewById<Spinner>(Resource.Id.spnNoSignatureReasons);
                    signaturePadView = view.FindViewById<Xamarin.Controls.SignaturePadView>(Resource.Id.signaturePadView);
                    printedName = view.FindViewById<EditText>(Resource.Id.editTextPrintedName);
                    termsAndConditionsCheckbox = view.FindViewById<CheckBox>(Resource.Id.termsAndConditionsCheckbox);

                    // Both the waste transfer header and its details block follow the same route
                    // job flag.
                    view.FindViewById<TextView>(Resource.Id.txtWasteTransferHeader).Visibility = DataContext.RouteJob.IsWasteTransferFormattedSignatureEnabled ? ViewStates.Visible : ViewStates.Gone;
                    view.FindViewById<LinearLayout>(Resource.Id.layoutWasteTransferDetails).Visibility = DataContext.RouteJob.IsWasteTransferFormattedSignatureEnabled ? ViewStates.Visible : ViewStates.Gone;

                    var linearLayoutTermsAndConditions = view.FindViewById<LinearLayout>(Resource.Id.layoutTermsAndConditionsContent);
                    linearLayoutTermsAndConditions.Visibility = TermsAndConditionsId.HasValue ? ViewStates.Visible : ViewStates.Gone;

                    if (TermsAndConditionsId.HasValue)
                    {
                        // Starts checked only if the terms were agreed and no reason is saved; for
                        // example, agreed with saved reason 3 gives an unchecked box.
                        termsAndConditionsCheckbox.Checked = this.TermsAndConditionsAgreedTo && (this.SavedNoSignatureReasonId == null || this.SavedNoSignatureReasonId <= 0);
                        // Disabled only when both the saved and the currently selected reason ids
                        // are positive.
                        termsAndConditionsCheckbox.Enabled = this.SavedNoSignatureReasonId == null || this.SavedNoSignatureReasonId <= 0 || this.CurrentlySelectedNoSignatureReasonId == null || this.CurrentlySelectedNoSignatureReasonId <= 0;

                        // Pad and printed name follow the checkbox while the spinner takes the
                        // opposite state, so agreeing to the terms opens signing and closes the
                        // reason choice.
                        this.signaturePadView.Enabled = this.termsAndConditionsCheckbox.Checked;
                        this.ToggleEditText(this.printedName, this.termsAndConditionsCheckbox.Checked);
                        this.noSignatureReasonSpinner.Enabled = !this.termsAndConditionsCheckbox.Checked;
                    }

                    this.noSignatureReasonSpinner.ItemSelected += (s, e) =>
                    {
                        // Position 0 is a placeholder and never a reason; with four reasons,
                        // positions 1 to 3 select one and anything else clears the selection.
                        if (e.Position > 0 && e.Position < this.noSignatureReasons.Count)
                        {
                            this.CurrentlySelectedNoSignatureReasonId = this.noSignatureReasons[e.Position].ReasonId;

                            // Picking a reason unticks the terms, wipes any strokes and locks the
                            // pad; ToggleEditText with its default argument disables the name
                            // field.
                            this.termsAndConditionsCheckbox.Enabled = false;
                            this.termsAndConditionsCheckbox.Checked = false;
                            this.signaturePadView.Clear();
                            this.signaturePadView.Enabled = false;

                            this.ToggleEditText(this.printedName);
                        }
                        else
                        {
                            // Clearing the no signature reason because there is no selection
                            this.NoSignatureReasonSelected?.Invoke(null);

                            // The terms checkbox is enabled again only when no signature image is
                            // stored.
                            this.termsAndConditionsCheckbox.Enabled = this.SavedSignature == null || this.SavedSignature?.Length == 0;
                            this.termsAndConditionsCheckbox.Checked = this.TermsAndConditionsAgreedTo;
                            this.CurrentlySelectedNoSignatureReasonId = null;
                            // When terms exist, the pad and name stay under the checkbox handler's
                            // control instead of being reopened here.
                            if (!TermsAndConditionsId.HasValue)
                            {
                                this.signaturePadView.Enabled = true;
                                this.ToggleEditText(this.printedName, true);
                            }
                        }
                    };

                    // Runs after each finished stroke.
                    this.signaturePadView.StrokeCompleted += (s, e) =>
                    {
                        // Without terms, the first stroke locks the reason spinner;
                        // OnClearSignature unlocks it again.
                        if (!TermsAndConditionsId.HasValue)
                        {
                            noSignatureReasonSpinner.Enabled = false;
                        }

                        // The full stroke set is stored as JSON on the route job after every
                        // stroke, so the end of OnCreateView can redraw it when the view is
                        // rebuilt.
                        var json = JsonConvert.SerializeObject(signaturePadView.Strokes);
                        this.DataContext.RouteJob.TemporarySavedSignatureStrokes = json;
                    };

                    // Attached as a named method rather than a lambda so SetSignature can detach
                    // and reattach it.
                    this.signaturePadView.Cleared += this.OnClearSignature;

                    termsAndConditionsCheckbox.CheckedChange += (s, e) =>
                    {
                        // Writes the agreement straight back through the subclass property before
                        // the controls are toggled.
                        this.TermsAndConditionsAgreedTo = e.IsChecked;

                        this.noSignatureReasonSpinner.Enabled = !e.IsChecked;
                        this.ToggleEditText(this.printedName, e.IsChecked);
                        this.signaturePadView.Enabled = e.IsChecked;

                        // Unticking the terms also wipes whatever was drawn, so a signature never
                        // remains without agreement.
                        if (!e.IsChecked)
                        {
                            this.signaturePadView.Clear();
                        }
                    };

                    var buttonBack = view.FindViewById<Button>(Resource.Id.button_routejob_details_back);
                    // IsBackValid always returns true here, so back always navigates.
                    buttonBack.Click += (s, e) =>
                    { 
                        if (IsBackValid())
                        {
                            Back();
                        }
                    };

                    var buttonSave = view.FindViewById<Button>(Resource.Id.button_routejob_details_next);
                    // Validation runs first, and SetSignature only when it passes; the tracking
                    // callback and Next only run when capture or reason handling also returned
                    // true, otherwise the page stays.
                    buttonSave.Click += async (s, e) =>
                    {
                        var nextValid = IsNextValid();
                        if (nextValid)
                        {
                            nextValid = await SetSignature();
                        }

                        if (nextValid)
                        {
                            DataContext.TrackedPageNext?.Invoke(this.GetType().Name);
                            Next();
                        }
                    };

                    // Restores strokes saved by the StrokeCompleted handler, deserialised as
                    // arrays of points.
                    if (this.signaturePadView != null && !String.IsNullOrWhiteSpace(DataContext.RouteJob.TemporarySavedSignatureStrokes))
                    {
                        var loadedStrokes = JsonConvert.DeserializeObject<System.Drawing.PointF[][]>(DataContext.RouteJob.TemporarySavedSignatureStrokes);
                        this.signaturePadView.LoadStrokes(loadedStrokes);
                    }
                }
            }

            return view;
        }

        /// <summary>
        /// Runs when the pad is cleared: reopens the reason spinner only without terms and outside
        /// read-only mode, and always drops the saved strokes; any exception is broadcast as a
        /// notification instead of being thrown.
        /// </summary>
        private void OnClearSignature(object sender, EventArgs e)
        {
            try
            {
                if (!TermsAndConditionsId.HasValue && !this.IsReadOnly())
                {
                    this.noSignatureReasonSpinner.Enabled = true;
                }
                this.DataContext.RouteJob.TemporarySavedSignatureStrokes = null;
            }
            catch (Exception exception)
            {
                ((IBroadcaster)ApplicationManager.Instance).Broadcast(new NotificationMessage(string.Format(strings.ErrorClearingSignature, exception), null));
            }
        }

        public override void OnResume()
        {
            base.OnResume();
            // Refreshing on every resume makes reasons, read-only state and waste details follow
            // the current route job data.
            this.Refresh();
        }

        public override void Refresh()
        {
            // Does nothing before the view exists or once the fragment has no activity.
            if (this.View == null || this.Activity == null)
            {
                return;
            }

            if (this.RefreshSignatureNameAction != null)
            {
                this.RefreshSignatureNameAction();
            }

            this.RefreshNoSignatureReasons();
            // Runs after the reasons are loaded, so its disabling and the saved-signature checkbox
            // state apply on top of the selection restored there.
            this.SetReadOnlyMode();

            this.SetWasteTransferInfo();
            // The quantity block is shown only for jobs with quantities enabled; otherwise it
            // keeps its layout default.
            if (this.DataContext?.RouteJob != null && this.DataContext.RouteJob.IsQuantityEnabled)
            {
                this.View.FindViewById<LinearLayout>(Resource.Id.layoutQuantityActual).Visibility = ViewStates.Visible;

                this.View.FindViewById<TextView>(Resource.Id.txtWasteTransferQuantityType)!.Text = this.DataContext.RouteJob.ActionDescription;

                var containerTypes = this.DataContext.GetContainerTypes();
                if (containerTypes?.Count > 0)
                {
                    if (this.DataContext.RouteJob.ContainerWorkItems?.Count > 0)
                    {
                        // The container type shown is the one matching the first container work
                        // item.
                        var container = containerTypes.FirstOrDefault(x => x.ContainerTypeId == this.DataContext.RouteJob.ContainerWorkItems[0]!.ContainerTypeId);
                        if (container != null)
                        {
                            this.View.FindViewById<TextView>(Resource.Id.txtWasteTransferContainerWorkType)!.Text = container.Description;
                        }
                    }
                }

                this.View.FindViewById<TextView>(Resource.Id.txtWasteTransferQuantityActual)!.Text = this.DataContext.RouteJob.ActualQuantity.ToString();
                this.View.FindViewById<TextView>(Resource.Id.txtWasteTransferQuantityPlanned)!.Text = this.DataContext.RouteJob.PlannedQuantity.ToString();
            }

        }

        /// <summary>
        /// Generic disabling applies only when IsReadOnly is true, but the subclass rules run in
        /// every case.
        /// </summary>
        protected override void SetReadOnlyMode()
        {
            if (this.IsReadOnly())
            {
                this.DisableInput();
            }
            if (this.SetReadOnlyModeRules != null)
            {
                this.SetReadOnlyModeRules();
            }
        }

        /// <summary>
        /// Locks every input and hides the no-signature hint; a stored signature is decoded with
        /// BitmapFactory and shown as an image with the terms ticked, while no stored signature
        /// with terms hides the terms block.
        /// </summary>
        private void DisableInput()
        {
            if (this.DataContext?.RouteJob != null)
            {
                this.termsAndConditionsCheckbox.Enabled = false;
                this.View.FindViewById<EditText>(Resource.Id.editTextPrintedName).Enabled = false;
                this.noSignatureReasonSpinner.Enabled = false;
                this.noSignatureReasonSpinner.Clickable = false;
                this.printedName.Enabled = false;
                this.View.FindViewById<LinearLayout>(Resource.Id.layout_routejob_details_signature_no_signature_hint).Visibility = ViewStates.Gone;

                if (this.SavedSignature != null && this.SavedSignature.Length != 0)
                {
                    this.termsAndConditionsCheckbox.Checked = true;
                    this.View.FindViewById<LinearLayout>(Resource.Id.layout_routejob_details_image_signature).Visibility = ViewStates.Visible;

                    var bitmap = BitmapFactory.DecodeByteArray(this.SavedSignature, 0, this.SavedSignature.Length);

                    this.View.FindViewById<ImageView>(Resource.Id.signature_image).SetImageBitmap(bitmap);
                }
                else
                {
                    if (TermsAndConditionsId.HasValue)
                    {
                        this.View.FindViewById<LinearLayout>(Resource.Id.layoutTermsAndConditionsContent).Visibility = ViewStates.Gone;
                    }
                }
            }
        }

        private void RefreshNoSignatureReasons()
        {
            var layout_with_spinner = this.View.FindViewById<LinearLayout>(Resource.Id.layout_routejob_details_signature_no_signature);
            if (layout_with_spinner == null)
            {
                return;
            }

            // Reloaded on each refresh, so the list used by the spinner handler matches the
            // current data.
            this.noSignatureReasons = this.DataContext?.GetNoSignatureReasons();
            if (this.noSignatureReasons?.Count > 0)
            {
                layout_with_spinner.Visibility = ViewStates.Visible;

                // The adapter is built on the first refresh with a description-only label per
                // reason, and later refreshes only notify it of changes.
                if (this.noSignatureReasonSpinner.Adapter == null)
                {
                    var noSignatureReasonAdapter = new SYNOLIO.Mobile.Client.Android.Adapter.ObjectToStringArrayAdapter<ReasonEntity>(
                        this.Activity,
                        global::Android.Resource.Layout.SimpleSpinnerItem,
                        this.noSignatureReasons,
                        x => x.Description);
                    noSignatureReasonAdapter.SetDropDownViewResource(global::Android.Resource.Layout.SimpleSpinnerDropDownItem);
                    this.noSignatureReasonSpinner.Adapter = noSignatureReasonAdapter;
                }
                else
                {
                    (this.noSignatureReasonSpinner.Adapter as ObjectToStringArrayAdapter<ReasonEntity>)!.NotifyDataSetChanged();
                }

                // The current choice wins over the saved one; for example, current null and saved
                // 5 selects the reason whose id is 5 and unticks the terms.
                var selectedReasonId = this.CurrentlySelectedNoSignatureReasonId ?? this.SavedNoSignatureReasonId;
                if (selectedReasonId != null && selectedReasonId >= 0)
                {
                    var selectedIndex = this.noSignatureReasons.FindIndex(r => r.GetId() == selectedReasonId.Value);
                    this.noSignatureReasonSpinner.SetSelection(selectedIndex);
                    this.termsAndConditionsCheckbox.Checked = false;
                }
                else
                {
                    // Without a reason id the placeholder is selected, which drives the spinner
                    // handler into its clearing branch.
                    this.noSignatureReasonSpinner.SetSelection(0);
                }
            }
            else
            {
                this.HideNoSignatureReasonsLayout();
            }
        }

        /// <summary>
        /// Hides the no signature reason selection. This method is called when there are no reasons to choose from
        /// </summary>
        private void HideNoSignatureReasonsLayout()
        {
            var layout_with_spinner = this.View.FindViewById<LinearLayout>(Resource.Id.layout_routejob_details_signature_no_signature);
            if (layout_with_spinner == null)
            {
                return;
            }

            layout_with_spinner.Visibility = ViewStates.Gone;
            return;
        }

        #endregion

        public override bool IsBackValid()
        {
            return true;
        }

        /// <summary>
        /// Mandatory checks apply only to a started, actionable, writable job that requires a
        /// signature, with no reason chosen and no stored signature; those checks need strokes, a
        /// printed name of at least two words and, for waste transfer jobs with terms, the ticked
        /// box.
        /// </summary>
        public override bool IsNextValid()
        {
            var routeJob = this.DataContext?.RouteJob;

            if (routeJob == null)
            {
                return false;
            }

            if (routeJob.StartTime != null && this.DataContext.RouteJob.IsActionable && !this.DataContext.RouteJob.IsRouteGroupReadonly && this.IsSignatureRequired)
            {
                if (this.CurrentlySelectedNoSignatureReasonId == null || this.CurrentlySelectedNoSignatureReasonId <= 0)
                {
                    if (this.SavedSignature == null)
                    {
                        if (this.signaturePadView.Strokes.Length == 0)
                        {
                            this.ShowToast(base.Resources.GetString(Resource.String.empty_signature_reason_message_signaturepage));
                            return false;
                        }

                        var printedname = this.View.FindViewById<EditText>(Resource.Id.editTextPrintedName);
                        if (String.IsNullOrWhiteSpace(printedname.Text))
                        {
                            this.ShowToast(base.Resources.GetString(Resource.String.not_specified_printed_name_lbl_signaturepage));
                            return false;
                        }

                        // The trimmed name is split on single spaces; "Ann" gives one part and is
                        // rejected, while "Ann Lee" gives two and passes.
                        if (printedname.Text.Trim().Split(" ").Length < 2)
                        {
                            this.ShowToast(base.Resources.GetString(Resource.String.full_name_required_message_signaturepage));
                            return false;
                        }

                        if (!this.termsAndConditionsCheckbox.Checked && routeJob.IsWasteTransferFormattedSignatureEnabled && this.TermsAndConditionsId != null)
                        {
                            this.ShowToast(base.Resources.GetString(Resource.String.terms_and_conditions_not_checked_required_message_signaturepage));
                            return false;
                        }
                    }
                }
            }

            // Even when no signature is required, any strokes drawn still need a valid two-word
            // printed name.
            if (this.signaturePadView.Strokes.Length != 0)
            {
                var printedname = this.View.FindViewById<EditText>(Resource.Id.editTextPrintedName);
                if (String.IsNullOrWhiteSpace(printedname.Text))
                {
                    this.ShowToast(base.Resources.GetString(Resource.String.not_specified_printed_name_lbl_signaturepage));
                    return false;
                }

                if (printedname.Text.Trim().Split(" ").Length < 2)
                {
                    this.ShowToast(base.Resources.GetString(Resource.String.full_name_required_message_signaturepage));
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Read-only when the job has not started, is not actionable, already has a valid
        /// signature, or belongs to a read-only route group.
        /// </summary>
        public override bool IsReadOnly()
        {
            return !this.DataContext.RouteJob.StartTime.HasValue || !this.DataContext.RouteJob.IsActionable || this.IsSignatureValid || this.DataContext.RouteJob.IsRouteGroupReadonly;
        }

        /// <summary>
        /// Runs SetSignature without acting on its result.
        /// </summary>
        public override async void DoPageNextSpecificOperations()
        {
           await SetSignature();
        }

        public override void DoPageBackSpecificOperations(){}

        /// <summary>
        /// Captures a new signature only when the pad has strokes and nothing is stored yet;
        /// otherwise a positive current reason is passed on. It returns false only when the capture
        /// callback reports failure.
        /// </summary>
        private async Task<bool> SetSignature()
        {
            bool retVal = true;

            if (this.signaturePadView != null && this.signaturePadView.Strokes != null && this.signaturePadView.Strokes.Count() > 0
                && (this.SavedSignature == null || this.SavedSignature.Count() <= 0))
            {
                // The pad is rendered as black strokes on a white background and converted to
                // bytes for the subclass callback.
                byte[] signatureBytes = this.signaturePadView.GetImage(global::Android.Graphics.Color.Black, global::Android.Graphics.Color.White, true, true).ToByteArray();

                retVal = await this.CaptureSignature?.Invoke(signatureBytes);

                if (retVal)
                {
                    // OnClearSignature is detached around Clear so clearing after a successful
                    // capture does not run it.
                    this.signaturePadView.Cleared -= this.OnClearSignature;
                    this.signaturePadView.Clear();
                    this.signaturePadView.Cleared += this.OnClearSignature;

                    // Only customer signature pages confirm the capture with a dialog.
                    if (this is CustomerSignaturePage)
                    {
                        ShowConfirmMessage();
                    }
                }
            }
            else if (this.CurrentlySelectedNoSignatureReasonId > 0)
            {
                // The reason is looked up by id in the loaded list; if it is missing there, null
                // is passed on.
                var selReason = this.noSignatureReasons.FirstOrDefault(x => x.ReasonId == this.CurrentlySelectedNoSignatureReasonId);

                this.NoSignatureReasonSelected?.Invoke(selReason);
            }

            // Saved strokes are dropped whenever the result is true, including when neither branch
            // ran.
            if (retVal)
            {
                this.DataContext.RouteJob.TemporarySavedSignatureStrokes = null;
            }

            return retVal;
        }

        /// <summary>
        /// Simple success dialog whose OK handler is empty, so clicking it just closes the dialog.
        /// </summary>
        public void ShowConfirmMessage()
        {
            var builder = new global::Android.App.AlertDialog.Builder(this.Context);
            builder.SetTitle(base.Resources.GetString(Resource.String.success));
            builder.SetMessage(base.Resources.GetString(Resource.String.signature_was_captured_sucessfully));
            builder.SetPositiveButton(Resource.String.ok, (a, b) => { });
            var dialog = builder.Create();
            if (!dialog.IsShowing)
            {
                dialog.Show();
            }
        }

        /// <summary>
        /// Fills the read-only waste transfer fields from the route job and the data context
        /// lookups.
        /// </summary>
        private void SetWasteTransferInfo()
        {
            this.View.FindViewById<TextView>(Resource.Id.txtWasteTransferCustomerName)!.Text = this.DataContext?.RouteJob?.CustomerName;
            this.View.FindViewById<TextView>(Resource.Id.txtWasteTransferCustomerAddress)!.Text = this.DataContext?.RouteJob?.Address;

            this.View.FindViewById<TextView>(Resource.Id.txtWasteTransferJobRef)!.Text = this.DataContext?.RouteJob?.JobReference;

            this.View.FindViewById<TextView>(Resource.Id.txtWasteTransferJobType)!.Text = this.DataContext?.RouteJob?.ActionDescription;

            var containerTypes = this.DataContext?.GetContainerTypes();
            if (containerTypes != null)
            {
                if (this.DataContext?.RouteJob.ContainerWorkItems.Count > 0)
                {
                    var container = this.DataContext?.RouteJob.ContainerWorkItems[0];
                    var containerType = containerTypes.FirstOrDefault(x => x.GetId() == container.ContainerTypeId);
                    // The container type's description is preferred, falling back to the work
                    // item's own description.
                    this.View.FindViewById<TextView>(Resource.Id.txtWasteTransferContainer)!.Text = containerType != null ? containerType.Description : container.Description;
                }
            }

            this.SetMaterial();

            var linearLayoutTermsAndConditions = this.View.FindViewById<LinearLayout>(Resource.Id.layoutTermsAndConditionsContent);
            var termsAndconditions = this.DataContext?.GetTermsAndConditions();
            // The terms content is shown only when the terms id matches an entry in the loaded
            // terms; otherwise the whole terms block is hidden.
            if (this.DataContext?.RouteJob == null 
                || !TermsAndConditionsId.HasValue 
                || termsAndconditions == null
                || termsAndconditions.FirstOrDefault(x => x.TermsAndConditionsId == TermsAndConditionsId.Value) == null)
            {
                linearLayoutTermsAndConditions.Visibility = ViewStates.Gone;
            }
            else
            {
                var termsAndCondition = termsAndconditions.FirstOrDefault(x => x.TermsAndConditionsId == TermsAndConditionsId.Value);
                this.View.FindViewById<TextView>(Resource.Id.txtWasteTransferTermsAndContents)!.Text = termsAndCondition.Content;
            }

            this.View.FindViewById<TextView>(Resource.Id.txtWasteTransferEWC)!.Text = this.DataContext?.RouteJob?.EWCCode;
            this.View.FindViewById<TextView>(Resource.Id.txtWasteTransferSICCode)!.Text = this.DataContext?.RouteJob?.SICCode;
            this.View.FindViewById<TextView>(Resource.Id.txtWasteTransferSICCodeDescription)!.Text = this.DataContext?.RouteJob?.SICCodeDescription;
            this.View.FindViewById<TextView>(Resource.Id.txtWasteTransferAreaOfOrigin)!.Text = this.DataContext?.RouteJob?.AreaOfOrigin;
            this.View.FindViewById<TextView>(Resource.Id.txtWasteTransferTerritorialAuthority)!.Text = this.DataContext?.RouteJob?.LocalAuthority;
            this.View.FindViewById<TextView>(Resource.Id.txtWasteTransferCarrier)!.Text = this.DataContext?.RouteJob?.Carrier;
            this.View.FindViewById<TextView>(Resource.Id.txtWasteTransferCarrierPermit)!.Text = this.DataContext?.RouteJob?.CarrierPermit;

            var disposalSites = this.DataContext?.GetDisposalSites();
            if (disposalSites != null)
            {
                if (this.DataContext.RouteJob.DefaultDisposalSiteId.HasValue)
                {
                    // The site is matched on the job's default disposal site id; no match leaves
                    // the three site fields empty.
                    var disposalSite = disposalSites.FirstOrDefault(s => s.SupplierSiteId == this.DataContext?.RouteJob?.DefaultDisposalSiteId);
                    this.View.FindViewById<TextView>(Resource.Id.txtWasteTransferTF)!.Text = disposalSite?.SiteName;
                    this.View.FindViewById<TextView>(Resource.Id.txtWasteTransferTFAddress)!.Text = disposalSite?.AddressAsOneLine;
                    this.View.FindViewById<TextView>(Resource.Id.txtWasteTransferFacilityPermit)!.Text = disposalSite?.WasteCarrierLicenceNumber;
                }
            }
        }

        /// <summary>
        /// Enables or disables typing in the field; with the default false, InputTypes.Null also
        /// stops the soft keyboard from editing it.
        /// </summary>
        private void ToggleEditText(EditText editText, bool enable = false)
        {
            editText.Enabled = enable;
            editText.FocusableInTouchMode = enable;
            editText.Focusable = enable;
            editText.InputType = enable ? InputTypes.ClassText : InputTypes.Null;
        }

        /// <summary>
        /// The material row is shown only for the listed pre-picked, on-the-fly and delivery job
        /// types; other types leave it at its layout default.
        /// </summary>
        private void SetMaterial()
        {
            var routeJob = this.DataContext?.RouteJob;
            var materials = this.DataContext?.GetMaterials();
            if (materials != null)
            {
                var layoutMaterial = this.View.FindViewById<LinearLayout>(Resource.Id.layoutMaterial);

                if (layoutMaterial != null)
                {
                    switch (routeJob!.JobType)
                    {
                        case JobType.RWMT_PrePicked:
                        case JobType.LMT_PrePicked:
                        case JobType.RWMT_OnTheFly:
                        case JobType.LMT_OnTheFly:
                        case JobType.Delivery:
                            layoutMaterial.Visibility = ViewStates.Visible;

                            // The catalogue description is preferred, with the job's own material
                            // description used when the id is not found.
                            var material = materials.FirstOrDefault(m => m.MaterialId == routeJob.MaterialId);

                            if (material != null)
                            {
                                this.View.FindViewById<TextView>(Resource.Id.txtWasteTransferMaterial)!.Text = material.Description;
                            }
                            else
                            {
                                this.View.FindViewById<TextView>(Resource.Id.txtWasteTransferMaterial)!.Text = routeJob.MaterialDescription;
                            }
                            break;
                    }
                }
            }
        }
    }
}
