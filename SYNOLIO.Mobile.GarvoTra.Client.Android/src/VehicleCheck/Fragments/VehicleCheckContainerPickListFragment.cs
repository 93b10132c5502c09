/*
 * Lists container pick items in a grid, with their total quantity shown below it. OnCreateView
 * seeds the adapter from the host activity when that activity is a VehicleCheckView, and otherwise
 * starts empty. SetItems later swaps in new items on the UI thread. Each time the items change,
 * UpdateTotal writes the sum of their quantities, so the grid and the total stay in step.
 */
using Android.Widget;
using SYNOLIO.Mobile.GarvoTra.Client.ContainerPickList;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Adapter;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.VehicleCheck.Fragments
{
    public class VehicleCheckContainerPickListFragment : VehicleCheckFragmentPage
    {
        private ContainerPickListAdapter adapter;
        private TextView totalQuantityView;

        public VehicleCheckContainerPickListFragment()
        {
        }

        /// <summary>
        /// Lets the Android runtime create a managed wrapper around an existing Java fragment
        /// instance.
        /// </summary>
        protected VehicleCheckContainerPickListFragment(
            IntPtr javaReference,
            global::Android.Runtime.JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// Builds the page with an empty argument bundle and a localized title, then passes it
        /// through the base page's NewInstance.
        /// </summary>
        public static VehicleCheckContainerPickListFragment NewInstance()
        {
            VehicleCheckContainerPickListFragment result = new VehicleCheckContainerPickListFragment
            {
                Arguments = new global::Android.OS.Bundle()
            };
            result.Title = global::Android.App.Application.Context.Resources.GetString(Resource.String.vehiclecheck_containerpicklist);

            result = (VehicleCheckContainerPickListFragment)VehicleCheckFragmentPage.NewInstance(result);

            return result;
        }

        public override global::Android.Views.View OnCreateView(
            global::Android.Views.LayoutInflater inflater,
            global::Android.Views.ViewGroup container,
            global::Android.OS.Bundle savedInstanceState)
        {
            global::Android.Views.View view = inflater.Inflate(
                Resource.Layout.vehicle_check_container_picklist,
                container,
                false);

            GridView gridView = view.FindViewById<GridView>(Resource.Id.vehicle_check_containerpicklist_gridview);
            IList<ContainerPickListItem> initialItems = GetInitialItems();
            adapter = new ContainerPickListAdapter(Activity, initialItems);
            gridView.Adapter = adapter;

            totalQuantityView = view.FindViewById<TextView>(Resource.Id.vehicle_check_containerpicklist_totalquantity);
            UpdateTotal(initialItems);

            return view;
        }

        /// <summary>
        /// If the fragment has no activity, the call does nothing. Before OnCreateView, the adapter
        /// and total view are null, so both updates are skipped. A null list counts as empty and
        /// sets the total to 0.
        /// </summary>
        public void SetItems(IList<ContainerPickListItem> items)
        {
            Activity?.RunOnUiThread(() =>
            {
                IList<ContainerPickListItem> safeItems = items ?? new List<ContainerPickListItem>();
                adapter?.SetItems(safeItems);
                UpdateTotal(safeItems);
            });
        }

        private void UpdateTotal(IList<ContainerPickListItem> items)
        {
            if (totalQuantityView != null)
            {
                // For example, items with quantities 2, 3 and 5 display "10".
                totalQuantityView.Text = items.Sum(i => i.Quantity).ToString();
            }
        }

        private IList<ContainerPickListItem> GetInitialItems()
        {
            VehicleCheckView vehicleCheckView = Activity as VehicleCheckView;
            return vehicleCheckView?.GetContainerPickListItems() ?? new List<ContainerPickListItem>();
        }
    }
}
