/*
 * Adapts the shared signature page to the driver: each override maps a signature-page hook onto
 * the driver fields of the route job reached through DataContext. Getters use null-conditionals,
 * so a missing context or job gives null or false instead of throwing. Setters do nothing when
 * there is no job. The read-only rule and the printed-name setup are passed to the base page as
 * delegates through SetReadOnlyModeRules and RefreshSignatureNameAction.
 */
using SYNOLIO.Mobile.GarvoTra.Client.RouteJob.View;
using SYNOLIO.Mobile.GarvoTra.Entity;
using System;
using System.Threading.Tasks;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.RouteJob.Fragments
{
    public class DriverSignaturePage : SignaturePage
    {
        public override Action<ReasonEntity> NoSignatureReasonSelected => DataContext?.DriverNoSignatureReasonSelected;

        public override Func<byte[], Task<bool>> CaptureSignature => DataContext?.CaptureDriverSignature;

        public override Action RefreshSignatureNameAction => SetRefreshSignatureNameAction;

        public override byte[] SavedSignature => DataContext?.RouteJob?.DriverSignature;

        public override int? CurrentlySelectedNoSignatureReasonId
        {
            get
            {
                return DataContext?.RouteJob?.CurrentSelectedDriverNoSignatureReasonId;
            }
            set
            {
                if (DataContext?.RouteJob != null)
                {
                    DataContext.RouteJob.CurrentSelectedDriverNoSignatureReasonId = value;
                }
            }
        }

        public override int? SavedNoSignatureReasonId => DataContext?.RouteJob?.DriverNoSignatureReasonId;

        /// <summary>
        /// Comparing with true turns the null from a missing context or job into false.
        /// </summary>
        public override bool IsSignatureValid => DataContext?.RouteJob?.IsDriverSignatureValid == true;

        public override bool IsSignatureRequired => DataContext?.RouteJob?.IsDriverSignatureRequired == true;

        public override int? TermsAndConditionsId => DataContext?.RouteJob?.DriverTermsAndConditionsId;

        public override bool TermsAndConditionsAgreedTo
        {
            get
            {
                if (DataContext?.RouteJob == null)
                    return false;

                return DataContext.RouteJob.DriverTermsAndConditionsAgreedTo;
            }
            set
            {
                if (DataContext?.RouteJob != null)
                {
                    DataContext.RouteJob.DriverTermsAndConditionsAgreedTo = value;
                }
            }
        }

        public override Action SetReadOnlyModeRules => SetDriverRulesForReadOnly;

        private void SetDriverRulesForReadOnly()
        {
            // The spinner for picking a no-signature reason is enabled only on a started,
            // actionable job whose route group is not read-only, and only while the driver's name
            // or signature is still not captured. This method only ever enables the spinner, never
            // disables it.
            if (DataContext.RouteJob.StartTime.HasValue
                && DataContext.RouteJob.IsActionable
                && DataContext.RouteJob.IsRouteGroupReadonly == false)
            {
                if (DataContext.RouteJob.IsDriverSignatureNameCaptured == false || DataContext.RouteJob.IsDriverSignatureCaptured == false)
                    noSignatureReasonSpinner.Enabled = true;
            }
        }

        private void SetRefreshSignatureNameAction()
        {
            // Tapping the name field refocuses it and selects all its text, so typing replaces the
            // current name.
            printedName.Click += (s, e) =>
            {
                printedName.ClearFocus();
                printedName.RequestFocus();
                printedName.SelectAll();
            };

            // Every edit is written straight to the job's driver signature name.
            printedName.TextChanged += (s, e) => 
            {
                if (DataContext?.RouteJob != null)
                    DataContext.RouteJob.DriverSignatureName = e.Text.ToString();
            };

            // Prefers a saved signature name, then the job's driver name, and otherwise uses empty
            // text. Setting Text raises the TextChanged handler above, so the chosen name is also
            // stored in DriverSignatureName.
            if (string.IsNullOrWhiteSpace(DataContext?.RouteJob.DriverSignatureName) == false)
            {
                printedName.Text = DataContext?.RouteJob.DriverSignatureName;
            }
            else if (string.IsNullOrWhiteSpace(DataContext?.RouteJob.DriverName) == false)
            {
                printedName.Text = DataContext?.RouteJob.DriverName;
            }
            else
            {
                printedName.Text = string.Empty;
            }
        }
    }
}
