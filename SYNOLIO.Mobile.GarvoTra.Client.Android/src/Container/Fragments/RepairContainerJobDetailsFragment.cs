/*
 * Hosts the repair wizard and acts as its pages' repair context. It forwards warranty and parts
 * callbacks, the parts list and reclassify requests to the editor activity, which holds that
 * state. Scanned tag and serial values go to the repair scan page when it exists.
 */
using System;
using System.Collections.Generic;
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Container.Fragments
{
    /// <summary>
    /// Repair wizard host: overview with reclassify, scan of the container, parts, signatures and
    /// review; it is the pages' repair context and passes every call on to the activity.
    /// </summary>
    public class RepairContainerJobDetailsFragment : ContainerJobDetailsFragment, IRepairContainerJobContext
    {
        /// <summary>
        /// Casts the activity on each access; hosting this in an activity without
        /// IRepairContainerJobContext makes the forwarding members throw InvalidCastException.
        /// </summary>
        public new IRepairContainerJobContext DataContext => (IRepairContainerJobContext)Activity;

        private RepairScanPageFragment ScanPage => GetWizardPage<RepairScanPageFragment>();

        public static RepairContainerJobDetailsFragment NewRepairContainerJobDetailsInstance(int startAtPage = 0)
        {
            return NewInstance(new RepairContainerJobDetailsFragment(), startAtPage) as RepairContainerJobDetailsFragment;
        }

        public void SetTag(string tag) => ScanPage?.SetTag(tag);

        public void SetSerialNo(string serialNo) => ScanPage?.SetSerialNo(serialNo);

        /// <summary>
        /// Setting these through the fragment writes the activity's delegate, so a newer handler
        /// replaces an older one.
        /// </summary>
        public Action IsWarrantyCheckedChanged { get => DataContext.IsWarrantyCheckedChanged; set => DataContext.IsWarrantyCheckedChanged = value; }
        public Action PartsChanged { get => DataContext.PartsChanged; set => DataContext.PartsChanged = value; }

        public IList<ContainerJobDetailEntity> GetParts() => DataContext.GetParts();
        public void SetPart(ContainerJobDetailEntity part) => DataContext.SetPart(part);
        /// <summary>
        /// Reclassify goes through the context interface, not through a cast to a concrete activity
        /// type as the exchange host does.
        /// </summary>
        public void ShowReclassify() => DataContext.ShowReclassify();

        /// <summary>
        /// Order is reclassifiable overview, repair scan, parts, the base class's signature pages,
        /// then review.
        /// </summary>
        protected override IList<ContainerJobDetailsPageFragment> CreatePages()
        {
            var pages = new List<ContainerJobDetailsPageFragment>();
            pages.Add(ReclassifiableOverviewPageFragment.NewReclassifiableOverviewPageInstance(Resources.GetString(Resource.String.overview)));
            pages.Add(RepairScanPageFragment.NewRepairScanPageInstance(Resources.GetString(Resource.String.containerJobScanTitle)));
            pages.Add(PartsPageFragment.NewPartsPageInstance(Resources.GetString(Resource.String.containerJobPartsTitle)));
            AddSignaturePages(pages);
            pages.Add(ReviewPageFragment.NewReviewPageInstance(Resources.GetString(Resource.String.review)));
            return pages;
        }
    }
}
