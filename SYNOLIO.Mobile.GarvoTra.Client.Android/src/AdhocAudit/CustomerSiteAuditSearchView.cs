/*
 * Hosts the screen for searching customer sites to audit: a search pane fragment with type,
 * history, street and odd/even spinners, a result list, and an optional map shown when navigation
 * is enabled in configuration. Controlling code assigns the public Action properties and pushes
 * data back through the Set* methods, while user input is turned into those callbacks. The pane's
 * controls are only wired in OnAdhocSearchPaneViewCreated, which runs from the fragment's
 * CreateView event subscribed in OnCreateActivity, so most pane lookups depend on that view
 * existing first. The full result list, the current selection and the cached searches are held in
 * fields that the list, the map marker and the popup menu handlers all share. The odd/even filter
 * builds filtered copies for display and keeps the full list.
 */
using Android.App;
using Android.Content;
using Android.Gms.Maps;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using SYNOLIO.Location.Geography;
using SYNOLIO.Mobile.GarvoTra.Client.AdhocSearch;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Adapter;
using SYNOLIO.Mobile.GarvoTra.Client.Android.MapEntity;
using SYNOLIO.Mobile.GarvoTra.Client.Controller.AdhocAudit;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.GarvoTra.Entity.Adhoc;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Android;
using SYNOLIO.Mobile.Entity.Mapping;
using AndroidX.Core.Content;
using AndroidX.Lifecycle;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.AdhocAudit
{
    using View = global::Android.Views.View;

    public class CustomerSiteAuditSearchView : MobileActionBarActivity, ICustomerSiteAuditSearchView, TextView.IOnEditorActionListener, AdapterView.IOnItemSelectedListener, PopupMenu.IOnMenuItemClickListener, View.IOnClickListener, IOnMapReadyCallback
    {
        /// <summary>
        /// The same tag adds the pane fragment on first creation and finds it again after
        /// recreation, so both uses must agree.
        /// </summary>
        private readonly string AdhocCustomerSearchPaneFragmentTag = "AdhocSearchPane";
        /// <summary>
        /// Holds the full, unfiltered results from the controller. The odd/even filter builds new
        /// lists from it without replacing it, so choosing "All" restores every row. Marker clicks
        /// and row action buttons also look sites up here.
        /// </summary>
        private IList<CustomerSiteAuditEntity> searchResults = new List<CustomerSiteAuditEntity>();
        private readonly IList<CustomerSiteSearchResultMapMarker> siteMarkers = new List<CustomerSiteSearchResultMapMarker>();
        /// <summary>
        /// While true, the back press and the Home button show a toast and do not close the screen.
        /// OnMapLoaded resets it.
        /// </summary>
        private bool isMapLoading;
        /// <summary>
        /// Read once when the activity is created. It picks the miles or kilometres hint for the
        /// distance search.
        /// </summary>
        private bool _IsUnitsDisplayedInImperial;

        /// <summary>
        /// The view raises these callbacks on user actions. Where a call uses ?., an unassigned
        /// callback is just skipped.
        /// </summary>
        public Action Cancel { get; set; }
        public Action Refresh { get; set; }
        public Action<bool> Search { get; set; }
        public Action SubmitSelection { get; set; }
        public Action<string> SelectStreet { get; set; }
        public Action ClearLocalAuditData { get; set; }
        public Action ToggleLayout { get; set; }
        public Action<CustomerSiteAuditEntity> OpenSiteFromSearchResult { get; set; }
        /// <summary>
        /// Past searches of every type. UpdateCachedSearchSpinner shows only the ones that match
        /// the current search type.
        /// </summary>
        private List<CachedSearch> cachedSearches { get; set; }

        /// <summary>
        /// A footer row under the results. Clicking it runs the same search against the server. It
        /// stays hidden for street searches.
        /// </summary>
        private TextView searchFooterView;
        private MapFragment mapFrag;
        private AdhocCustomerSearchPaneFragment AdhocCustomerSearchPaneFragment;
        private ProgressDialog searchProgress;
        /// <summary>
        /// The selection shared by list clicks, map marker lookups, the row popup menu and
        /// SetSelectedCustomerSite. UpdateSearchResults uses it to check the same row again after a
        /// refresh.
        /// </summary>
        protected CustomerSiteAuditEntity selectedCustomerSiteSearchResult;
        private IList<string> searchTypes;
        /// <summary>
        /// -1 until the first type selection has been processed. After that it holds the numeric
        /// search type, so repeated ItemSelected events for the same position are ignored.
        /// </summary>
        public int selectedSearchType;
        /// <summary>
        /// Stored by SetSelectedStreet so the next SetStreets call can select this street again.
        /// </summary>
        private string selectedStreet;
        private bool _firstVehicleLocation = true;
        private Circle _vehicleCircle;
        private Marker _vehicleMarker;
        private GPSCoordinate _vehiclePosition;

        public Action<CustomerSiteAuditSearchTypeEnum> OnSelectedSearchTypeChanged { get; set; }

        /// <summary>
        /// Read from configuration on every access. It decides map visibility, the navigation menu
        /// item and the popup's navigate entry.
        /// </summary>
        private static bool IsNavigationEnabled => GarvoTraConfigurationCollection.Instance.EnableNavigation;
        

        protected override void OnCreateActivity(Bundle bundle)
        {
            base.OnCreateActivity(bundle);
            SetContentView(Resource.Layout.CustomerSiteAuditSearchLayout);

            // Cached for the lifetime of this activity instance. A configuration change is only
            // picked up when the activity is recreated.
            _IsUnitsDisplayedInImperial = GarvoTraConfigurationCollection.Instance.IsUnitsDisplayedAsImperial;

            // set up search type spinner
            searchTypes = new List<string>();
            // Spinner positions are cast directly to CustomerSiteAuditSearchTypeEnum elsewhere, so
            // the order of these adds must follow the enum's numeric order.
            searchTypes.Add(Resources.GetString(Resource.String.searchTypeSiteID));
            searchTypes.Add(Resources.GetString(Resource.String.searchTypeSiteName));
            searchTypes.Add(Resources.GetString(Resource.String.searchTypeSiteNumber));
            searchTypes.Add(Resources.GetString(Resource.String.searchTypeSiteLocation));
            searchTypes.Add(Resources.GetString(Resource.String.searchTypeSiteStreet));

            Title = Resources.GetString(Resource.String.customer_sites);

            // This may be null when the layout has no map fragment, so the later uses are
            // null-conditional.
            mapFrag = (MapFragment)FragmentManager.FindFragmentById(Resource.Id.mapSearch);

            // toggle map visibility
            var mapContainer = FindViewById<LinearLayout>(Resource.Id.mapLayout);

            // With navigation enabled, the map is requested asynchronously and its container is
            // shown. Otherwise the container is removed from the layout.
            if (IsNavigationEnabled)
            {
                mapFrag?.GetMapAsync(this);
                if (mapContainer != null)
                {
                    mapContainer.Visibility = ViewStates.Visible;
                }
            }
            else
            {
                if (mapContainer != null)
                {
                    mapContainer.Visibility = ViewStates.Gone;
                }
            }

            SupportActionBar.SetDisplayHomeAsUpEnabled(true);

            // If we are being re-created from a previous state, then don't recreate...
            if (bundle == null)
            {
                AdhocCustomerSearchPaneFragment = new AdhocCustomerSearchPaneFragment();

                // Add top fragment
                FragmentManager.BeginTransaction()
                .Add(Resource.Id.adhoc_search_pane, AdhocCustomerSearchPaneFragment, AdhocCustomerSearchPaneFragmentTag)
                .Commit();
            }
            else
            {
                // On recreation the fragment manager has already restored the pane, so adding it
                // again would create a second copy. It is looked up by tag instead.
                AdhocCustomerSearchPaneFragment = FragmentManager.FindFragmentByTag<AdhocCustomerSearchPaneFragment>(AdhocCustomerSearchPaneFragmentTag);
            }

            if (AdhocCustomerSearchPaneFragment != null)
            {
                // The pane's controls exist only once its view is created. This handler wires
                // them, and without it searches, filters and list clicks would have no listeners.
                AdhocCustomerSearchPaneFragment.CreateView += OnAdhocSearchPaneViewCreated;
            }

            // The system back press goes through DoBack, so it follows the same map-loading rule
            // as the Home button.
            OnBackPressedDispatcher.AddCallback(this, new BackPressedCallback(DoBack, true));
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            this.MenuInflater.Inflate(Resource.Menu.menu_customer_site_search, menu);

            // The navigation item calls ToggleLayout, which is meaningless without the map, so it
            // is hidden when navigation is disabled.
            if(!IsNavigationEnabled)
            {
                var navigationItem = menu.FindItem(Resource.Id.navigation);
                if (navigationItem != null)
                {
                    navigationItem.SetVisible(false);
                }
            }

            return base.OnCreateOptionsMenu(menu);
        }

        /// <summary>
        /// Builds criteria from the pane. For a street search it uses the selected street.
        /// Otherwise it uses a chosen history entry, and otherwise the free text, then trims the
        /// result. Example: type SiteName with the history spinner at position 2 uses that past
        /// term even if the text box holds something else. It reads the pane View directly, so the
        /// pane view must already exist.
        /// </summary>
        public CustomerSiteAuditSearchCriteria GetSearchCriteria()
        {
            var criteria = new CustomerSiteAuditSearchCriteria();

            // we only need the type - we default to the currently selected search type
            var type = (CustomerSiteAuditSearchTypeEnum)AdhocCustomerSearchPaneFragment.View.FindViewById<Spinner>(Resource.Id.spinnerTypeSelection).SelectedItemPosition;

            criteria.SearchText = string.Empty;
            criteria.SearchType = type;

            // get the current searchbox value from the appropriate control
            var cachedSearchSpinner = AdhocCustomerSearchPaneFragment.View.FindViewById<Spinner>(Resource.Id.spinnerHistory);
            var streetsSearchSpinner = AdhocCustomerSearchPaneFragment.View.FindViewById<Spinner>(Resource.Id.spinnerStreets);
            if (type == CustomerSiteAuditSearchTypeEnum.SiteStreet && streetsSearchSpinner != null && streetsSearchSpinner.SelectedItem != null)
            {
                criteria.SearchText = streetsSearchSpinner.SelectedItem.ToString();
            }
            else if (cachedSearchSpinner != null && cachedSearchSpinner.SelectedItemPosition > 0)
            {
                criteria.SearchText = cachedSearchSpinner.SelectedItem.ToString();
            }
            else
            {
                criteria.SearchText = AdhocCustomerSearchPaneFragment.View.FindViewById<EditText>(Resource.Id.editSearchText).Text;
            }

            // Trim any leading or trailing white space
            criteria.SearchText = criteria.SearchText.Trim();

            return criteria;
        }

        /// <summary>
        /// Does nothing when the criteria or the pane view are missing. The enum value is used
        /// directly as the type spinner position.
        /// </summary>
        public void SetSearchCriteria(CustomerSiteAuditSearchCriteria searchCriteria)
        {
            if (searchCriteria != null && AdhocCustomerSearchPaneFragment != null && AdhocCustomerSearchPaneFragment.View != null)
            {
                RunOnUiThread(() =>
                {
                    AdhocCustomerSearchPaneFragment.View.FindViewById<Spinner>(Resource.Id.spinnerTypeSelection).SetSelection((int)searchCriteria.SearchType);
                    AdhocCustomerSearchPaneFragment.View.FindViewById<EditText>(Resource.Id.editSearchText).SetText(searchCriteria.SearchText, TextView.BufferType.Editable);
                });
            }
        }

        /// <summary>
        /// A null or empty street list leaves the spinner's previous adapter in place.
        /// </summary>
        public void SetStreets(List<string> streets)
        {

            if (AdhocCustomerSearchPaneFragment == null || AdhocCustomerSearchPaneFragment.View == null)
            {
                return;
            }

            var streetSpinner = AdhocCustomerSearchPaneFragment.View.FindViewById<Spinner>(Resource.Id.spinnerStreets);
            if (streetSpinner != null && streets != null && streets.Count > 0)
            {
                RunOnUiThread(() =>
                {
                    var streetsAdapter = new ArrayAdapter(this, global::Android.Resource.Layout.SimpleSpinnerItem, streets);
                    streetsAdapter.SetDropDownViewResource(global::Android.Resource.Layout.SimpleSpinnerDropDownItem);
                    streetSpinner.Adapter = streetsAdapter;
                    if (selectedStreet != null)
                    {
                        // Reselects the remembered street, falling back to the first entry.
                        // Example: with streets ["A","B","C"], "B" gives index 1 and "Z" gives
                        // IndexOf -1, so index 0.
                        var selectedStreetIndex = streets.IndexOf(selectedStreet) < 0 ? 0 : streets.IndexOf(selectedStreet);
                        streetSpinner.SetSelection(selectedStreetIndex);
                    }
                    else
                    {
                        streetSpinner.SetSelection(0);
                    }
                   
                });
            }
        }

        /// <summary>
        /// Only stores the street. It takes effect the next time SetStreets builds the street
        /// spinner.
        /// </summary>
        public void SetSelectedStreet(string street)
        {
            selectedStreet = street;
        }

        public void SetCachedSearches(List<CachedSearch> cachedSearches)
        {
            this.cachedSearches = cachedSearches;

            // Rebuilds the history spinner at once so it reflects the new list for the current
            // search type.
            UpdateCachedSearchSpinner();
        }

        /// <summary>
        /// Filters cached searches to the current search type, orders them newest first and keeps
        /// only the terms. cachedSearches must already be set, because LINQ Where throws on a null
        /// source. ToggleSearchControls calls this as well.
        /// </summary>
        private void UpdateCachedSearchSpinner()
        {
            RunOnUiThread(() =>
            {
                var spinCachedSearches = FindViewById<Spinner>(Resource.Id.spinnerHistory);
                CustomerSiteAuditSearchCriteria searchCriteria = GetSearchCriteria();
                List<string> selectedSearchTypeCachedSearches = cachedSearches
                    .Where(x => x.Type == searchCriteria.SearchType)
                    .OrderByDescending(x => x.TimeStamp)
                    .Select(x => x.Term)
                    .ToList();

                if (selectedSearchTypeCachedSearches.Count > 0)
                {
                    // Example: terms ["x","y"] become ["--Previous Searches--","x","y"] with
                    // position 0 selected, which GetSearchCriteria treats as no past search
                    // chosen.
                    selectedSearchTypeCachedSearches.Insert(0, "--Previous Searches--");

                    var cachedSearchesAdapter = new ArrayAdapter(this, global::Android.Resource.Layout.SimpleSpinnerItem, selectedSearchTypeCachedSearches);
                    cachedSearchesAdapter.SetDropDownViewResource(global::Android.Resource.Layout.SimpleSpinnerDropDownItem);

                    spinCachedSearches.Adapter = cachedSearchesAdapter;
                    spinCachedSearches.SetSelection(0);
                    spinCachedSearches.Visibility = ViewStates.Visible;
                }
                else
                {
                    // With no past searches for this type, the spinner is hidden rather than
                    // showing only the header.
                    spinCachedSearches.Visibility = ViewStates.Gone;
                }
            });
        }

        /// <summary>
        /// This returns null when there is no pane view, no adapter, no results, no checked row, or
        /// a checked position outside the shown list.
        /// </summary>
        public CustomerSiteAuditEntity GetSelectedCustomerSite()
        {
            if (AdhocCustomerSearchPaneFragment != null && AdhocCustomerSearchPaneFragment.View != null)
            {
                var listview = AdhocCustomerSearchPaneFragment.View.FindViewById<ListView>(Resource.Id.listViewSiteResults);
                if (listview == null || listview.Adapter == null)
                {
                    return null;
                }

                // AddFooterView makes the ListView wrap its adapter in a HeaderViewListAdapter, so
                // the search adapter is unwrapped from it when needed.
                var adapter = (listview.Adapter as AdhocCustomerSiteSearchListAdapter) ?? ((listview.Adapter as HeaderViewListAdapter)?.WrappedAdapter as AdhocCustomerSiteSearchListAdapter);
                // Comparing against adapter.Count leaves out the footer row, which sits after the
                // last result.
                if (adapter != null && searchResults != null && listview.CheckedItemCount > 0 && listview.CheckedItemPosition >= 0 && listview.CheckedItemPosition < adapter.Count)
                {
                    return adapter.GetEntity(listview.CheckedItemPosition);
                }
            }

            return null;
        }

        public void InitialiseMap(string hostUrl, int initialZoom, string defaultCentre, int debuggingPort)
        {
        }
      

        /// <summary>
        /// While the map is loading, the user gets a toast and stays on the screen. Otherwise
        /// CloseView hides the keyboard and raises Cancel.
        /// </summary>
        private void DoBack()
        {
            if (isMapLoading)
            {
                ShowToast.Invoke(Resources.GetString(Resource.String.map_loading), IToastDuration.Short, IToastType.Error);
            }
            else
            {
                CloseView();
            }
        }

        /// <summary>
        /// The keyboard's Search action runs the same local search as the button. Returning true
        /// consumes it, and any other action returns false so default handling still applies.
        /// </summary>
        public bool OnEditorAction(TextView v, [GeneratedEnum] ImeAction actionId, KeyEvent e)
        {
            if (actionId == ImeAction.Search)
            {
                this.SearchButtonClick(v, null);
                return true;
            }

            return false;
        }

        public void OnItemSelected(AdapterView parent, View view, int position, long id)
        {
        }

        public void OnNothingSelected(AdapterView parent)
        {
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // Only items in group 0 are handled here. Home repeats the DoBack rule, and anything
            // unmatched goes to the base class.
            var groupId = item.GroupId;

            if (groupId == 0)
            {
                switch (item.ItemId)
                {
                    case global::Android.Resource.Id.Home:
                        if (isMapLoading)
                        {
                            ShowToast.Invoke(Resources.GetString(Resource.String.map_loading), IToastDuration.Short, IToastType.Error);
                        }
                        else
                        {
                            CloseView();
                        }
                        return true;
                    case Resource.Id.navigation:
                        ToggleLayout?.Invoke();
                        return true;
                    case Resource.Id.menu_item_clear_local_audit:
                        ClearLocalAuditData?.Invoke();
                        return true;
                }
            }

            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// The search button and the keyboard action search locally, and the footer row asks for a
        /// server search. Both go through PerformSearch.
        /// </summary>
        private void SearchButtonClick(object sender, System.EventArgs e)
        {
            PerformSearch(sender, false);
        }

        private void SearchServerClick(object sender, System.EventArgs e)
        {
            PerformSearch(sender, true);
        }

        /// <summary>
        /// The sender is cast to TextView to hide the keyboard. The EditText, the Button and the
        /// footer TextView are all TextViews. When the trimmed criteria are empty, the text box is
        /// cleared and a toast is shown instead of raising Search. Example: "   " trims to "" and
        /// produces the toast.
        /// </summary>
        private void PerformSearch(object sender, bool serverSearch)
        {
            RunOnUiThread(() =>
            {
                HideKeyboard(HideSoftInputFlags.NotAlways, (TextView)sender);
                if (!string.IsNullOrEmpty(GetSearchCriteria().SearchText))
                {
                    Search?.Invoke(serverSearch);
                }
                else
                {
                    ClearSearchText();

                    ShowToast.Invoke("Cannot perform search on empty criteria", IToastDuration.Long, IToastType.Error);
                }
            });
        }

        private void ClearSearchText()
        {
            RunOnUiThread(() =>
            {
                if (AdhocCustomerSearchPaneFragment != null && AdhocCustomerSearchPaneFragment.View != null)
                {
                    var searchText = AdhocCustomerSearchPaneFragment.View.FindViewById<EditText>(Resource.Id.editSearchText);
                    if (searchText != null)
                    {
                        searchText.Text = string.Empty;
                    }
                }
            });
        }

        /// <summary>
        /// Position 0 is "All", so a new result set starts unfiltered.
        /// </summary>
        private void ResetHouseNumberFilter()
        {
            RunOnUiThread(() =>
            {
                if (AdhocCustomerSearchPaneFragment != null && AdhocCustomerSearchPaneFragment.View != null)
                {
                    var oddEvenSpinner = AdhocCustomerSearchPaneFragment.View.FindViewById<Spinner>(Resource.Id.spinnerOddEvenFilter);
                    if (oddEvenSpinner != null && oddEvenSpinner.Adapter != null)
                    {
                        oddEvenSpinner.SetSelection(0);
                    }
                }
            });
        }

        /// <summary>
        /// searchResults is assigned before the filter reset, so any filter event raised by that
        /// reset works on the new list.
        /// </summary>
        public void SetListSearchResults(IList<CustomerSiteAuditEntity> listSearchResults)
        {
            this.searchResults = listSearchResults;
            ResetHouseNumberFilter();

            RunOnUiThread(() =>
            {
                if (AdhocCustomerSearchPaneFragment != null && AdhocCustomerSearchPaneFragment.View != null)
                {
                    LinearLayout filterContainer = AdhocCustomerSearchPaneFragment.View.FindViewById<LinearLayout>(Resource.Id.layoutFilters);
                    if (filterContainer != null)
                    {
                        // The odd/even filter row is shown only when there are results to filter.
                        if (searchResults != null && searchResults.Count > 0)
                        {
                            filterContainer.Visibility = ViewStates.Visible;
                        }
                        else
                        {
                            filterContainer.Visibility = ViewStates.Gone;
                        }
                    }

                    // Disable server search option in case of street search
                    if (searchFooterView != null)
                    {
                        // The server-search footer is hidden for street searches, which come from
                        // the preloaded street list.
                        if (GetSearchCriteria().SearchType == CustomerSiteAuditSearchTypeEnum.SiteStreet)
                        {
                            searchFooterView.Visibility = ViewStates.Gone;
                        }
                        else
                        {
                            searchFooterView.Visibility = ViewStates.Visible;
                        }
                    }
                }
            });


            // The list starts with the full result set. Filtering later replaces only the adapter.
            UpdateSearchResults(searchResults);
        }

        /// <summary>
        /// Builds a new adapter for every update and clears the previous check. It then checks and
        /// scrolls to the stored selection, using its index in the displayed list. Nothing happens
        /// while the pane view or the list is missing.
        /// </summary>
        private void UpdateSearchResults(IList<CustomerSiteAuditEntity> updatedSearchResults)
        {
            if (AdhocCustomerSearchPaneFragment == null || AdhocCustomerSearchPaneFragment.View == null || updatedSearchResults == null)
            {
                return;
            }

            RunOnUiThread(() =>
            {
                RenderSiteMarkers(updatedSearchResults);

                var listview = AdhocCustomerSearchPaneFragment.View.FindViewById<ListView>(Resource.Id.listViewSiteResults);
                var adapter = new AdhocCustomerSiteSearchListAdapter(this, updatedSearchResults);
                listview.Adapter = adapter;

                adapter.NotifyDataSetChanged();

                // In single-choice mode this clears whichever row was checked before the new
                // adapter was set.
                listview.SetItemChecked(-1, true);
                if (selectedCustomerSiteSearchResult != null)
                {
                    var selectedItemIndex = updatedSearchResults.IndexOf(selectedCustomerSiteSearchResult);
                    listview.SetItemChecked(selectedItemIndex, true);
                    listview.SmoothScrollToPosition(selectedItemIndex);
                }
                // Rebuilds the options menu after the result list changes.
                InvalidateOptionsMenu();
            });
        }

        public void SetSelectedCustomerSite(CustomerSiteAuditEntity selectedSite)
        {
            if (AdhocCustomerSearchPaneFragment != null && AdhocCustomerSearchPaneFragment.View != null && selectedSite != null && searchResults != null)
            {
                RunOnUiThread(() =>
                {
                    selectedCustomerSiteSearchResult = selectedSite;
                    var listview = AdhocCustomerSearchPaneFragment.View.FindViewById<ListView>(Resource.Id.listViewSiteResults);
                    // The index comes from the full result list. When the site is not found,
                    // nothing is checked.
                    var index = searchResults.IndexOf(selectedSite);
                    if (index >= 0)
                    {
                        listview.SetItemChecked(index, true);
                        listview.SmoothScrollToPosition(index);
                    }
                });
            }
        }

        public void SetMapVehicleLocation(Position vehicleLocation)
        {
            RunOnUiThread(() =>
           {
               if (vehicleLocation != null)
               {
                   // The position is kept as a GPSCoordinate, or null when none is given. The
                   // vehicle is drawn only while the distance-to-vehicle search type is selected.
                   _vehiclePosition = new GPSCoordinate(vehicleLocation.Latitude, vehicleLocation.Longitude);
               }
               else
               {
                   _vehiclePosition = null;
               }

               var spinner = FindViewById<Spinner>(Resource.Id.spinnerTypeSelection);
               if (spinner != null && spinner.SelectedItemPosition == (int)CustomerSiteAuditSearchTypeEnum.ByDistanceToCurrentVehicle)
               {
                   RenderVehicle();
               }

           });
        }

        protected override void UpdateStatus(string message)
        {
            FindViewById<TextView>(Resource.Id.textStatus).Text = message;
        }

        protected override void OnDestroy()
        {
            DisposeView();
            base.OnDestroy();
        }

        private void DisposeView()
        {
            // Releases the map fragment's managed wrapper and then forces a garbage collection as
            // the activity is destroyed.
            mapFrag?.Dispose();
            GC.Collect();
        }

        private void CloseView()
        {
            HideKeyboard(HideSoftInputFlags.NotAlways, null);
            Cancel?.Invoke();
        }

        private void ClearSiteMarkers()
        {
            siteMarkers.Clear();
        }

        public void OnMapReady(GoogleMap googleMap)
        {
            // No need to implmentation
        }

        /// <summary>
        /// Draws markers for the full result list and clears the loading flag, which allows back
        /// navigation again. The flag is cleared straight away, before the posted marker rendering
        /// runs.
        /// </summary>
        private void OnMapLoaded()
        {
            RunOnUiThread(() =>
            {
                RenderSiteMarkers(searchResults);
            });

            isMapLoading = false;
        }

        private void OnMarkerClick(object sender, IMarker marker)
        {
            // Only markers of type CustomerSiteSearchResultMapMarker are handled. They are matched
            // to a result by CustomerSiteId, and that row is checked and scrolled into view.
            if (searchResults != null && searchResults.Count > 0 && marker is CustomerSiteSearchResultMapMarker mapMarker)
            {
                var site = searchResults.FirstOrDefault(x => x.CustomerSiteId == mapMarker.CustomerSiteId);

                if (site != null)
                {
                    RunOnUiThread(() =>
                    {
                        var listview = AdhocCustomerSearchPaneFragment.View.FindViewById<ListView>(Resource.Id.listViewSiteResults);
                        var index = searchResults.IndexOf(site);
                        if (index >= 0)
                        {
                            listview.SetItemChecked(index, true);
                            listview.SmoothScrollToPosition(index);
                        }
                    });
                }
            }
        }

        private void OnCameraChanged()
        {
            RunOnUiThread(() =>
            {
            });
        }

        /// <summary>
        /// Runs when the pane's view is created. It fills the type, street and odd/even spinners
        /// and attaches their handlers, adds the server-search footer, sets single-choice mode and
        /// wires the search text and button.
        /// </summary>
        private void OnAdhocSearchPaneViewCreated(View view)
        {
            // type selection
            var typesArr = searchTypes.Select(x => x.ToString()).ToArray();
            var typesAdapter = new ArrayAdapter<string>(this, global::Android.Resource.Layout.SimpleSpinnerItem, typesArr);
            typesAdapter.SetDropDownViewResource(global::Android.Resource.Layout.SimpleSpinnerDropDownItem);
            var spinType = view.FindViewById<Spinner>(Resource.Id.spinnerTypeSelection);
            spinType.Adapter = typesAdapter;
            // Default value will be set to -1 and then when the SetSelection is triggered the search type will default to the 1st option.
            selectedSearchType = -1;
            // use item selected event just as the index doesn't change the selected value
            spinType.ItemSelected += OnSearchTypeChanged;

            // Street selection
            var streetSpinner = view.FindViewById<Spinner>(Resource.Id.spinnerStreets);
            // Position 0 never raises SelectStreet, including the automatic selection made when
            // SetStreets sets a new adapter.
            streetSpinner.ItemSelected += (object s, AdapterView.ItemSelectedEventArgs e) =>
            {
                if (e.Position > 0 && SelectStreet != null)
                {
                    SelectStreet.Invoke(streetSpinner.Adapter.GetItem(e.Position).ToString());
                }
            };

            // list results selection
            var resultsListView = view.FindViewById<ListView>(Resource.Id.listViewSiteResults);
            // The footer is created hidden. SetListSearchResults decides when to show it.
            searchFooterView = new TextView(this)
            {
                LayoutParameters = new AbsListView.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent)
            };
            searchFooterView.Gravity = GravityFlags.Center;
            var promptText = Resources.GetString(Resource.String.search_server_prompt);
            var promptSpan = new SpannableString(promptText);
            var blueColorFG = new Color(ContextCompat.GetColor(this, Resource.Color.link_bg_color));
            // All three spans cover the whole prompt, so the footer reads as one underlined, bold
            // italic link.
            promptSpan.SetSpan(new ForegroundColorSpan(blueColorFG), 0, promptText.Length, 0);
            promptSpan.SetSpan(new StyleSpan(TypefaceStyle.BoldItalic), 0, promptText.Length, 0);
            promptSpan.SetSpan(new UnderlineSpan(), 0, promptText.Length, 0);
            searchFooterView.SetText(promptSpan, TextView.BufferType.Spannable);
            searchFooterView.SetPadding(8, 32, 8, 32);
            searchFooterView.Visibility = ViewStates.Gone;
            searchFooterView.Click += SearchServerClick;
            // Passing false makes the footer unselectable, so it raises its own Click rather than
            // the list's ItemClick. Adding it also causes the adapter wrapping handled in
            // GetSelectedCustomerSite and OnSearchResultSelected.
            resultsListView.AddFooterView(searchFooterView, null, false);
            resultsListView.ChoiceMode = ChoiceMode.Single;
            // Removing the handler before adding it stops it from being attached twice if the pane
            // view is created again.
            resultsListView.ItemClick -= OnSearchResultSelected;
            resultsListView.ItemClick += OnSearchResultSelected;

            // search text
            var editSearchText = view.FindViewById<EditText>(Resource.Id.editSearchText);

            editSearchText.SetOnEditorActionListener(this);

            // Cached Searches Spinner
            var spinnerCachedSearches = view.FindViewById<Spinner>(Resource.Id.spinnerHistory);
            spinnerCachedSearches.ItemSelected += (object sender, AdapterView.ItemSelectedEventArgs e) =>
            {
            };

            // search button
            var btnSearch = view.FindViewById<Button>(Resource.Id.btnSearch);
            btnSearch.Click += SearchButtonClick;

            // filters

            //odd/even
            var oddEvenSpinnerArray = new List<string>
            {
                "All",
                "Odd",
                "Even"
            };

            // The order "All", "Odd", "Even" gives positions 0, 1 and 2, which are the cases
            // OnFilterByChanged switches on.
            var oddEvenSpinnerAdapter = new ArrayAdapter<string>(this, global::Android.Resource.Layout.SimpleSpinnerItem, oddEvenSpinnerArray);
            oddEvenSpinnerAdapter.SetDropDownViewResource(global::Android.Resource.Layout.SimpleSpinnerDropDownItem);
            var oddEvenSpinner = view.FindViewById<Spinner>(Resource.Id.spinnerOddEvenFilter);
            oddEvenSpinner.Adapter = oddEvenSpinnerAdapter;
            oddEvenSpinner.ItemSelected += OnFilterByChanged;
        }

        /// <summary>
        /// For an ArrayAdapter the item id equals its position, so e.Id selects the case. Only
        /// house numbers that parse as integers take part in Odd and Even. Example: "7" is odd,
        /// "12" is even, and "12A" or null appears in neither, only under All. The filtered copy is
        /// displayed and searchResults keeps the full list.
        /// </summary>
        private void OnFilterByChanged(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            if (searchResults != null && searchResults.Count > 0)
            {
                List<CustomerSiteAuditEntity> updatedResults = new List<CustomerSiteAuditEntity>();
                switch (e.Id)
                {
                    case 0:
                        // All
                        updatedResults.AddRange(this.searchResults);
                        break;
                    case 1:
                        // Odd
                        foreach (CustomerSiteAuditEntity result in this.searchResults)
                        {
                            int number;
                            if (result.HouseNumber != null && int.TryParse(result.HouseNumber, out number) && number % 2 == 1)
                            {
                                updatedResults.Add(result);
                            }
                        }
                        break;
                    case 2:
                        // Even
                        foreach (CustomerSiteAuditEntity result in this.searchResults)
                        {
                            int number;
                            if (result.HouseNumber != null && int.TryParse(result.HouseNumber, out number) && number % 2 == 0)
                            {
                                updatedResults.Add(result);
                            }
                        }
                        break;
                    default:
                        updatedResults.AddRange(this.searchResults);
                        break;
                }

                UpdateSearchResults(updatedResults);
            }
        }

        private void OnSearchTypeChanged(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            // Only process event if the selection actually changed
            if (selectedSearchType != e.Id)
            {
                var searchTerm = FindViewById<EditText>(Resource.Id.editSearchText);

                // Only clear out the text if it is not the first search type selection, i.e. this is not during initialisation
                if (selectedSearchType != -1)
                {
                    searchTerm.Text = null;
                }

                // ensure the selected criteria is shown, and any unnecessary criteria hidden
                bool requestFocus = true;
                bool showVehicle = false;
                // Each type sets the input type and hint, records its number in selectedSearchType
                // and chooses which of the text box, history spinner and street spinner are
                // visible.
                switch ((CustomerSiteAuditSearchTypeEnum)e.Id)
                {
                    case CustomerSiteAuditSearchTypeEnum.SiteID:
                        searchTerm.InputType = InputTypes.ClassText;
                        searchTerm.Hint = Resources.GetString(Resource.String.search_site_id);
                        selectedSearchType = 0;
                        ToggleSearchControls(true, true, false);
                        break;

                    case CustomerSiteAuditSearchTypeEnum.SiteName:
                        searchTerm.InputType = InputTypes.ClassText;
                        searchTerm.Hint = Resources.GetString(Resource.String.search_site_id);
                        selectedSearchType = 1;
                        // SiteName is the one case that clears focus and hides the keyboard
                        // instead of focusing the text box.
                        requestFocus = false;
                        ToggleSearchControls(true, true, false);
                        break;

                    case CustomerSiteAuditSearchTypeEnum.SiteNumber:
                        searchTerm.InputType = InputTypes.ClassText;
                        searchTerm.Hint = Resources.GetString(Resource.String.search_site_id);
                        selectedSearchType = 2;
                        ToggleSearchControls(true, true, false);
                        break;

                    case CustomerSiteAuditSearchTypeEnum.ByDistanceToCurrentVehicle:
                        // The distance search takes a number, and its hint shows miles or
                        // kilometres according to configuration. It also draws the vehicle and
                        // hides the history spinner.
                        searchTerm.InputType = InputTypes.ClassNumber;
                        if (_IsUnitsDisplayedInImperial)
                        {
                            searchTerm.Hint = Resources.GetString(Resource.String.search_site_distance_hint_mi);
                        }
                        else
                        {
                            searchTerm.Hint = Resources.GetString(Resource.String.search_site_distance_hint_km);
                        }
                        showVehicle = true;

                        selectedSearchType = 3;
                        ToggleSearchControls(true, false, false);
                        break;
                    case CustomerSiteAuditSearchTypeEnum.SiteStreet:
                        searchTerm.InputType = InputTypes.ClassText;
                        searchTerm.Hint = Resources.GetString(Resource.String.search_site_id);
                        selectedSearchType = 4;
                        // A street search shows only the preloaded street spinner.
                        // GetSearchCriteria reads the street from it.
                        ToggleSearchControls(false, false, true);
                        break;
                }

                if (requestFocus)
                {
                    searchTerm.RequestFocus();
                }
                else
                {
                    searchTerm.ClearFocus();
                    HideKeyboard(HideSoftInputFlags.None, null);
                }

                if (showVehicle)
                {
                    RenderVehicle();
                }
                else
                {
                    RemoveVehicleMarker();
                }

                // The controller is told the new type. This is a direct Invoke, so the callback
                // must be assigned before the first type selection is processed.
                OnSelectedSearchTypeChanged.Invoke((CustomerSiteAuditSearchTypeEnum)selectedSearchType);

            }
        }
        /// <summary>
        /// Sets the visibility of the three search inputs, then rebuilds the history spinner for
        /// the type now selected in the type spinner.
        /// </summary>
        private void ToggleSearchControls(bool showFreetext, bool showCachedSearches, bool showPreloadedStreets)
        {
            RunOnUiThread(() =>
            {
                var txtSearch = FindViewById<EditText>(Resource.Id.editSearchText);
                txtSearch.Visibility = showFreetext ? ViewStates.Visible : ViewStates.Gone;

                var spinner = FindViewById<Spinner>(Resource.Id.spinnerHistory);
                spinner.Visibility = showCachedSearches ? ViewStates.Visible : ViewStates.Gone;

                var streetsSpinner = FindViewById<Spinner>(Resource.Id.spinnerStreets);
                streetsSpinner.Visibility = showPreloadedStreets ? ViewStates.Visible : ViewStates.Gone;
            });
            UpdateCachedSearchSpinner();

        }
        /// <summary>
        /// Unwraps the footer wrapper to reach the search adapter, resolves the clicked entity and
        /// raises OpenSiteFromSearchResult. The row is then checked again and scrolled to. A
        /// negative position clears the stored selection.
        /// </summary>
        private void OnSearchResultSelected(object sender, AdapterView.ItemClickEventArgs e)
        {
            if (AdhocCustomerSearchPaneFragment != null && AdhocCustomerSearchPaneFragment.View != null)
            {
                var listview = AdhocCustomerSearchPaneFragment.View.FindViewById<ListView>(Resource.Id.listViewSiteResults);

                if (e.Position < 0)
                {
                    selectedCustomerSiteSearchResult = null;
                }
                else
                {
                    AdhocCustomerSiteSearchListAdapter adapter = null;
                    adapter = listview.Adapter as AdhocCustomerSiteSearchListAdapter;

                    if (adapter == null)
                    {
                        var headerAdapter = listview.Adapter as HeaderViewListAdapter;
                        adapter = headerAdapter.WrappedAdapter as AdhocCustomerSiteSearchListAdapter;
                    }

                    if (adapter != null)
                    {
                        selectedCustomerSiteSearchResult = adapter.GetEntity(e.Position);
                        OpenSiteFromSearchResult?.Invoke(selectedCustomerSiteSearchResult);
                    }
                }

                // Clearing first and then checking the clicked position leaves exactly that row
                // checked in single-choice mode.
                listview.SetItemChecked(-1, true);
                listview.SetItemChecked(e.Position, true);
                listview.SmoothScrollToPosition(e.Position);

                InvalidateOptionsMenu();
            }
        }

        private void ZoomToSelectedSite()
        {
            if (selectedCustomerSiteSearchResult != null)
            {
                // The marker is found by matching CustomerSiteId against the stored selection.
                var marker = siteMarkers.FirstOrDefault(x => x.CustomerSiteId == selectedCustomerSiteSearchResult.CustomerSiteId);
                if (marker != null)
                {
                    RunOnUiThread(() =>
                    {
                        // NA
                    });
                }
            }
        }


        private void RenderSiteMarkers(IList<CustomerSiteAuditEntity> sites)
        {
            // NA
        }

        private void RenderVehicle()
        {
            // NA
        }

        private void RemoveVehicleMarker()
        {
            // NA
        }

        /// <summary>
        /// Each row's action view carries its customer site id as a tag. The site is looked up in
        /// the full results, stored as the selection and offered in a popup menu. The navigate
        /// entry is removed when navigation is disabled.
        /// </summary>
        public void OnClick(View v)
        {
            if (v.Id == Resource.Id.search_item_actions)
            {
                int siteId = (int)v.GetTag(Resource.Id.search_item_actions_customer_site_id);
                var site = searchResults.FirstOrDefault(x => x.CustomerSiteId == siteId);
                if (site != null)
                {
                    selectedCustomerSiteSearchResult = site;
                    var popup = new PopupMenu(this, v);
                    popup.MenuInflater.Inflate(Resource.Menu.menu_customer_site_search_item, popup.Menu);
                    if(!IsNavigationEnabled)
                    {
                        popup.Menu.RemoveItem(Resource.Id.menu_item_navigate);
                    }
                    popup.SetOnMenuItemClickListener(this);
                    popup.Show();
                }
            }
        }

        /// <summary>
        /// Works on the selection stored by OnClick. Details raises OpenSiteFromSearchResult, and
        /// Navigate checks the site's row and then zooms to its marker.
        /// </summary>
        public bool OnMenuItemClick(IMenuItem item)
        {
            if (selectedCustomerSiteSearchResult == null)
            {
                return false;
            }

            switch (item.ItemId)
            {
                case Resource.Id.menu_item_details:
                    OpenSiteFromSearchResult.Invoke(selectedCustomerSiteSearchResult);
                    return true;
                case Resource.Id.menu_item_navigate:
                    if (selectedCustomerSiteSearchResult != null)
                    {
                        SetSelectedCustomerSite(selectedCustomerSiteSearchResult);
                    }
                    ZoomToSelectedSite();
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Any dialog still showing is hidden before a new one replaces it. The new dialog cannot
        /// be cancelled by the user, so CompleteSearchingUI must be called to dismiss it.
        /// </summary>
        public void InitiateSearchingUI()
        {
            RunOnUiThread(() =>
            {
                if (searchProgress != null)
                {
                    searchProgress.Hide();
                }

                searchProgress = new ProgressDialog(this, Resource.Style.SYNOLIOThemeAlert);

                searchProgress.SetTitle(string.Empty);
                searchProgress.SetMessage(Resources.GetString(Resource.String.searching_progress));
                searchProgress.SetCancelable(false);
                searchProgress.Show();
            });
        }

        public void CompleteSearchingUI()
        {
            RunOnUiThread(() =>
            {
                if (searchProgress != null)
                {
                    searchProgress.Dismiss();
                }
            });
        }

        /// <summary>
        /// With navigation disabled, the search pane is shown and the map hidden whatever layout is
        /// requested. Otherwise the enum picks the panes, and an unknown value shows both.
        /// </summary>
        public void SetLayout(CustomerSiteAuditSearchViewLayoutGroupEnum customerSiteAuditSearchViewLayoutGroupEnum)
        {
            RunOnUiThread(() =>
            {
                var mapLayout = FindViewById<LinearLayout>(Resource.Id.mapLayout);
                var searchLayout = FindViewById<LinearLayout>(Resource.Id.adhoc_search_pane);
                var searchText = AdhocCustomerSearchPaneFragment.View.FindViewById<EditText>(Resource.Id.editSearchText);
                HideKeyboard(HideSoftInputFlags.None, null);

                if(!IsNavigationEnabled)
                {
                    if (searchLayout != null)
                    {
                        searchLayout.Visibility = ViewStates.Visible;
                    }

                    if (mapLayout != null)
                    {
                        mapLayout.Visibility = ViewStates.Gone;
                    }

                    return;
                }

                switch (customerSiteAuditSearchViewLayoutGroupEnum)
                {
                    case CustomerSiteAuditSearchViewLayoutGroupEnum.ShowAll:
                        searchLayout.Visibility = ViewStates.Visible;
                        mapLayout.Visibility = ViewStates.Visible;
                        break;
                    case CustomerSiteAuditSearchViewLayoutGroupEnum.ShowMapOnly:
                        searchLayout.Visibility = ViewStates.Gone;
                        mapLayout.Visibility = ViewStates.Visible;
                        break;
                    case CustomerSiteAuditSearchViewLayoutGroupEnum.ShowSearchOnly:
                        searchLayout.Visibility = ViewStates.Visible;
                        mapLayout.Visibility = ViewStates.Gone;
                        break;
                    default:
                        searchLayout.Visibility = ViewStates.Visible;
                        mapLayout.Visibility = ViewStates.Visible;
                        break;
                }

            });
        }

        /// <summary>
        /// Setting the position raises the type spinner's ItemSelected when it changes.
        /// OnSearchTypeChanged then applies the per-type setup and notifies
        /// OnSelectedSearchTypeChanged. The enum value is used as the spinner position.
        /// </summary>
        public void SetSelectedSearchType(CustomerSiteAuditSearchTypeEnum searchType)
        {
            RunOnUiThread(() =>
            {
                var spinType = AdhocCustomerSearchPaneFragment.View.FindViewById<Spinner>(Resource.Id.spinnerTypeSelection);
                spinType.SetSelection((int)searchType);
            });
        }
    }
}
