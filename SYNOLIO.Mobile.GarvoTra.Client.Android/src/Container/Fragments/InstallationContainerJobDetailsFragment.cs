/*
 * Hosts the installation wizard and stands between its pages and the editor activity. Pages use
 * this fragment as their installation context. Every member here except the two scan setters reads
 * or writes the same member on the activity, so parts, charges, payment details and print state
 * live on the activity and not here. Tag and serial values go to the delivered-container scan page
 * when it exists.
 */
using System;
using System.Collections.Generic;
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Container.Fragments
{
    /// <summary>
    /// Installation wizard host: overview, scan of the installed container, parts, signatures and
    /// the installation review; it is the pages' installation context and passes every call on to
    /// the activity.
    /// </summary>
    public class InstallationContainerJobDetailsFragment : ContainerJobDetailsFragment, IInstallationContainerJobContext
    {
        /// <summary>
        /// Hides the base DataContext with the activity cast to the installation context on every
        /// access. A host activity without that interface makes each forwarding member below throw
        /// InvalidCastException.
        /// </summary>
        public new IInstallationContainerJobContext DataContext => (IInstallationContainerJobContext)Activity;

        private DeliverScanPageFragment ScanPage => GetWizardPage<DeliverScanPageFragment>();

        public static InstallationContainerJobDetailsFragment NewInstallationContainerJobDetailsInstance(int startAtPage = 0)
        {
            return NewInstance(new InstallationContainerJobDetailsFragment(), startAtPage) as InstallationContainerJobDetailsFragment;
        }

        /// <summary>
        /// Does nothing while the scan page is not found, so a value arriving before that page
        /// exists is dropped.
        /// </summary>
        public void SetTag(string tag) => ScanPage?.SetTag(tag);

        public void SetSerialNo(string serialNo) => ScanPage?.SetSerialNo(serialNo);

        /// <summary>
        /// These properties hold no delegate of their own. Assigning one through the fragment
        /// replaces the activity's delegate, so the last page to assign a handler is the one the
        /// activity calls.
        /// </summary>
        public Action UpdatePrintStatus { get => DataContext.UpdatePrintStatus; set => DataContext.UpdatePrintStatus = value; }
        public Action PartsChanged { get => DataContext.PartsChanged; set => DataContext.PartsChanged = value; }
        public Action PaymentDetailsChanged { get => DataContext.PaymentDetailsChanged; set => DataContext.PaymentDetailsChanged = value; }
        public Action ChargesChanged { get => DataContext.ChargesChanged; set => DataContext.ChargesChanged = value; }

        public bool GetPrintingEnabled() => DataContext.GetPrintingEnabled();
        public bool GetIsAllowedPaymentInput() => DataContext.GetIsAllowedPaymentInput();
        public IList<ContainerJobDetailEntity> GetParts() => DataContext.GetParts();
        public void SetPart(ContainerJobDetailEntity part) => DataContext.SetPart(part);
        public List<JobChargeEntity> GetCharges() => DataContext.GetCharges();
        public void CalculateJobCharges() => DataContext.CalculateJobCharges();
        public PaymentDetails GetPaymentDetails() => DataContext.GetPaymentDetails();
        public void SetPaymentDetails(PaymentDetails paymentDetails) => DataContext.SetPaymentDetails(paymentDetails);

        /// <summary>
        /// The scan step reuses the delivered-container page. Order is overview, scan, parts, the
        /// base class's signature pages, then the installation review.
        /// </summary>
        protected override IList<ContainerJobDetailsPageFragment> CreatePages()
        {
            var pages = new List<ContainerJobDetailsPageFragment>();
            pages.Add(OverviewPageFragment.NewOverviewPageInstance(Resources.GetString(Resource.String.overview)));
            pages.Add(DeliverScanPageFragment.NewDeliverScanPageInstance(Resources.GetString(Resource.String.containerJobScanTitle)));
            pages.Add(PartsPageFragment.NewPartsPageInstance(Resources.GetString(Resource.String.containerJobPartsTitle)));
            AddSignaturePages(pages);
            pages.Add(InstallationReviewPageFragment.NewInstallationReviewPageInstance(Resources.GetString(Resource.String.review)));
            return pages;
        }
    }
}
