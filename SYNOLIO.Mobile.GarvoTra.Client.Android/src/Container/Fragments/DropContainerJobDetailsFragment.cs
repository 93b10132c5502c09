/*
 * Drop-job wizard host. It builds its pages in a fixed order and passes serial-number and tag
 * reads and writes to the delivered-container scan page.
 */
using System.Collections.Generic;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Container.Fragments
{
    /// <summary>
    /// Drop wizard host: overview, scan of the delivered container, signatures and review.
    /// </summary>
    public class DropContainerJobDetailsFragment : ContainerJobDetailsFragment
    {
        /// <summary>
        /// Looked up through the adapter on every access. It is null before the view exists, so the
        /// accessors below then return null or do nothing.
        /// </summary>
        private DeliverScanPageFragment ScanPage => GetWizardPage<DeliverScanPageFragment>();

        public static DropContainerJobDetailsFragment NewDropContainerJobDetailsInstance(int startAtPage = 0)
        {
            // The `as` cast succeeds because NewInstance returns the same instance it was given.
            return NewInstance(new DropContainerJobDetailsFragment(), startAtPage) as DropContainerJobDetailsFragment;
        }

        public string GetSerialNo() => ScanPage?.GetSerialNo();

        public void SetSerialNo(string serialNo) => ScanPage?.SetSerialNo(serialNo);

        public void SetExpectedSerialNo(string serialNo) => ScanPage?.SetExpectedSerialNo(serialNo);

        public string GetTag() => ScanPage?.GetTag();

        public void SetTag(string tag) => ScanPage?.SetTag(tag);

        public void SetExpectedTag(string tag) => ScanPage?.SetExpectedTag(tag);

        protected override IList<ContainerJobDetailsPageFragment> CreatePages()
        {
            var pages = new List<ContainerJobDetailsPageFragment>();
            // The order sets the page positions used by startAtPage: overview 0, scan 1, then zero
            // to two signature pages, and review last.
            pages.Add(OverviewPageFragment.NewOverviewPageInstance(Resources.GetString(Resource.String.overview)));
            pages.Add(DeliverScanPageFragment.NewDeliverScanPageInstance(Resources.GetString(Resource.String.containerJobScanTitle)));
            AddSignaturePages(pages);
            pages.Add(ReviewPageFragment.NewReviewPageInstance(Resources.GetString(Resource.String.review)));
            return pages;
        }
    }
}
