/*
 * Builds the route tab inside a WorkItemContainerSelectionView activity and ties its widgets to
 * that activity's controller. The list is an adapter over the controller's Routes, and taps write
 * SelectedRoute. A binding keeps the vehicle button's text in step with SelectedVehicle. The
 * vehicle and refresh buttons run the controller's commands, and the today checkbox writes
 * IsTodayFilterOn. UncheckRoute lets other code clear the list's highlighted choice.
 */
using System;
using Android.OS;
using Android.Views;
using Android.Widget;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Entity;
using SYNOLIO.Mobile.GarvoTra.Entity;
using GalaSoft.MvvmLight.Helpers;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android
{
	using View = global::Android.Views.View;
	using Fragment = AndroidX.Fragment.App.Fragment;

	/// <summary>
	/// Hosts the route list of the home screen. A tapped route becomes the controller's
	/// SelectedRoute, which opens it.
	/// </summary>
	public class RouteTabFragment : Fragment
	{
		private ListView routeListView;
		/// <summary>
		/// Kept in a field so the binding stays referenced for the fragment's life; an MvvmLight
		/// binding held only in a local can be garbage collected and stop updating the button.
		/// </summary>
		private Binding vehicleBinding;

		/// <summary>
		/// Casts the host activity on every read, so the fragment must be attached to a
		/// WorkItemContainerSelectionView before anything reads this.
		/// </summary>
		private WorkItemContainerSelectorController ViewModel => ((WorkItemContainerSelectionView)Activity).ViewModel;

		public static string GetVehicleDisplayIdentifier(BaseVehicleEntity vehicle)
		{
			// The app-wide setting chooses the identifier: the registration number when it is
			// REGISTRATION_NO, the vehicle code for any other value.
			return ApplicationManager.Instance.VehicleIdentifier.Equals(VehicleIdentifier.REGISTRATION_NO) ? vehicle.RegistrationNo : vehicle.VehicleCode;
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			var routesView = inflater.Inflate(Resource.Layout.route_fragment, container, false);

			routeListView = routesView.FindViewById<ListView>(Resource.Id.routeListView);
			routeListView.ChoiceMode = ChoiceMode.Single;
			routeListView.Adapter = ViewModel.Routes.GetAdapter(new RouteListAdapter(Activity).GetView);
			// Cleared first, so tapping the route left last opens it again.
			routeListView.ItemClick += (s, e) => { ViewModel.SelectedRoute = null; ViewModel.SelectedRoute = ViewModel.Routes[e.Position]; };

			var vehicleButton = routesView.FindViewById<Button>(Resource.Id.routeSelectVehicleButton);
			vehicleBinding = this.SetBinding(() => ViewModel.SelectedVehicle).WhenSourceChanges(() =>
				vehicleButton.Text = ViewModel.SelectedVehicle == null ? GetString(Resource.String.select_vehicle) : GetVehicleDisplayIdentifier(ViewModel.SelectedVehicle));
			vehicleButton.SetCommand("Click", ViewModel.SelectVehicleCommand);
			routesView.FindViewById<Button>(Resource.Id.routeRefreshButton).SetCommand("Click", ViewModel.RefreshCommand);

			var todayFilter = routesView.FindViewById<CheckBox>(Resource.Id.routeTodayFilter);
			// The box is set from the controller before the handler is attached, so this initial
			// value is not written back.
			todayFilter.Checked = ViewModel.IsTodayFilterOn;
			todayFilter.CheckedChange += (s, e) => ViewModel.IsTodayFilterOn = e.IsChecked;

			return routesView;
		}

		public void UncheckRoute()
		{
			// Posted to the UI thread because list choices may only change there; the null checks
			// make it do nothing when the fragment is detached or its list was never created.
			Activity?.RunOnUiThread(() => routeListView?.ClearChoices());
		}
	}
}
