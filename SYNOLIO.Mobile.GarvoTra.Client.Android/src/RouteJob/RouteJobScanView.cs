/*
 * Drives the scan route job screen. A click on a scanned item's delete control reads the item's
 * GUID string from the view tag and looks up the item in RouteJob.ExpectedScannedItems. It then
 * opens DeleteCollectedItemDialog for that item with this view as its context. The three Action
 * properties are assigned from outside.
 */
using Android.Views;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Fragments;
using SYNOLIO.Mobile.GarvoTra.Client.Android.RouteJob.Fragments;
using SYNOLIO.Mobile.GarvoTra.Client.RouteJob.View;
using SYNOLIO.Mobile.GarvoTra.Entity;
using System;
using System.Linq;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.RouteJob
{
    public class RouteJobScanView : RouteJobView, IRouteJobScanView, IRouteJobScanContext, global::Android.Views.View.IOnClickListener
    {
        public Action AddExpectedItem { get; set; }
        public Action<Guid> RemoveCollectedItem { get; set; }
        public Action<Guid> ShowScannedItems { get; set; }

        public void OnClick(global::Android.Views.View v)
        {
            switch (v.Id)
            {
                case Resource.Id.tvScannedItemDelete:
                    // The tag must hold a GUID string, or the Guid constructor throws.
                    var uuid = new Guid((string)v.GetTag(Resource.Id.tag_uuid));
                    var dialog = DeleteCollectedItemDialog.NewInstance(this, GetItemByGUID(uuid));
                    dialog.Show(SupportFragmentManager, "DeleteCollectedItemDialog");
                    break;                
            }
        }

        protected override RouteJobDetailsFragment CreateRouteJobDetailsFragment()
        {
            return new RouteJobScanFragment();
        }

        /// <summary>
        /// Returns the first item whose GUID matches, or null if none does, in which case the
        /// dialog receives null.
        /// </summary>
        private ExpectedScannedItem GetItemByGUID(Guid guid)
        {
            return RouteJob.ExpectedScannedItems.FirstOrDefault(x => x.GUID.Equals(guid));
        }
    }
}
