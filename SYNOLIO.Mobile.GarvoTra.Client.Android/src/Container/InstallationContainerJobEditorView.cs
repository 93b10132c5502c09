/*
 * Holds the installation job's editing state on the activity: parts, charges, payment details, and
 * the printing and payment-input flags. The controller pushes values through the Set methods, and
 * most of these store the value and then raise the matching notification. Pages that read through
 * the wizard fragment therefore see the new value. Pages push changes back through SetPart,
 * CalculateJobCharges and the explicit payment setter, and the last two raise controller
 * delegates. Scanned tag and serial values reach the wizard's scan page on the UI thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.OS;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Container.Fragments;
using SYNOLIO.Mobile.GarvoTra.Client.Container.View;
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Container
{
    /// <summary>
    /// Installation editor: the delivered container, its parts, the job charges and payment, and
    /// the docket print button of the review page.
    /// </summary>
    public class InstallationContainerJobEditorView : ContainerJobEditorView, IInstallationContainerJobEditorView, IChargesEditorView, IInstallationContainerJobContext, global::Android.Views.View.IOnClickListener
    {
        /// <summary>
        /// Pages read this through GetPrintingEnabled after UpdatePrintStatus fires.
        /// </summary>
        private bool isPrintingEnabled;
        private bool isAllowedPaymentInput;
        private PaymentDetails paymentDetails;

        /// <summary>
        /// Null while the details fragment is not the installation one, which turns the scan
        /// setters into no-ops.
        /// </summary>
        protected InstallationContainerJobDetailsFragment InstallationContainerJobDetailsFragment => ContainerJobDetailsFragment as InstallationContainerJobDetailsFragment;

        /// <summary>
        /// A single list instance that SetParts refills, so a reference obtained from GetParts
        /// stays current.
        /// </summary>
        protected List<ContainerJobDetailEntity> Parts { get; } = new List<ContainerJobDetailEntity>();
        /// <summary>
        /// Replaced whole by SetCharges; GetCharges hands out the stored list itself.
        /// </summary>
        protected List<JobChargeEntity> Charges { get; private set; } = new List<JobChargeEntity>();

        public Action Print { get; set; }
        public Action ContainerTypeChanged { get; set; }
        public Action PartsChanged { get; set; }
        public Action CalculateCharges { get; set; }
        public Action<PaymentDetails> UpdatePaymentDetails { get; set; }
        public Action UpdatePrintStatus { get; set; }
        public Action PaymentDetailsChanged { get; set; }
        public Action ChargesChanged { get; set; }

        protected override ContainerJobDetailsFragment CreateContainerJobDetailsFragment(int startAtPage = 0)
        {
            return InstallationContainerJobDetailsFragment.NewInstallationContainerJobDetailsInstance(startAtPage);
        }

        /// <summary>
        /// Runs on the UI thread because it touches fragment views; the fragment call does nothing
        /// if the scan page is missing.
        /// </summary>
        public void SetInstallationTag(string tag)
        {
            RunOnUiThread(() => InstallationContainerJobDetailsFragment?.SetTag(tag));
        }

        public void SetDeliveredSerialNumber(string serialNumber)
        {
            RunOnUiThread(() => InstallationContainerJobDetailsFragment?.SetSerialNo(serialNumber));
        }

        public void SetPrintingEnabled(bool isPrintingEnabled)
        {
            // Stored before UpdatePrintStatus fires, so handlers that read GetPrintingEnabled see
            // the new value.
            this.isPrintingEnabled = isPrintingEnabled;
            UpdatePrintStatus?.Invoke();
        }

        public bool GetPrintingEnabled() => isPrintingEnabled;

        /// <summary>
        /// Raises no notification; pages see the change only the next time they call
        /// GetIsAllowedPaymentInput.
        /// </summary>
        public void SetIsAllowedPaymentInput(bool isAllowedPaymentInput)
        {
            this.isAllowedPaymentInput = isAllowedPaymentInput;
        }

        public bool GetIsAllowedPaymentInput() => isAllowedPaymentInput;

        public override void SetSelectedContainerType(ContainerTypeEntity containerType)
        {
            base.SetSelectedContainerType(containerType);
            ContainerTypeChanged?.Invoke();
        }

        public IList<ContainerJobDetailEntity> GetParts() => Parts;

        /// <summary>
        /// Copies into the owned list instead of keeping jobParts, then tells pages through
        /// PartsChanged.
        /// </summary>
        public void SetParts(IList<ContainerJobDetailEntity> jobParts)
        {
            Parts.Clear();
            Parts.AddRange(jobParts);
            PartsChanged?.Invoke();
        }

        /// <summary>
        /// Finds the stored part by ContainerTypeId and copies only Quantity onto it, so a page's
        /// edit lands in the list the activity already holds. Example: a stored part of type 7 with
        /// quantity 2 and an incoming type 7 with quantity 5 leave the stored part at 5. It raises
        /// no PartsChanged.
        /// </summary>
        public void SetPart(ContainerJobDetailEntity part)
        {
            var existingPart = Parts.FirstOrDefault(p => p.ContainerTypeId == part.ContainerTypeId);
            if (existingPart == null)
                throw new ArgumentOutOfRangeException("No Part matches part provided in SetPart. This should never be the case.");

            existingPart.Quantity = part.Quantity;
        }

        public List<JobChargeEntity> GetCharges() => Charges;

        public void SetCharges(List<JobChargeEntity> charges)
        {
            Charges = charges;
            ChargesChanged?.Invoke();
        }

        /// <summary>
        /// Only asks the controller to recalculate; new charges come back through SetCharges, which
        /// raises ChargesChanged.
        /// </summary>
        public void CalculateJobCharges() => CalculateCharges?.Invoke();

        public PaymentDetails GetPaymentDetails() => paymentDetails;

        /// <summary>
        /// From the controller: the page shows the new figures.
        /// </summary>
        public void SetPaymentDetails(PaymentDetails paymentDetails)
        {
            this.paymentDetails = paymentDetails;
            PaymentDetailsChanged?.Invoke();
        }

        /// <summary>
        /// From the pages: the payment entered goes to the controller.
        /// </summary>
        void IChargesEditorJobContext.SetPaymentDetails(PaymentDetails paymentDetails)
        {
            // Stores the value and notifies the pages first, then hands the same object to the
            // controller through UpdatePaymentDetails.
            SetPaymentDetails(paymentDetails);
            UpdatePaymentDetails?.Invoke(paymentDetails);
        }

        /// <summary>
        /// Any view that uses this activity as its click listener triggers Print.
        /// </summary>
        public void OnClick(global::Android.Views.View v)
        {
            Print?.Invoke();
        }
    }
}
