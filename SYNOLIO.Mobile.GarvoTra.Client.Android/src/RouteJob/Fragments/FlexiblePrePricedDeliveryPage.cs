/*
 * Makes a delivery page whose list taps and add button both open the data context's delivery
 * combination details, passing the tapped combination or null. After the inherited view is built,
 * it shows one of two control sets depending on the context's FillDeliveryScannedItems flag. In
 * scanned mode it shows the scanned-bin add labels. Otherwise it hides those labels, shows the
 * no-bins label and puts a fresh adapter and tap handler on the inherited list.
 */
using System;
using System.Collections.Generic;
using Android.OS;
using Android.Views;
using Android.Widget;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Adapter;
using SYNOLIO.Mobile.GarvoTra.Client.RouteJob.View;
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.RouteJob.Fragments
{
    using View = global::Android.Views.View;
    /// <summary>
    /// Represent the page which lets the driver manually enters the deliveries.
    /// </summary>
    public class FlexiblePrePricedDeliveryPage : FlexiblePrePricedCombinationsPage
    {
        protected override void OnListItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            // Passes the combination at the tapped position; with no data context the tap does
            // nothing.
            DataContext?.ShowDeliveryCombinationDetails(adapter[e.Position]);
        }

        protected override void OnAddButtonClick(object sender, EventArgs e)
        {
            // Passes null in place of an existing combination, unlike a list tap.
            DataContext?.ShowDeliveryCombinationDetails(null);
        }

        /// <summary>
        /// Has no null check, so a data context must be present whenever the combinations are
        /// requested.
        /// </summary>
        protected override List<JobContainerTypeMaterialCombination> GetCombinations() => 
            DataContext.GetDeliveryCombinations();

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View genericView = base.OnCreateView(inflater, container, savedInstanceState);

            // Leaves a null inherited view as it is, since there is nothing to customize.
            if (genericView is null)
            {
                return genericView;
            }

            // Reads the data context without a null check, so the page must already be attached to
            // an activity that provides the context.
            if (DataContext.FillDeliveryScannedItems)
            {
                ShowBinTag(genericView);
            }
            else
            {
                ShowPreEnteredBinsList(genericView);
            }

            return genericView;

            void ShowBinTag(View view)
            {
                view.FindViewById<TextView>(Resource.Id.no_bins).Visibility = ViewStates.Gone;
                view.FindViewById<TextView>(Resource.Id.add_scanned_bin_bottom).Visibility = ViewStates.Visible;
                view.FindViewById<TextView>(Resource.Id.add_scanned_bin).Visibility = ViewStates.Visible;
            }

            void ShowPreEnteredBinsList(View view)
            {
                view.FindViewById<TextView>(Resource.Id.add_scanned_bin).Visibility = ViewStates.Gone;
                view.FindViewById<TextView>(Resource.Id.add_scanned_bin_bottom).Visibility = ViewStates.Gone;
                view.FindViewById<TextView>(Resource.Id.no_bins).Visibility = ViewStates.Visible;
                
                // Installs a new adapter bound to the parent fragment's activity, so list rows
                // come from this adapter from here on.
                list.Adapter = new QuantityPrePricedContainerTypeMaterialCombinationAdapter(ParentFragment.Activity);
                // Detaches this handler if the base view already attached it before adding it,
                // so one tap fires it only once.
                list.ItemClick -= OnListItemClick;
                list.ItemClick += OnListItemClick;
            }
        }
    }
}
