/*
 * Hosts the wizard pages for a removal job and acts as their IRemovalContainerJobContext by
 * forwarding tip location queries and updates to the activity. CreatePages builds, in order, the
 * overview and removal scan pages, optional customer and driver signature pages, and a review
 * page. Tag and serial number values are pushed into the page at index 1. The activity's
 * SelectedTipLocationChanged is relayed to this fragment's own delegate only while the fragment is
 * resumed.
 */
using SYNOLIO.Mobile.GarvoTra.Entity;
using System;
using System.Collections.Generic;
using Android.OS;
using Android.Views;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Container.Fragments
{
    using View = global::Android.Views.View;

    public class RemovalContainerJobDetailsFragment : ContainerJobDetailsFragment, IRemovalContainerJobContext
    {
        #region Public Properties

        /// <summary>
        /// The hosting activity must implement the same interface this fragment implements; the
        /// fragment passes calls through to it.
        /// </summary>
        public new IRemovalContainerJobContext DataContext
        {
            get { return (IRemovalContainerJobContext)this.Activity; }
        }

        /// <summary>
        /// Pages subscribe to this delegate. Because it is a settable Action, += combines handlers
        /// and a plain assignment replaces them all.
        /// </summary>
        public Action<TipLocationEntity> SelectedTipLocationChanged { get; set; }

        #endregion



        #region Fragment Functions: Construction & Create View

        /// <summary>
        /// The default of 0 opens the wizard on its first page, the overview.
        /// </summary>
        public static RemovalContainerJobDetailsFragment NewRemovalContainerJobDetailsInstance(int startAtPage = 0)
        {
            var fragment = new RemovalContainerJobDetailsFragment();
            fragment.Arguments = new Bundle();
            return ContainerJobDetailsFragment.NewInstance(fragment, startAtPage) as RemovalContainerJobDetailsFragment;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return base.OnCreateView(inflater, container, savedInstanceState);
        }

        #endregion



        #region Methods

        public void SetTag(string tag)
        {
            // Index 1 is the removal scan page that CreatePages adds second, so if the page order
            // there changes, this index must change with it.
            this.GetWizardPage<ScanPageFragment>(1).SetTag(tag);
        }

        public void SetSerialNo(string serialNo)
        {
            this.GetWizardPage<ScanPageFragment>(1).SetSerialNo(serialNo);
        }

        #endregion



        #region Override Methods

        protected override IList<ContainerJobDetailsPageFragment> CreatePages()
        {
            // pages for a removal page
            var pages = new List<ContainerJobDetailsPageFragment>();
            pages.Add(RemovalOverviewPageFragment.NewRemovalOverviewInstance(this.Resources.GetString(Resource.String.overview)));
            pages.Add(RemoveScanPageFragment.NewRemoveScanPageInstance(this.Resources.GetString(Resource.String.containerJobScanTitle)));

            // do we need to do a customer signature
            if (this.ContainerJob?.CustomerSignatureRequirement != SYNOLIO.Mobile.Entity.RequirementLevelEnum.None)
            {
                // When ContainerJob is null, ?. yields null, which is not equal to None, so the
                // signature page is still added.
                pages.Add(CustomerSignaturePageFragment.NewCustomerSignaturePageInstance(this.Resources.GetString(Resource.String.containerJobCustomerSignatureTitle)));
            }

            // do we need to do a driver signature
            if (this.ContainerJob?.DriverSignatureRequirement != SYNOLIO.Mobile.Entity.RequirementLevelEnum.None)
            {
                // Same rule as the customer page: added unless the requirement is exactly None,
                // including when ContainerJob is null.
                pages.Add(DriverSignaturePageFragment.NewDriverSignaturePageInstance(this.Resources.GetString(Resource.String.containerJobDriverSignatureTitle)));
            }

            // review page
            pages.Add(RemovalReviewPageFragment.NewRemovalReviewPageInstance(this.Resources.GetString(Resource.String.review)));
            // The review page is always last, after whichever signature pages were added.
            return pages;
        }

        #endregion



        #region Lifecycle Methods

        public override void OnResume()
        {
            base.OnResume();
            // Subscribing on resume and removing on pause keeps at most one handler on the
            // activity, and only while the fragment is in the foreground.
            this.DataContext.SelectedTipLocationChanged += OnSelectedTipLocationChanged;
        }

        public override void OnPause()
        {
            this.DataContext.SelectedTipLocationChanged -= OnSelectedTipLocationChanged;
            base.OnPause();
        }

        #endregion

        public IList<TipLocationEntity> GetTipLocations()
        {
            // Passes straight through to the activity, so pages that use this fragment as their
            // context see the activity's list.
            return this.DataContext.GetTipLocations();
        }

        public TipLocationEntity GetSelectedTipLocation()
        {
            return this.DataContext.GetSelectedTipLocation();
        }

        public void SetSelectedTipLocation(TipLocationEntity tipLocation)
        {
            this.DataContext.SetSelectedTipLocation(tipLocation);
        }

        private void OnSelectedTipLocationChanged(TipLocationEntity tipLocation)
        {
            // ?. skips the call when no page has subscribed.
            this.SelectedTipLocationChanged?.Invoke(tipLocation);            
        }
    }
}
