/*
 * Lets the user pick a vehicle from a list that filters as they type, bound to a
 * VehicleSelectorController view model. Search text goes lowercased into SearchText, and each
 * change also runs RefreshFilteredVehicles. A tapped row becomes SelectedVehicle, and a change to
 * SelectedVehicle from any source checks and scrolls to the matching row. When filtering leaves
 * exactly one vehicle it is selected automatically. The back button logs out through the view
 * model, and the loading dialog methods post to the UI thread so the controller can call them from
 * any thread.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using SYNOLIO.Mobile.Entity;
using SYNOLIO.Mobile.GarvoTra.Client.Resources;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Util;
using SYNOLIO.Mobile.GarvoTra.Client.View;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Android;
using SYNOLIO.Mobile.Client.Android.Mvvm;
using SYNOLIO.Mobile.Client.Resources;
using GalaSoft.MvvmLight.Helpers;
using System;
using System.Threading.Tasks;
using AView = Android.Views.View;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android
{
    public class VehicleSelectorView : MvvmActivity<VehicleSelectorController>, IVehicleSelectorView
    {
        private ProgressDialog loadingProgress;

        private EditText searchEditText;
        private ListView vehiclesListView;
        private TextView statusText;
        private Button okButton;
        private TextView fixedMountInfo;

        protected override void OnCreateActivity(Bundle bundle)
        {
            base.OnCreateActivity(bundle);

            SetContentView(Resource.Layout.vehicle_selector_view);

            this.SupportActionBar.SetDisplayHomeAsUpEnabled(true);

            Title = this.Resources.GetString(Resource.String.vehicle_selector_title);

            VehiclesListView.TextFilterEnabled = true;
            // Rows come straight from the view model's FilteredVehicles, each one filled in by
            // BindVehicleView.
            VehiclesListView.Adapter = ViewModel.FilteredVehicles.GetAdapter(BindVehicleView);
            OkButton.SetCommand("Click", ViewModel.OkClickCommand);

            // On every TextChanged the box text is lowercased before it reaches SearchText. For
            // example "AB12" becomes "ab12", and a null text becomes an empty string.
            Bindings.Add(this.SetBinding(() => SearchEditText.Text, () => ViewModel.SearchText).ObserveSourceEvent<global::Android.Text.TextChangedEventArgs>("TextChanged")
                .ConvertSourceToTarget(source => source?.ToLower() ?? string.Empty));

            // The binding is refreshed on ItemClick and turns the checked position into the entity
            // at that index of FilteredVehicles. The position must therefore index the current
            // filtered list.
            Bindings.Add(this.SetBinding(() => VehiclesListView.CheckedItemPosition, () => ViewModel.SelectedVehicle)
              .ObserveSourceEvent<AdapterView.ItemClickEventArgs>("ItemClick")
              .ConvertSourceToTarget(position => ViewModel.FilteredVehicles[position]));

            Bindings.Add(this.SetBinding(() => ViewModel.SelectedVehicle).WhenSourceChanges(() => SelectedVehicleChanged()));

            // A change in the filtered count re-runs auto-selection, for example when typing
            // narrows the list.
            Bindings.Add(this.SetBinding(() => ViewModel.FilteredVehicles.Count).WhenSourceChanges(() => SelectSingleLineVehicle()));

            SearchEditText.SetCommand<global::Android.Text.TextChangedEventArgs>("TextChanged", ViewModel.RefreshFilteredVehicles);

            Bindings.Add(this.SetBinding(() => ViewModel.ShowFixedMountInfo,
                    () => FixedMountInfo.Visibility)
                .ConvertSourceToTarget(makeMountInfoVisible => makeMountInfoVisible.ToVisibility()));

            // Back presses go to a callback that runs DoBack, which logs out through the view
            // model.
            OnBackPressedDispatcher.AddCallback(this, new BackPressedCallback(DoBack, true));
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.save_clear_menu, menu);
            base.OnCreateOptionsMenu(menu);
            return true;
        }

        /// <summary>
        /// Only a count of exactly one acts. Clicking row 0 raises ItemClick, and through the
        /// binding above SelectedVehicle becomes FilteredVehicles[0]. A count of zero or several
        /// leaves the selection as it is.
        /// </summary>
        private void SelectSingleLineVehicle()
        {
            if (ViewModel.FilteredVehicles.Count == 1)
                VehiclesListView.PerformItemClick(VehiclesListView, 0, VehiclesListView.GetItemIdAtPosition(0));
        }

        /// <summary>
        /// Null clears every check. Otherwise the row is found by the vehicle's index in the
        /// filtered list, checked, and scrolled to the top.
        /// </summary>
        private void SelectedVehicleChanged()
        {
            if (ViewModel.SelectedVehicle == null)
            {
                VehiclesListView.ClearChoices();
                return;
            }

            int position = ViewModel.FilteredVehicles.IndexOf(ViewModel.SelectedVehicle);
            VehiclesListView.SetItemChecked(position, true);
            VehiclesListView.SmoothScrollToPositionFromTop(position, 0);
        }

        /// <summary>
        /// A recycled row view is reused when the list passes one in; a new row is inflated only
        /// when convertView is null.
        /// </summary>
        private AView BindVehicleView(int position, VehicleEntity model, AView convertView)
        {
            if (convertView == null)
                convertView = this.LayoutInflater.Inflate(Resource.Layout.vehicle_row, null);

            TextView nameTextView = convertView.FindViewById<TextView>(Resource.Id.vehicleName);

            nameTextView.Text = GetName(model);

            return convertView;
        }

        /// <summary>
        /// The app-wide identifier setting decides the label. REGISTRATION_NO shows the
        /// registration number, and any other value shows the vehicle code.
        /// </summary>
        private static string GetName(BaseVehicleEntity model)
        {
            return ApplicationManager.Instance.VehicleIdentifier.Equals(VehicleIdentifier.REGISTRATION_NO) ? model.RegistrationNo : model.VehicleCode;
        }

        /// <summary>
        /// Any earlier dialog is hidden before the new one replaces the field, so repeated calls
        /// never leave two dialogs showing.
        /// </summary>
        public void InitiateLoadingUI()
        {
            RunOnUiThread(() =>
            {
                loadingProgress?.Hide();
                loadingProgress = new ProgressDialog(this, Resource.Style.WarehouseThemeDialog);
                loadingProgress.SetTitle(string.Empty);
                loadingProgress.SetMessage(this.Resources.GetString(Resource.String.retrieving_vehicles));
                loadingProgress.SetCancelable(false);
                loadingProgress.Show();
            });
        }

        public void CompleteLoadingUI()
        {
            RunOnUiThread(() => { loadingProgress?.Dismiss(); });
        }

        protected override void UpdateStatus(string message)
        {
            StatusText.Text = message;
        }

        /// <summary>
        /// Home goes through OnBackPressed and reaches the dispatcher callback that logs out. Save
        /// only hides the keyboard. Both cases still return the base result.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case global::Android.Resource.Id.Home:
                    OnBackPressed();
                    break;

                case Resource.Id.menu_save:
                    HideKeyboard(HideSoftInputFlags.NotAlways, null);
                    break;

                default:
                    return base.OnOptionsItemSelected(item);
            }
            return base.OnOptionsItemSelected(item);
        }

        private async Task DoBack()
        {
            await ViewModel.Logout();
        }

        /// <summary>
        /// Each view property finds its view on first use and caches it in its field. A null
        /// lookup, for example before SetContentView, is not cached and is retried on the next
        /// access.
        /// </summary>
        private EditText SearchEditText
        {
            get { return searchEditText ?? (searchEditText = this.FindViewById<EditText>(Resource.Id.searchEditText)); }
        }

        private ListView VehiclesListView
        {
            get { return vehiclesListView ?? (vehiclesListView = this.FindViewById<ListView>(Resource.Id.vehiclesListView)); }
        }

        private TextView StatusText
        {
            get { return statusText ?? (statusText = this.FindViewById<TextView>(Resource.Id.statusText)); }
        }

        private Button OkButton
        {
            get { return okButton ?? (okButton = this.FindViewById<Button>(Resource.Id.okButton)); }
        }

        private TextView FixedMountInfo
        {
            get { return fixedMountInfo ?? (fixedMountInfo = this.FindViewById<TextView>(Resource.Id.fixedMountInfo)); }
        }
    }
}
