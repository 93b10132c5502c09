using System;
using System.Linq;
using Android.App;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;
using SYNOLIO.Mobile.GarvoTra.Client.Controller;
using SYNOLIO.Mobile.GarvoTra.Client.View;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client.Android.Mvvm;
using GalaSoft.MvvmLight.Helpers;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android
{
    /// <summary>
    /// Activity that lets the user pick one helper from a searchable list; the selection is pushed
    /// to the view model through bindings rather than read back on OK.
    /// </summary>
    public class HelperListView: MvvmActivity<HelperListController>, IHelperListView
    {
        private ListView helperList;
        private Button okButton;
        private Button cancelButton;
        private EditText searchEditText;
        private TextView loggingUserText;

        #region Override Methods

        // Creates the Activity and starts the binding
        protected override void OnCreateActivity(Bundle bundle)
        {
            // The base call runs first so ViewModel and Bindings exist before any binding below
            // uses them.
            base.OnCreateActivity(bundle);

            SetContentView(Resource.Layout.Helper_List);

            this.SupportActionBar.SetDisplayHomeAsUpEnabled(true);

            Title = Resources.GetString(Resource.String.HelperListView_Title);

            // Find the controls
            helperList = FindViewById<ListView>(Resource.Id.listViewHelper);
            okButton = FindViewById<Button>(Resource.Id.helperContainerOkButton);
            cancelButton = FindViewById<Button>(Resource.Id.helperContainerCancelButton);
            searchEditText = FindViewById<EditText>(Resource.Id.help_search_txt);
            loggingUserText = FindViewById<TextView>(Resource.Id.help_container_logging_user_txt);

            // Enables the list's own type-to-filter support; the search box below drives the view
            // model's filtered list separately.
            helperList.TextFilterEnabled = true;

            // Listview data binding
            helperList.Adapter = ViewModel.FilteredHelpers.GetAdapter(BindHelperView);

            // Button binding
            okButton.SetCommand("Click", ViewModel.OkClickCommand);
            cancelButton.SetCommand("Click", ViewModel.OnCancelClickCommand);

            // Search Box
            Bindings.Add(this.SetBinding(() => searchEditText.Text, () => ViewModel.SearchText)
                                    .ObserveSourceEvent<TextChangedEventArgs>(nameof(searchEditText.TextChanged))
                                    .ConvertSourceToTarget((string source) => source?.ToLower() ?? string.Empty));

            // Select the clicked helper in the list
            this.Bindings.Add(
                this.SetBinding(() => helperList.CheckedItemPosition, () => ViewModel.SelectedHelper)
                    .ObserveSourceEvent<AdapterView.ItemClickEventArgs>(nameof(helperList.ItemClick))
                    .ConvertSourceToTarget((position) => ViewModel.FilteredHelpers[position]));

            // Highlight a single the helper in the list
            this.Bindings.Add(
                this.SetBinding(() => ViewModel.SelectedHelper)
                    .WhenSourceChanges(SelectedHelperChanged));

            // Re-checks auto-selection whenever the filtered count changes, so a search that
            // narrows the list to one helper selects that helper without a tap.
            this.Bindings.Add(
                this.SetBinding(() => ViewModel.FilteredHelpers.Count)
                    .WhenSourceChanges(SelectSingleLineHelper));

            // Refreshes the filtered list on every keystroke; the binding above has already copied
            // the lowered text into SearchText.
            searchEditText.SetCommand<TextChangedEventArgs>("TextChanged", ViewModel.RefreshFilteredHelpers);
        }

        /// <summary>
        /// Often there will only be one helper in the list
        /// but has to be selected manually so touch controls can be tested
        ///
        /// This method runs through all the events once more removing the need for the user to select it manually
        /// </summary>
        private void SelectSingleLineHelper()
        {
            // Select a line the listview if there is only 1
            if (ViewModel.FilteredHelpers.Count == 1)
            {
                // Simulates a tap on the first row so the ItemClick binding sets SelectedHelper
                // exactly as a real tap would. Lists with several rows or none are left for the
                // user to choose from.
                helperList.PerformItemClick(helperList, 0, helperList.GetItemIdAtPosition(0));
            }
        }

        /// <summary>
        /// Marks the selected helper in the list and shows who is being logged in
        /// </summary>
        private void SelectedHelperChanged()
        {
            // A null selection, for example after filtering removes the helper, clears the checked
            // row and leaves the OK button state unchanged.
            if (ViewModel.SelectedHelper == null)
            {
                helperList.ClearChoices();
                return;
            }
            // Calculate the position of the item so it can be marked checked
            var itemPosition = ViewModel.FilteredHelpers.IndexOf(ViewModel.SelectedHelper);
            // IndexOf gives -1 if the selected helper is no longer in the filtered list.
            helperList.SetItemChecked(itemPosition, true);
            helperList.SmoothScrollToPositionFromTop(itemPosition, 0);

            loggingUserText.Visibility = ViewStates.Visible;
            loggingUserText.Text =
                $"{Resources.GetString(Resource.String.HelperListView_SearchControlsLabel)} {ViewModel.SelectedHelper.Forename} {ViewModel.SelectedHelper.Surname}";

            // Always true here because the null case returned above.
            okButton.Enabled = ViewModel.SelectedHelper != null;
        }

        /// <summary>
        /// Updates the status bar if anything isn't true
        /// </summary>
        /// <param name="message">Message</param>
        protected override void UpdateStatus(string message)
        {
            // Only show some status if one's available
            FindViewById<TextView>(Resource.Id.help_container_status_txt).Text = message;
        }

        /// <summary>
        /// Actions to take when the top left back button is clicked, i.e. cancel
        /// </summary>
        /// <param name="item">Item</param>
        /// <returns>if has been actioned</returns>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case global::Android.Resource.Id.Home:
                    OnBackPressed();
                    break;
                default:
                    return base.OnOptionsItemSelected(item);
            }
            // Home falls through to the base handler after going back, so the return value comes
            // from the base class.
            return base.OnOptionsItemSelected(item);
        }

        #endregion Override Methods

        #region Private Methods

        /// <summary>
        /// Binding function for the helpler view
        /// </summary>
        /// <param name="position">The position in the view</param>
        /// <param name="model">The model</param>
        /// <param name="convertView">The existing view we're editing</param>
        /// <returns>An updated view</returns>
        private global::Android.Views.View BindHelperView(int position, SysUserEntity model, global::Android.Views.View convertView)
        {
            // A recycled row is reused as it is and only its text is replaced.
            if (convertView == null)
            {
                convertView = LayoutInflater.Inflate(Resource.Layout.Helper_list_items, null);
            }
            // Bind the view
            var helperName = convertView.FindViewById<TextView>(Resource.Id.listViewHelperItemTextView);
            helperName.Text = $"{model.Forename} {model.Surname}";
            return convertView;
        }

        #endregion Private Methods
    }
}
