/*
 * An Android activity that captures a hand-drawn signature on a SignaturePadView and can gate
 * saving behind an optional terms-and-conditions agreement. All persistent settings (title,
 * colours, summary lines, terms text, agreement flag and the last signature image) are read and
 * written through the State bundle, so OnSaveInstanceState stores them under StateKey and
 * OnCreateActivity swaps them back in before any property is read. The presenter pushes content in
 * through the Set methods, each of which updates State and then refreshes the affected views.
 * RefreshSummary and RefreshTermsAndConditions together decide whether the shared
 * summary-and-terms area is shown, and whether the pad and Save button are usable.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using SYNOLIO.Mobile.Client.View;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;
using Java.Lang;
using Xamarin.Controls;
using Color = Android.Graphics.Color;
using Console = System.Console;
using Exception = System.Exception;
using String = System.String;

namespace SYNOLIO.Mobile.Client.Android
{
    [Activity()]
    public class SignatureCaptureView : MobileActivity, ISignatureCaptureView
    {
        /// <summary>
        /// Invoked by OnSave once any required terms agreement is in place; a null value makes Save
        /// a silent no-op.
        /// </summary>
        public Action Save { get; set; }
        public Action CloseView { get; set; }

        /// <summary>
        /// Key under which the whole State bundle is nested inside the activity's saved-instance
        /// bundle.
        /// </summary>
        private const string StateKey = nameof(SignatureCaptureView) + "_State";
        /// <summary>
        /// Backing store for the private properties below, so their values survive recreation
        /// without extra save code per field.
        /// </summary>
        private Bundle State = new Bundle();

        /// <summary>
        /// Image data for the signature.
        /// </summary>
        private byte[] imageData
        {
            get { return State.GetByteArray(nameof(imageData)); }
            set { State.PutByteArray(nameof(imageData), value); }
        }

        /// <summary>
        /// The stroke colour for the hand-drawn signature path.
        /// </summary>
        private Color foregroundColor
        {
            // Stored as a packed ARGB int; black is the default when nothing has been set yet.
            get { return new Color(State.GetInt(nameof(foregroundColor), Color.Black.ToArgb())); }
            set { State.PutInt(nameof(foregroundColor), value.ToArgb()); }
        }
        /// <summary>
        /// The space background colour for drawing the signature.
        /// </summary>
        private Color backgroundColor
        {
            get { return new Color(State.GetInt(nameof(backgroundColor), Color.White.ToArgb())); }
            set { State.PutInt(nameof(backgroundColor), value.ToArgb()); }
        }

        /// <summary>
        /// View title.
        /// </summary>
        private string viewTitle
        {
            // Falls back to the localized resource title until SetTitle stores a value.
            get { return State.GetString(nameof(viewTitle), Resources.GetString(Resource.String.SignatureCaptureView_Title)); }
            set { State.PutString(nameof(viewTitle), value); }
        }

        /// <summary>
        /// Some additional info to display.
        /// </summary>
        private List<string> signingForDetails
        {
            get
            {
                // Returns null rather than an empty list when nothing has been stored, which
                // RefreshSummary treats as "no details".
                var stringArrayList = State.GetStringArrayList(nameof(signingForDetails));
                if (stringArrayList == null)
                    return null;
                return stringArrayList.ToList();
            }
            set
            {
                State.PutStringArrayList(nameof(signingForDetails), value);
            }
        }
        /// <summary>
        /// Optional Terms and Conditions text.
        /// </summary>
        private string termsAndConditions
        {
            // Null means no terms apply; GetIsTermsAndConditionsAgreementRequired relies on this
            // to decide whether agreement is needed at all.
            get { return State.GetString(nameof(termsAndConditions)); }
            set { State.PutString(nameof(termsAndConditions), value); }
        }
        /// <summary>
        /// Indicates whether Terms and Conditions have been read and agreed to.
        /// </summary>
        private bool isTermsAndConditionsAgreed
        {
            // Defaults to false, so terms that are present start out unagreed.
            get { return State.GetBoolean(nameof(isTermsAndConditionsAgreed)); }
            set { State.PutBoolean(nameof(isTermsAndConditionsAgreed), value); }
        }

        /// <summary>
        /// The capture is greedy, so it runs from the first head tag to the last closing head tag,
        /// spanning line breaks through the [\s\S] class.
        /// </summary>
        private readonly Regex htmlHeadRegex = new Regex("<head.*?>([\\s\\S]+)</head>", RegexOptions.Multiline);
        private readonly Regex htmlTitleRegex = new Regex("<title.*?>([\\s\\S]+)</title>", RegexOptions.Multiline);
        /// <summary>
        /// Restored as the group background by EnableSignature; DisableSignature replaces it with
        /// disabledBackgroundColor.
        /// </summary>
        private readonly global::Android.Graphics.Color signatureCaptureViewGroupBackgroundColor = global::Android.Graphics.Color.Black;

        ViewGroup vgSignatureCapture;
        SignaturePadView _signatureCaptureView;

        ViewGroup vgTermAndConditions;
        CheckBox chkTermAndConditionsAgreedTo;
        Button btnTermsAndConditionsShow;

        Button btnSave;

        /// <summary>
        /// Starts as the default zero colour, so the first non-null background passed to SetColours
        /// always counts as a change.
        /// </summary>
        global::Android.Graphics.Color enabledBackgroundColor;
        /// <summary>
        /// Derived from enabledBackgroundColor in SetColours and shown behind the hidden pad while
        /// terms are unagreed.
        /// </summary>
        global::Android.Graphics.Color disabledBackgroundColor;

        #region Android Overridden Methods

        protected override void OnCreateActivity(Bundle bundle)
        {
            base.OnCreateActivity(bundle);

            // The saved State must be restored before the first property read (Title = viewTitle)
            // so restored values win over defaults.
            if (bundle != null)
                State = bundle.GetBundle(StateKey);

            SetContentView(Resource.Layout.SignatureCaptureView);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);

            Title = viewTitle;

            signingForLayout =  (LinearLayout)FindViewById(Resource.Id.SignatureCaptureView_Layout_Summary);
            summaryAndTerms = (LinearLayout)FindViewById(Resource.Id.SignatureCaptureView_Layout_SummaryAndTerms);

            vgSignatureCapture = (ViewGroup)FindViewById(Resource.Id.SignatureCaptureView_Layout_Signature);
            vgSignatureCapture.SetBackgroundColor(signatureCaptureViewGroupBackgroundColor);
            _signatureCaptureView = (SignaturePadView)FindViewById(Resource.Id.SignatureCaptureView_sigArea);

            // Wipes any strokes the pad already holds so a recreated activity starts from an empty
            // pad.
            if (_signatureCaptureView.Points.Length > 0)
                _signatureCaptureView.Clear();
            _signatureCaptureView.StrokeWidth = 3;
            // Pushes the stored or default colours into the pad; with the white default background
            // this also sets disabledBackgroundColor for the first time.
            SetColours(foregroundColor, backgroundColor);
            _signatureCaptureView.DrawingCacheEnabled = true;
            _signatureCaptureView.SaveEnabled = true;

            // imageData holds the PNG bytes that OnSaveInstanceState wrote on a previous instance.
            if (imageData != null && imageData.Length > 0)
            {
                var bitmap = BitmapFactory.DecodeByteArray(imageData, 0, imageData.Length);
                bitmap = BitmapUtils.ConvertToMutable(bitmap);
            }

            FindViewById<Button>(Resource.Id.SignatureCaptureView_btnClear).Click += (sender, e) => { _signatureCaptureView.Clear();};
            btnSave = (Button)FindViewById(Resource.Id.SignatureCaptureView_btnSave);
            btnSave.Click += BtnSave_Click;

            vgTermAndConditions = (ViewGroup)FindViewById(Resource.Id.SignatureCaptureView_ViewGroup_TermsAndConditions);
            chkTermAndConditionsAgreedTo = (CheckBox)FindViewById(Resource.Id.SignatureCaptureView_TermsAndConditions_CheckBox_AgreeTo);
            chkTermAndConditionsAgreedTo.CheckedChange += ChkTermAndConditionsAgreedTo_CheckedChange;
            btnTermsAndConditionsShow = (Button)FindViewById(Resource.Id.SignatureCaptureView_TermsAndConditions_Button_DisplayTermsAndConditions);
            btnTermsAndConditionsShow.Click += BtnTermsAndConditionsShow_Click;

            // Summary runs before terms so that RefreshTermsAndConditions makes the final call on
            // the shared container's visibility.
            RefreshSummary();
            RefreshTermsAndConditions();
        }

        LinearLayout signingForLayout;
        LinearLayout summaryAndTerms;

        protected override void OnDestroy()
        {
            // Detaches the handlers attached in OnCreateActivity; the Clear button's anonymous
            // handler is not removed here.
            btnSave.Click -= BtnSave_Click;

            chkTermAndConditionsAgreedTo.CheckedChange -= ChkTermAndConditionsAgreedTo_CheckedChange;
            btnTermsAndConditionsShow.Click -= BtnTermsAndConditionsShow_Click;

            base.OnDestroy();
        }

        public byte[] GetSignatureBitmap()
        {
            // Renders the pad to a bitmap using fixed black strokes on white, whatever colours the
            // pad is showing.
            var bitmap = this._signatureCaptureView.GetImage(Color.Black, Color.White, true, true);
            byte[] stream;
            if (bitmap != null)
            {
                using (var ms = new MemoryStream())
                {
                    // Throws with a localized message if compression fails; a null bitmap instead
                    // yields a null result.
                    if (!bitmap.Compress(global::Android.Graphics.Bitmap.CompressFormat.Png, 10, ms))
                        throw new Exception(Resources.GetString(Resource.String.SignatureCaptureView_CouldntCompressSignature));
                    stream = ms.ToArray();
                }
            }
            else
                return null;
            return stream;
        }

        /// <summary>
        /// Exposes the raw stroke points, so callers can tell from Points whether anything has been
        /// drawn.
        /// </summary>
        PointF[] ISignatureCaptureView.SignaturePoints { get { return _signatureCaptureView.Points; } }

        public void SetTitle(string title)
        {
            // Stored in State first so the title survives recreation, then applied to the visible
            // activity title.
            viewTitle = title;
            Title = viewTitle;
        }

        public void SetSigningForDetails(List<string> signingForDetails)
        {
            this.signingForDetails = signingForDetails;
            RefreshSummary();
        }

        public void SetColours(MobileColour foreground, MobileColour background)
        {
            // Converts each non-null colour to an Android colour; a null argument stays null so
            // the other overload leaves that colour unchanged.
            global::Android.Graphics.Color? foregroundValue = foreground is null
                ? (global::Android.Graphics.Color?)null
                : new global::Android.Graphics.Color(foreground.To32bitARGB());
            global::Android.Graphics.Color? backgroundValue = background is null
                ? (global::Android.Graphics.Color?)null
                : new global::Android.Graphics.Color(background.To32bitARGB());

            SetColours(foregroundValue, backgroundValue);
        }

        public void SetColours(global::Android.Graphics.Color? foreground, global::Android.Graphics.Color? background)
        {
            if (foreground != null)
            {
                // The stroke colour is only pushed to the pad when it differs from the stored
                // value.
                if (foreground.Value.ToArgb() != foregroundColor.ToArgb())
                {
                    foregroundColor = foreground.Value;
                    _signatureCaptureView.StrokeColor = foregroundColor;
                }
            }

            if (background != null)
            {
                // The background is compared with enabledBackgroundColor rather than the stored
                // value, so the first call always applies it.
                if (background.Value.ToArgb() != enabledBackgroundColor.ToArgb())
                {
                    backgroundColor = background.Value;

                    enabledBackgroundColor = background.Value;

                    // Darkens each channel to 60 % and rounds down, with full alpha: white
                    // (255,255,255) becomes (153,153,153), and a channel of 100 becomes 60.
                    disabledBackgroundColor = new global::Android.Graphics.Color(
                        (int)System.Math.Floor(enabledBackgroundColor.R * 0.6),
                        (int)System.Math.Floor(enabledBackgroundColor.G * 0.6),
                        (int)System.Math.Floor(enabledBackgroundColor.B * 0.6) );

                    _signatureCaptureView.BackgroundColor = enabledBackgroundColor;
                }
            }
        }

        public void SetTermsAndConditions(string content)
        {
            // Setting non-null content makes agreement required; setting null removes the
            // requirement, and the refresh then re-enables the pad and Save.
            termsAndConditions = content;

            RefreshTermsAndConditions();
        }

        protected override void UpdateStatus(string message)
        {
            // Looks up the status label on every call instead of caching it.
            FindViewById<global::Android.Widget.TextView>(Resource.Id.SignatureCaptureView_lblStatus).Text = message;
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            // Snapshots the current drawing as PNG bytes into State before State is nested into
            // outState.
            imageData = GetSignatureBitmap();
            outState.PutBundle(StateKey, State);

            base.OnSaveInstanceState(outState);
        }

        public override bool OnOptionsItemSelected(global::Android.Views.IMenuItem item)
        {
            switch (item.ItemId)
            {
                // The action-bar up arrow behaves like the back key; the item is still passed on
                // to the base handler.
                case global::Android.Resource.Id.Home:
                    OnBackPressed();
                    break;
                default:
                    break;
            }
            return base.OnOptionsItemSelected(item);
        }
        
        #endregion

        #region Protected Methods

        protected virtual void OnSave()
        {
            // Save is blocked with an alert only when terms exist and have not been agreed;
            // without terms it proceeds directly.
            if (GetIsTermsAndConditionsAgreementRequired())
            {
                if (!isTermsAndConditionsAgreed)
                {
                    var b = new AlertDialog.Builder(this);
                    b.SetTitle(Resource.String.Invalid);
                    b.SetMessage(Resource.String.SignatureCaptureView_TermsAndConditionsRequireAgreementToSave);
                    var alert = b.Create();
                    alert.Show();
                    return;
                }
            }
            if (Save != null)
                Save();
        }

        protected virtual void OnTermsAndConditionsAgreementChanged(bool isAgreed)
        {
            // Ignores events that do not change the stored flag, such as the reassignment of
            // Checked inside RefreshTermsAndConditions.
            if (isTermsAndConditionsAgreed == isAgreed)
                return;

            if (isAgreed)
                OnAcceptingTermsAndConditions();
            else
                OnRemovingAcceptanceOfTermsAndConditions();

            // When un-agreeing needs confirmation, the flag is still true here, so this refresh
            // ticks the checkbox again until the user answers Yes.
            RefreshTermsAndConditions();
        }

        protected virtual void OnAcceptingTermsAndConditions()
        {
            // The flag is set before the refresh in the caller, so that refresh enables the Save
            // button.
            isTermsAndConditionsAgreed = true;
            EnableSignature();
        }

        protected virtual void OnRemovingAcceptanceOfTermsAndConditions(bool isConfirmed = false)
        {
            // While terms are required, removing agreement needs a Yes; the Yes handler re-enters
            // this method with isConfirmed true, and No leaves everything unchanged.
            if (GetIsTermsAndConditionsAgreementRequired() && !isConfirmed)
            {
                var b = new AlertDialog.Builder(this);
                b.SetTitle(Resource.String.Confirm);
                b.SetMessage(Resource.String.SignatureCaptureView_ConfirmRemoveAcceptanceOfTermsAndConditions);
                b.SetNegativeButton(Resource.String.Dialog_No, (s, e) => { });
                b.SetPositiveButton(Resource.String.Dialog_Yes, (s, e) => { OnRemovingAcceptanceOfTermsAndConditions(true); });
                b.Create().Show();
                return;
            }

            // Withdrawing agreement discards any signature already drawn, so a signature never
            // remains from a time without agreement.
            _signatureCaptureView.Clear();

            isTermsAndConditionsAgreed = false;
            RefreshTermsAndConditions();
        }

        protected virtual void OnDisplayingTermsAndConditions()
        {
            string body = termsAndConditions;
            string title = Resources.GetString(Resource.String.SignatureCaptureView_TermsAndConditions_ContentTitle);

            ISpanned spannedText;
            // Only content starting with an HTML doctype in upper- or lower-case form is parsed as
            // HTML; anything else is shown as plain text.
            if (body.StartsWith("<!DOCTYPE html") || body.StartsWith("<!DOCTYPE HTML"))
            {
                var headMatch = htmlHeadRegex.Match(body);
                if (headMatch.Success && headMatch.Groups.Count > 1)
                {
                    string head = headMatch.Groups[1].Value;
                    // Strips the head's inner content, leaving empty head tags, so head text does
                    // not show in the rendered body.
                    body = body.Replace(head, "");
                    Match titleMatch = htmlTitleRegex.Match(head);
                    if (titleMatch.Success && titleMatch.Groups.Count > 1)
                        title = titleMatch.Groups[1].Value;
                }
                spannedText = Html.FromHtml(body);
            }
            else
                spannedText = new SpannedString(body);

            var builder = new AlertDialog.Builder(this);
            builder.SetTitle(title);

            builder.SetMessage(spannedText);

            var alert = builder.Create();
            alert.Show();
        }

        #endregion

        #region Event Handlers

        void BtnSave_Click(object sender, EventArgs e)
        {
            OnSave();
        }

        void BtnTermsAndConditionsShow_Click(object sender, EventArgs e)
        {
            OnDisplayingTermsAndConditions();
        }

        void ChkTermAndConditionsAgreedTo_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            OnTermsAndConditionsAgreementChanged(e.IsChecked);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Agreement is required exactly when terms text has been set, even if that text is empty.
        /// </summary>
        private bool GetIsTermsAndConditionsAgreementRequired()
        {
            return termsAndConditions != null;
        }

        private void RefreshSummary()
        {
            // Does nothing unless both layouts have been found, which only happens once
            // OnCreateActivity has run.
            if (signingForLayout != null && summaryAndTerms != null)
            {
                if (signingForDetails != null && signingForDetails.Count > 0)
                {
                    signingForLayout.Visibility = ViewStates.Visible;
                    summaryAndTerms.Visibility = ViewStates.Visible;

                    LinearLayout vgSummary = FindViewById<LinearLayout>(Resource.Id.SignatureCaptureView_LinearLayout_SigningForInfo);
                    if (vgSummary != null)
                    {
                        // Clears earlier rows so repeated calls replace the list instead of
                        // appending to it.
                        vgSummary.RemoveAllViews();

                        var layoutParams = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.WrapContent);

                        foreach (var item in signingForDetails)
                        {
                            TextView text = new TextView(this);
                            text.LayoutParameters = layoutParams;
                            // Each detail string is rendered as HTML in its own full-width row.
                            text.TextFormatted = Html.FromHtml(item);
                            vgSummary.AddView(text);
                        }

                    }
                }
                else
                {
                    signingForLayout.Visibility = ViewStates.Gone;

                    // The shared container is hidden only when the terms group is hidden as well,
                    // since both live inside it.
                    if (vgTermAndConditions.Visibility == ViewStates.Gone)
                        summaryAndTerms.Visibility = ViewStates.Gone;
                }
            }
        }

        private void RefreshTermsAndConditions()
        {
            bool isTermsAndConditionsRequired = GetIsTermsAndConditionsAgreementRequired();

            if (!isTermsAndConditionsRequired)
            {
                vgTermAndConditions.Visibility = ViewStates.Gone;
                // Mirrors the check in RefreshSummary: the container is hidden only when the
                // summary part is hidden too.
                if (signingForLayout != null && summaryAndTerms != null && signingForLayout.Visibility == ViewStates.Gone)
                    summaryAndTerms.Visibility = ViewStates.Gone;
                EnableSignature();
                btnSave.Enabled = true;
                return;
            }
           
            if (isTermsAndConditionsAgreed)
                EnableSignature();
            else
                DisableSignature();

            // With terms required, Save is usable only after agreement.
            btnSave.Enabled = isTermsAndConditionsAgreed;

            // The handler is detached while Checked is set so this programmatic change does not
            // re-enter the agreement logic.
            chkTermAndConditionsAgreedTo.CheckedChange -= ChkTermAndConditionsAgreedTo_CheckedChange;
            chkTermAndConditionsAgreedTo.Checked = isTermsAndConditionsAgreed;
            chkTermAndConditionsAgreedTo.CheckedChange += ChkTermAndConditionsAgreedTo_CheckedChange;
            vgTermAndConditions.Visibility = ViewStates.Visible;
            summaryAndTerms.Visibility = ViewStates.Visible;

        }

        private void EnableSignature()
        {
            vgSignatureCapture.SetBackgroundColor(signatureCaptureViewGroupBackgroundColor);
            _signatureCaptureView.Visibility = ViewStates.Visible;
        }

        private void DisableSignature()
        {
            // Invisible rather than Gone, so the pad keeps its place in the layout while hidden.
            _signatureCaptureView.Visibility = ViewStates.Invisible;
            vgSignatureCapture.SetBackgroundColor(disabledBackgroundColor);
        }

        #endregion
    }
}
