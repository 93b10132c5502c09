/*
 * Adapts the shared signature page to the customer's signature by pointing each overridden
 * property at the matching customer field or delegate of the route job in DataContext. Every
 * getter tolerates a missing context or job by returning null or false, and the setters then do
 * nothing. After the view is created the page hooks the context's ClearCustomerSignature event,
 * whose handler resets the signature controls for a fresh capture. Going back from this page is
 * always refused with an error toast.
 */
using System;
using System.Threading.Tasks;
using Android.OS;
using Android.Views;
using Android.Widget;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.RouteJob.Fragments
{
    using View = global::Android.Views.View;
    public class CustomerSignaturePage : SignaturePage
    {
        #region OverrideProperties
        public override Action<ReasonEntity> NoSignatureReasonSelected => DataContext?.CustomerNoSignatureReasonSelected;

        public override Func<byte[], Task<bool>> CaptureSignature => DataContext?.CaptureCustomerSignature;

        public override Action RefreshSignatureNameAction => SetRefreshSignatureNameAction;

        public override byte[] SavedSignature => DataContext?.RouteJob?.CustomerSignature;

        public override int? SavedNoSignatureReasonId => DataContext?.RouteJob?.CustomerNoSignatureReasonId;

        public override int? CurrentlySelectedNoSignatureReasonId
        {
            get
            {
                return DataContext?.RouteJob?.CurrentSelectedCustomerNoSignatureReasonId;
            }
            set
            {
                if (DataContext?.RouteJob is not null)
                {
                    DataContext.RouteJob.CurrentSelectedCustomerNoSignatureReasonId = value;
                }
            }
        }

        public override bool IsSignatureValid => DataContext?.RouteJob?.IsCustomerSignatureValid ?? false;

        public override bool IsSignatureRequired => DataContext?.RouteJob?.IsCustomerSignatureRequired ?? false;

        public override int? TermsAndConditionsId => DataContext?.RouteJob?.CustomerTermsAndConditionsId;

        public override bool TermsAndConditionsAgreedTo
        {
            get
            {
                // Without a job the terms count as not agreed.
                return DataContext?.RouteJob is not null ? DataContext.RouteJob.CustomerTermsAndConditionsAgreedTo : false;
            }
            set
            {
                if (DataContext?.RouteJob is not null)
                {
                    DataContext.RouteJob.CustomerTermsAndConditionsAgreedTo = value;
                }
            }
        }
        #endregion

        #region DelegatMethods
        /// <summary>
        /// Links printedName and the job both ways: typing writes CustomerSignatureName, and the
        /// stored name is written into the field, or an empty string when it is blank or
        /// whitespace. Because the TextChanged handler is attached first, that assignment fires it
        /// too; a stored name of spaces becomes an empty field and is written back to the job as an
        /// empty string.
        /// </summary>
        private void SetRefreshSignatureNameAction()
        {
            printedName.Click += (s, e) =>
            {
                // Clearing focus, requesting it again and then selecting everything lets one tap
                // replace the whole name.
                printedName.ClearFocus();
                printedName.RequestFocus();
                printedName.SelectAll();
            };

            printedName.TextChanged += (s, e) =>
            {
                if (DataContext?.RouteJob is not null)
                {
                    DataContext.RouteJob.CustomerSignatureName = e.Text.ToString();
                }
            };

            if (!string.IsNullOrWhiteSpace(DataContext?.RouteJob?.CustomerSignatureName))
            {
                printedName.Text = DataContext?.RouteJob.CustomerSignatureName;
            }
            else
            {
                printedName.Text = string.Empty;
            }
        }
        #endregion

        #region OverrideMethods
        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            if (DataContext != null)
            {
                DataContext.ClearCustomerSignature += OnCustomerSignatureUnlocked;
            }

            // Hidden rather than removed, so the QR code button keeps its space in the layout.
            this.View.FindViewById<Button>(Resource.Id.generate_qr_code_button).Visibility = ViewStates.Invisible;
        }
        #endregion

        #region NormalMethods
        public override bool IsBackValid()
        {
            // Back is never allowed from the customer signature; the toast shows the finish
            // validation message and false stops navigation.
            ShowToast(Resources.GetString(Resource.String.RouteJobFinishValidation), IToastDuration.Long, IToastType.Error);
            return false;
        }
        #endregion

        #region Events
        private void OnCustomerSignatureUnlocked()
        {
            // The event can arrive while the page has no view; then nothing is reset.
            if (this.View != null)
            {
                this.View.FindViewById<EditText>(Resource.Id.customerEmail).Enabled = true;

                var spinner = this.View.FindViewById<Spinner>(Resource.Id.customerNoSignatureReason);
                spinner.Enabled = true;
                // Puts the no-signature reason spinner back on its first entry.
                spinner.SetSelection(0);

                this.View.FindViewById<LinearLayout>(Resource.Id.customerNoSignatureReasonLayout).Visibility = ViewStates.Visible;
                this.View.FindViewById<LinearLayout>(Resource.Id.customerSignatureThankyou).Visibility = ViewStates.Gone;
                this.View.FindViewById<ImageView>(Resource.Id.customerSignatureImage).SetImageBitmap(null);

                signaturePadView?.Clear();

                // With terms and conditions, the agreement box is shown unchecked and the pad is
                // not enabled here; without them, the pad is enabled straight away.
                if (TermsAndConditionsId.HasValue)
                {
                    this.View.FindViewById<LinearLayout>(Resource.Id.customerTermsAndConditionsLayout).Visibility = ViewStates.Visible;
                    this.View.FindViewById<CheckBox>(Resource.Id.customerTermsAndConditionsAgreeTo).Enabled = true;
                    this.View.FindViewById<CheckBox>(Resource.Id.customerTermsAndConditionsAgreeTo).Checked = false;
                }
                else
                {
                    signaturePadView.Enabled = true;
                }
            }
        }
        #endregion
    }
}
