/*
 * Keeps two separate selection slots for container work items, one for disposal and one for
 * service, and supplies the nested-job fragment as the details fragment. The action properties are
 * only declared here and none is invoked in this class, so whoever assigns them also decides when
 * they run.
 */
using SYNOLIO.Mobile.GarvoTra.Client.Android.RouteJob.Fragments;
using SYNOLIO.Mobile.GarvoTra.Client.RouteJob.View;
using SYNOLIO.Mobile.GarvoTra.Entity;
using System;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.RouteJob
{
    /// <summary>
    /// Nested route job view holding the currently selected disposal and service work items; the
    /// presenter reads them back through the getters.
    /// </summary>
    public class RouteJobNestedView : RouteJobView, IRouteJobNestedView, IRouteJobNestedContext
    {
        /// <summary>
        /// Both slots start as null and stay so until their setter runs; setting one never changes
        /// the other.
        /// </summary>
        private ContainerWorkEntity selectedDisposalItem;
        private ContainerWorkEntity selectedServiceItem;

        public System.Action UpdateDisposalWorkGroups { get; set; }
        public System.Action<ContainerWorkEntity> DisposalItemSelected { get; set; }
        public System.Action<ContainerWorkEntity> ServiceItemSelected { get; set; }

        public System.Action CompleteServiceItem { get; set; }
        public System.Action RejectServiceItem { get; set; }
        public System.Action NavigateToServiceItem { get; set; }
        public System.Action OpenServiceItem { get; set; }
        public System.Action OpenDisposalItem { get; set; }

        /// <summary>
        /// Only stores the item; no selection callback is raised here.
        /// </summary>
        public void SetSelectedDisposalItem(ContainerWorkEntity item)
        {
            selectedDisposalItem = item;
        }

        public ContainerWorkEntity GetSelectedDisposalItem()
        {
            return selectedDisposalItem;
        }

        public void SetSelectedServiceItem(ContainerWorkEntity item)
        {
            // Like the disposal setter, this only stores the item without raising
            // ServiceItemSelected, and passing null clears the selection.
            selectedServiceItem = item;
        }

        public ContainerWorkEntity GetSelectedServiceItem()
        {
            return selectedServiceItem;
        }

        /// <summary>
        /// Overrides the base factory so this view uses the nested-job fragment.
        /// </summary>
        protected override RouteJobDetailsFragment CreateRouteJobDetailsFragment()
        {
            return new RouteJobNestedFragment();
        }
    }
}
