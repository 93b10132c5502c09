/*
 * Hosts the exchange wizard and routes container data to its two scan pages: one for the container
 * taken away and one for the container delivered. The base class builds the pages from CreatePages
 * and finds them through GetWizardPage. When a page is not found, the setters here do nothing and
 * the getters return null. Reclassify requests go straight to the hosting exchange editor
 * activity.
 */
using System.Collections.Generic;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Container.Fragments
{
    /// <summary>
    /// Exchange wizard host: overview with reclassify, scan of the removed container, scan of the
    /// delivered one, signatures and review.
    /// </summary>
    public class ExchangeContainerJobDetailsFragment : ContainerJobDetailsFragment, IReclassifiableContainerJobContext
    {
        /// <summary>
        /// Both scan pages are found by type, so the removed and delivered scans stay apart even
        /// though they share a title.
        /// </summary>
        private RemoveScanPageFragment RemoveScanPage => GetWizardPage<RemoveScanPageFragment>();
        private DeliverScanPageFragment DeliverScanPage => GetWizardPage<DeliverScanPageFragment>();

        public static ExchangeContainerJobDetailsFragment NewExchangeContainerJobDetailsInstance(int startAtPage = 0)
        {
            return NewInstance(new ExchangeContainerJobDetailsFragment(), startAtPage) as ExchangeContainerJobDetailsFragment;
        }

        /// <summary>
        /// Both scan pages carry the same title, so asking by page type is how a caller tells which
        /// of the two scans is showing.
        /// </summary>
        public bool IsWizardOnRemoveScanPage() => IsWizardOnPage<RemoveScanPageFragment>();

        public bool IsWizardOnDeliverScanPage() => IsWizardOnPage<DeliverScanPageFragment>();

        public string GetRemovedSerial() => RemoveScanPage?.GetSerialNo();

        public void SetRemovedSerial(string serialNo) => RemoveScanPage?.SetSerialNo(serialNo);

        /// <summary>
        /// Only the removed container has an expected serial number and tag to check against; the
        /// delivered side has no such setter in this class.
        /// </summary>
        public void SetRemovedExpectedSerial(string serialNo) => RemoveScanPage?.SetExpectedSerialNo(serialNo);

        public string GetRemovedTag() => RemoveScanPage?.GetTag();

        public void SetRemovedTag(string tag) => RemoveScanPage?.SetTag(tag);

        public void SetRemovedExpectedTag(string tag) => RemoveScanPage?.SetExpectedTag(tag);

        public string GetDeliveredSerial() => DeliverScanPage?.GetSerialNo();

        public void SetDeliveredSerial(string serialNo) => DeliverScanPage?.SetSerialNo(serialNo);

        public string GetDeliveredTag() => DeliverScanPage?.GetTag();

        public void SetDeliveredTag(string tag) => DeliverScanPage?.SetTag(tag);

        /// <summary>
        /// Casts the activity, so this fragment must be hosted by an ExchangeContainerJobEditorView
        /// or the call throws InvalidCastException.
        /// </summary>
        public void ShowReclassify() => ((ExchangeContainerJobEditorView)Activity).ShowReclassify();

        /// <summary>
        /// Page order is overview, removed scan, delivered scan, the signature pages added by the
        /// base class, then review.
        /// </summary>
        protected override IList<ContainerJobDetailsPageFragment> CreatePages()
        {
            var pages = new List<ContainerJobDetailsPageFragment>();
            pages.Add(ReclassifiableOverviewPageFragment.NewReclassifiableOverviewPageInstance(Resources.GetString(Resource.String.overview)));
            pages.Add(RemoveScanPageFragment.NewRemoveScanPageInstance(Resources.GetString(Resource.String.containerJobScanTitle)));
            // The delivered container is a new one, so there is no expected serial number to show.
            pages.Add(DeliverScanPageFragment.NewDeliverScanPageInstance(Resources.GetString(Resource.String.containerJobScanTitle), false));
            AddSignaturePages(pages);
            pages.Add(ReviewPageFragment.NewReviewPageInstance(Resources.GetString(Resource.String.review)));
            return pages;
        }
    }
}
