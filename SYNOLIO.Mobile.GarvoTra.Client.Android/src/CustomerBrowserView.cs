/*
 * Lets the user search customer sites and shows the results two ways: as a checkable list in a
 * sliding search pane, and as markers on a Google map, together with the vehicle position and a
 * proximity circle around it. A presenter drives the screen through the view interface. It assigns
 * the Action properties and pushes results and vehicle location through the Set methods, which
 * post their work to the UI thread. The getters and setters read spinner and text state from the
 * search pane fragment's view; until that view exists they return defaults or do nothing. Data
 * pushed before the map is ready is kept in fields and drawn once MapHelper raises MapLoaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Gms.Maps;
using Android.OS;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using SYNOLIO.GPSMatching;
using SYNOLIO.Location;
using SYNOLIO.Mobile.GarvoTra.Client.Android.MapEntity;
using SYNOLIO.Mobile.GarvoTra.Client.View;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Android;
using SYNOLIO.Mobile.Client.Android.Widgets;
using SYNOLIO.Mobile.Client.GPS;
using SYNOLIO.Mobile.Entity;
using SYNOLIO.Mobile.Entity.Mapping;
using SYNOLIO.Mobile.Mapping.Android;
using AndroidX.Activity;
using AndroidX.Core.Content;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android
{
	using Translations = Resource.String;
	using Geography = SYNOLIO.Location.Geography.Geography;
	using GPSMaths = SYNOLIO.Mobile.Client.GPS.GPSMaths;

	public class CustomerBrowserView : MobileActivity, ICustomerSiteLocationBrowserView, TextView.IOnEditorActionListener, AdapterView.IOnItemSelectedListener, IOnMapReadyCallback
	{
		/// <summary>
		/// True from the map request in OnCreateActivity until the map loads or the connection
		/// check fails. While it is true, back and Up show a toast instead of closing the view.
		/// </summary>
		private bool isMapLoading;

		private MapFragment mapFrag;

		private MapHelper _mapHelper;

		private SearchPaneFragment _searchPaneFragment;

		/// <summary>
		/// Holds the last list given to SetMapSearchResults. It lets markers be rebuilt after the
		/// map loads, and lets a marker click be traced back to its entity by CustomerSiteId.
		/// </summary>
		private IList<CustomerSiteLocationEntity> _searchResults;

		private SYNOLIO.Mobile.Entity.Mapping.Circle _vehicleCircle;

		private SYNOLIO.Mobile.Entity.Mapping.Marker _vehicleMarker;

		/// <summary>
		/// A null value means there is no vehicle, and RenderVehicle then removes the vehicle
		/// marker and circle.
		/// </summary>
		private GPSCoordinate _vehiclePosition;

		/// <summary>
		/// Distance spinner positions index straight into this list, so its order sets both the
		/// spinner order and the values GetSearchProximity returns. For example, position 3 gives
		/// 20, read in whichever unit the units spinner shows. A new list is built on every access.
		/// </summary>
		private IList<int> _distances => new List<int> { 1, 5, 10, 20, 50, 100, 200, 500, 1000 };

		/// <summary>
		/// Position 0 is metric and position 1 is imperial; GetDisplayUnitsInImperial and
		/// SetDisplayUnitsInImperial both depend on this order.
		/// </summary>
		private IList<string> _distanceUnits => new List<string> { "km", "miles" };

		/// <summary>
		/// Lets OnCreateActivity find the existing search pane fragment again when the activity is
		/// recreated from a saved bundle.
		/// </summary>
		private readonly string _searchPaneFragmentTag = "searchPane";

		/// <summary>
		/// When we first receive a non-null vehicle location, we must center the map on the vehicle.
		/// </summary>
		private bool _firstVehicleLocation = true;

		/// <summary>
		/// Site markers currently added to the map; only RenderSiteMarkers adds to it and only
		/// ClearSiteMarkers empties it.
		/// </summary>
		private readonly IList<CustomerSiteLocationMapMarker> _siteMarkers = new List<CustomerSiteLocationMapMarker>();

		public Action Cancel { get; set; }

		public Action Refresh { get; set; }

		public Action Search { get; set; }

		public Action SubmitSelection { get; set; }

		public Action ToggleUnitsInImperial { get; set; }

		/// <summary>
		/// Returns false when the search pane view has not been inflated yet.
		/// </summary>
		public bool GetDisplayUnitsInImperial()
		{
			var retVal = false;

			if (_searchPaneFragment != null && _searchPaneFragment.View != null)
			{
				var spnrDistanceUnits = _searchPaneFragment.View.FindViewById<Spinner>(Resource.Id.distanceUnit);

				retVal = spnrDistanceUnits.SelectedItemPosition == 1;
			}

			return retVal;
		}

		public string GetSearchCriteria()
		{
			var retVal = "";

			if (_searchPaneFragment != null && _searchPaneFragment.View != null)
			{
				retVal = _searchPaneFragment.View.FindViewById<EditText>(Resource.Id.editSearch).Text;
			}

			return retVal;
		}

		/// <summary>
		/// Returns 0 without a pane view; otherwise the spinner position is looked up in
		/// _distances.
		/// </summary>
		public double GetSearchProximity()
		{
			var retVal = 0.0;

			if (_searchPaneFragment != null && _searchPaneFragment.View != null)
			{
				var spnrDistance = _searchPaneFragment.View.FindViewById<Spinner>(Resource.Id.distance);

				retVal = _distances[spnrDistance.SelectedItemPosition];
			}

			return retVal;
		}

		/// <summary>
		/// Returns null when there is no pane view or when the selected entity is not a
		/// CustomerSiteLocationEntity.
		/// </summary>
		public CustomerSiteLocationEntity GetSelectedCustomerSite()
		{
			if (_searchPaneFragment != null && _searchPaneFragment.View != null)
			{
				var listSearchResult = _searchPaneFragment.View.FindViewById<CheckableEntityListView>(Resource.Id.searchResults);
				var selected = listSearchResult.SelectedEntity;

				return selected as CustomerSiteLocationEntity;
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Has no effect here; the map is requested in OnCreateActivity and configured in
		/// OnMapReady.
		/// </summary>
		public void InitialiseMap(string hostUrl, int initialZoom, string defaultCentre, int debuggingPort) { }

		/// <summary>
		/// Handles back in this order: first close the pane if it is open and slideable, otherwise
		/// block closing while the map loads, otherwise invoke Cancel.
		/// </summary>
		private void DoBack()
		{
			var slidePane = FindViewById<RestrictedTouchSlidingPane>(Resource.Id.panel);
			// It only makes sense to close the search pane when it's already open and the pane can slide.
			if (slidePane != null && slidePane.IsOpen && slidePane.IsSlideable)
			{
				slidePane.ClosePane();
			}
			else
			{
				if (isMapLoading)
				{
					ShowToast(Resources.GetString(Translations.Application_MapLoading), IToastDuration.Long, IToastType.Info);
				}
				else
				{
					CloseView();
				}
			}
		}

		/// <summary>
		/// Only the keyboard's Search action is handled. The keyboard is hidden before Search runs,
		/// and returning true consumes the event. Any other action returns false and falls through
		/// to default handling.
		/// </summary>
		public bool OnEditorAction(TextView v, ImeAction actionId, KeyEvent e)
		{
			var retVal = false;

			// Give us the search kb button.
			if (actionId == ImeAction.Search)
			{
				var imm = (InputMethodManager)GetSystemService(InputMethodService);
				imm.HideSoftInputFromWindow(v.WindowToken, HideSoftInputFlags.NotAlways);

				Search?.Invoke();

				retVal = true;
			}

			return retVal;
		}

		/// <summary>
		/// Only the distance and unit spinners trigger a search, and only when the search text is
		/// not empty.
		/// </summary>
		public void OnItemSelected(AdapterView parent, global::Android.Views.View view, int position, long id)
		{
			if (view != null && parent != null)
			{
				// Re-run the search when the proximity or units change.
				if (parent.Id == Resource.Id.distance || parent.Id == Resource.Id.distanceUnit)
				{
					var criteria = GetSearchCriteria();

					if (!string.IsNullOrEmpty(criteria))
					{
						Search?.Invoke();
					}
				}
			}
		}

		public void OnNothingSelected(AdapterView parent)
		{
		}

		/// <summary>
		/// Up (Home) in group 0 follows the same map-loading guard as DoBack, but it never closes
		/// the pane first.
		/// </summary>
		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			switch (item.GroupId)
			{
				case 0:
					switch (item.ItemId)
					{
						case global::Android.Resource.Id.Home:
							if (isMapLoading)
							{
								ShowToast(Resources.GetString(Translations.Application_MapLoading), IToastDuration.Long, IToastType.Info);
							}
							else
							{
								CloseView();
							}
							return true;
						default:
							return base.OnOptionsItemSelected(item);
					}
				default:
					return base.OnOptionsItemSelected(item);
			}
		}

		public void SetDisplayUnitsInImperial(bool displayUnitsInImperial)
		{
			if (_searchPaneFragment != null && _searchPaneFragment.View != null)
			{
				var spnrDistanceUnits = _searchPaneFragment.View.FindViewById<Spinner>(Resource.Id.distanceUnit);

				spnrDistanceUnits.SetSelection(displayUnitsInImperial ? 1 : 0);
			}
		}

		/// <summary>
		/// Null input leaves the list unchanged. The distance suffix is read from the units spinner
		/// when this method is called, so rows are not reformatted if the units change later.
		/// </summary>
		public void SetListSearchResults(IList<CustomerSiteLocationEntity> listSearchResults)
		{
			RunOnUiThread(() =>
			{
				// Results could be no results.
				if (listSearchResults != null && listSearchResults.Count >= 0)
				{
					if (_searchPaneFragment != null && _searchPaneFragment.View != null)
					{
						var searchListView = _searchPaneFragment.View.FindViewById<CheckableEntityListView>(Resource.Id.searchResults);

						// Each row shows SiteNameDistance and AddressAsOneLine. The format string
						// becomes, for example, "{0} mi." in imperial mode.
						searchListView.SetItems(
							this,
							listSearchResults.ToArray(),
							nameof(CustomerSiteLocationEntity.SiteNameDistance),
							nameof(CustomerSiteLocationEntity.AddressAsOneLine),
							"{0} " + GetAbbreviatedDistanceUnits(),
							null,
							true);
					}
				}
			});
		}

		/// <summary>
		/// If the map is not ready yet, RenderSiteMarkers does nothing; the stored results are
		/// drawn later by OnMapLoaded.
		/// </summary>
		public void SetMapSearchResults(IList<CustomerSiteLocationEntity> mapSearchResults)
		{
			RunOnUiThread(() =>
			{
				_searchResults = mapSearchResults;
				
				RenderSiteMarkers();	// Clears markers and creates new ones.
			});
		}

		/// <summary>
		/// The Position is converted to the GPSCoordinate type that the map and distance code use.
		/// </summary>
		public void SetMapVehicleLocation(SYNOLIO.Location.Geography.Position vehicleLocation)
		{
			RunOnUiThread(() =>
			{
				// Do that stupid conversion.
				if (vehicleLocation != null)
				{
					_vehiclePosition = new GPSCoordinate(vehicleLocation.Latitude, vehicleLocation.Longitude);
				}
				else
				{
					_vehiclePosition = null;
				}

				RenderVehicle();
			});
		}

		public void SetSearchCriteria(string criteria)
		{
			if (_searchPaneFragment != null && _searchPaneFragment.View != null)
			{
				var edtSearch = _searchPaneFragment.View.FindViewById<EditText>(Resource.Id.editSearch);

				edtSearch.Text = criteria;
			}
		}

		public void SetSearchProximity(double proximity)
		{
			if (_searchPaneFragment != null && _searchPaneFragment.View != null)
			{
				var spnrDistance = _searchPaneFragment.View.FindViewById<Spinner>(Resource.Id.distance);

				// The cast truncates before the lookup. For example, 20.0 selects position 3,
				// while 15 is not in the list, so the selection stays as it was.
				var index = _distances.IndexOf((int)proximity);
				if (index >= 0)
				{
					spnrDistance.SetSelection(index);
				}
			}
		}

		/// <summary>
		/// A null site, or a site the list does not contain, leaves the checked item unchanged.
		/// </summary>
		public void SetSelectedCustomerSite(CustomerSiteLocationEntity selectedSite)
		{
			if (_searchPaneFragment != null && _searchPaneFragment.View != null)
			{
				var searchList = _searchPaneFragment.View.FindViewById<CheckableEntityListView>(Resource.Id.searchResults);

				if (selectedSite != null)
				{
					var position = searchList.GetPositionOf(selectedSite);

					if (position != null)
					{
						searchList.SetItemChecked((int)position, true);

						searchList.SmoothScrollToPosition((int)position);
					}
				}
			}
		}

		public void SetSubmitLabel(string submitButtonLabel)
		{
			if (_searchPaneFragment != null && _searchPaneFragment.View != null)
			{
				var btnSelect = _searchPaneFragment.View.FindViewById<Button>(Resource.Id.buttonSelect);

				btnSelect.Text = submitButtonLabel;
			}
		}

		/// <summary>
		/// The content view must be set before the map fragment can be found. The search pane is
		/// created only on a fresh start; after recreation the existing one is found by tag.
		/// CreateView is hooked up so the pane's widgets get wired once its view is inflated.
		/// Without a panel in the layout there is no search pane, and every getter returns its
		/// default.
		/// </summary>
		protected override void OnCreateActivity(Bundle bundle)
		{
			base.OnCreateActivity(bundle);

			SetContentView(Resource.Layout.CustomerBrowser);

			Title = Resources.GetString(Resource.String.CustomerBrowser_Title);

			mapFrag = (MapFragment)FragmentManager.FindFragmentById(Resource.Id.customerBrowserMapFrag);
			mapFrag.GetMapAsync(this);
			isMapLoading = true;

			SupportActionBar.SetDisplayHomeAsUpEnabled(true);

			var slidePane = FindViewById<RestrictedTouchSlidingPane>(Resource.Id.panel);

			if (slidePane != null)
			{
				slidePane.ParallaxDistance = 200;
				slidePane.SetShadowResourceLeft(Resource.Drawable.abc_cab_background_top_material);
				slidePane.SliderFadeColor = ContextCompat.GetColor(this, Resource.Color.panelFadeBlack);

				// Retain state.
				if (bundle == null)
				{
					// Create the search pane.
					_searchPaneFragment = new SearchPaneFragment();
					// Commit is asynchronous, so the pane's view, and with it
					// OnSearchPaneViewCreated, comes after this method returns.
					FragmentManager.BeginTransaction()
						.Add(Resource.Id.panelContent, _searchPaneFragment, _searchPaneFragmentTag)
						.Commit();
				}
				else
				{
					// Attach the existing search pane.
					_searchPaneFragment = FragmentManager.FindFragmentByTag<SearchPaneFragment>(_searchPaneFragmentTag);
				}

				if (_searchPaneFragment != null)
				{
					_searchPaneFragment.CreateView += OnSearchPaneViewCreated;
				}
			}

			// Sends system back presses through DoBack.
			OnBackPressedDispatcher.AddCallback(this, new BackPressedCallback(DoBack, true));
		}

		protected override void UpdateStatus(string message)
		{
			// Do nothing. This is overridden from the base class.
		}

		protected override void OnDestroy()
		{
			DisposeView();

			base.OnDestroy();
		}

		/// <summary>
		/// Releases the map fragment and the helper when the activity is destroyed.
		/// </summary>
		private void DisposeView()
		{
			mapFrag?.Dispose();
			_mapHelper?.Dispose();

			GC.Collect();
		}

		private void CloseView()
		{
			Cancel?.Invoke();
		}

		/// <summary>
		/// Markers are removed from the map only when it is ready, but the list is cleared in every
		/// case.
		/// </summary>
		private void ClearSiteMarkers()
		{
			if (_mapHelper != null && _mapHelper.IsMapReady)
			{
				foreach (var siteMarker in _siteMarkers)
				{
					_mapHelper.RemoveMarker(siteMarker);
				}
			}

			_siteMarkers.Clear();
		}

		/// <summary>
		/// Returns the abbreviated distance units for the current settings.
		/// </summary>
		private string GetAbbreviatedDistanceUnits()
		{
			// The result matches the units spinner and is used as the distance suffix in result
			// rows.
			var retVal = "km";

			if (GetDisplayUnitsInImperial())
			{
				retVal = "mi.";
			}

			return retVal;
		}

		/// <summary>
		/// Redraws whatever vehicle position and search results arrived before the map finished
		/// loading.
		/// </summary>
		private  void OnMapLoaded()
		{
			RunOnUiThread(() =>
			{
				RenderVehicle();

				RenderSiteMarkers();
			});

			isMapLoading = false;
		}

		/// <summary>
		/// MapLoaded is subscribed only when the connection is alive. Otherwise the loading flag is
		/// cleared at once so back and Up can close the view, and nothing is drawn until a later
		/// Set call after the map is ready.
		/// </summary>
		public void OnMapReady(GoogleMap map)
		{
			_mapHelper = new MapHelper(map, this, GarvoTraConfigurationCollection.Instance.MapDirectionsKey, false);

			_mapHelper.MarkerClick += OnMarkerClick;

			_mapHelper.IsMyLocationButtonEnabled = false;
			_mapHelper.IsMapToolbarEnabled = GarvoTraConfigurationCollection.Instance.EnableNavigation;

			if (_mapHelper.IsConnectionAlive())
			{
				_mapHelper.MapLoaded += OnMapLoaded;
			}
			else
			{
				isMapLoading = false;
			}
		}

		/// <summary>
		/// Finds the site marker by reference, then the entity by CustomerSiteId, then checks and
		/// shows that row. A click on the vehicle marker matches no site marker and does nothing.
		/// </summary>
		private void OnMarkerClick(object sender, IMarker marker)
		{
			if (_searchPaneFragment != null && _searchPaneFragment.View != null)
			{
				CustomerSiteLocationMapMarker siteMarker = _siteMarkers.FirstOrDefault(x => (object)x == marker);

				if (siteMarker != null)
				{
					var site = _searchResults.FirstOrDefault(x => x.CustomerSiteId == siteMarker.CustomerSiteId);

					if (site != null)
					{
						var searchList = _searchPaneFragment.View.FindViewById<CheckableEntityListView>(Resource.Id.searchResults);
						var position = searchList.GetPositionOf(site);

						if (position != null)
						{
							searchList.SetItemChecked((int)position, true);

							searchList.SetSelection((int)position);
						}
					}
				}
			}
		}

		/// <summary>
		/// Runs each time the pane's view is inflated. The activity acts as listener for both
		/// spinners and for the search box.
		/// </summary>
		private void OnSearchPaneViewCreated(global::Android.Views.View view)
		{
			// Set up proximity and units spinners.
			{
				// Spinner labels come from _distances, so each spinner position maps directly to
				// its value.
				var stringArray = _distances.Select(x => x.ToString()).ToArray();
				var distanceAdapter = new ArrayAdapter<string>(this, global::Android.Resource.Layout.SimpleSpinnerItem, stringArray);
				distanceAdapter.SetDropDownViewResource(global::Android.Resource.Layout.SimpleSpinnerDropDownItem);

				var spnrDistance = view.FindViewById<Spinner>(Resource.Id.distance);
				spnrDistance.Adapter = distanceAdapter;
				spnrDistance.OnItemSelectedListener = this;
			}
			{
				var stringArray = _distanceUnits.ToArray();
				var distanceUnitAdapter = new ArrayAdapter<string>(this, global::Android.Resource.Layout.SimpleSpinnerItem, stringArray);
				distanceUnitAdapter.SetDropDownViewResource(global::Android.Resource.Layout.SimpleSpinnerDropDownItem);

				var spnrDistanceUnits = view.FindViewById<Spinner>(Resource.Id.distanceUnit);
				spnrDistanceUnits.Adapter = distanceUnitAdapter;
				spnrDistanceUnits.OnItemSelectedListener = this;
			}
			{
				var searchList = view.FindViewById<ListView>(Resource.Id.searchResults);
				searchList.ChoiceMode = ChoiceMode.Single;
				searchList.ItemClick += OnSearchResultSelected;

				var btnSelect = view.FindViewById<Button>(Resource.Id.buttonSelect);
				// The presenter can read the chosen site through GetSelectedCustomerSite.
				btnSelect.Click += (sender, e) => { SubmitSelection?.Invoke(); };
			}
			{
				var edtSearch = view.FindViewById<EditText>(Resource.Id.editSearch);
				edtSearch.SetOnEditorActionListener(this);
			}

			// Open the search pane.
			var slidePane = FindViewById<RestrictedTouchSlidingPane>(Resource.Id.panel);

			if (slidePane != null)
			{
				slidePane.OpenPane();
			}
		}

		/// <summary>
		/// Zooms to the matching marker and opens its info window. Sites with invalid coordinates
		/// have no marker, so nothing happens for them.
		/// </summary>
		private void OnSearchResultSelected(object sender, AdapterView.ItemClickEventArgs e)
		{
			if (_searchPaneFragment != null && _searchPaneFragment.View != null)
			{
				if (_mapHelper != null && _mapHelper.IsMapReady)
				{
					var searchResults = _searchPaneFragment.View.FindViewById<CheckableEntityListView>(Resource.Id.searchResults);
					var selected = searchResults.SelectedEntity as CustomerSiteLocationEntity;
					var marker = _siteMarkers.FirstOrDefault(x => x.CustomerSiteId == selected.CustomerSiteId);

					if (marker != null)
					{
						RunOnUiThread(() =>
						{
							_mapHelper.ZoomToMarker(marker, true);
							_mapHelper.ShowMarkerInfoWindow(marker); 
						});
					}
				}
			}
		}

		/// <summary>
		/// Renders the site markers on the map.
		/// </summary>
		private void RenderSiteMarkers()
		{
			// Does nothing before the map is ready; _searchResults stays stored for OnMapLoaded.
			if (_mapHelper != null && _mapHelper.IsMapReady)
			{
				// Clear out any existing markers.
				ClearSiteMarkers();

				if (_searchResults != null)
				{
					foreach (var site in _searchResults)
					{
						// A site that fails coordinate validation gets no marker but still appears
						// in the list.
						if (CoordinateHelper.ValidateCoordinate(site.Latitude, site.Longitude))
						{
							var marker = new CustomerSiteLocationMapMarker(site);

							_siteMarkers.Add(marker);

							_mapHelper.AddMarker(marker);
						}
					}
				}

				if (_siteMarkers.Count > 0)
				{
					// Only zoom if there actually are markers to zoom to.
					_mapHelper.ZoomToAllMarkers(true);
				}
			}
		}

		/// <summary>
		/// The marker and circle are created once and then updated in place. They are removed and
		/// set to null when the position becomes null, so they are created again for the next
		/// position.
		/// </summary>
		private void RenderVehicle()
		{
			if (_mapHelper != null && _mapHelper.IsMapReady)
			{
				// If no position, no vehicle.
				if (_vehiclePosition == null)
				{
					if (_vehicleMarker != null)
					{
						_mapHelper.RemoveMarker(_vehicleMarker);
						_vehicleMarker = null;
					}

					if (_vehicleCircle != null)
					{
						_mapHelper.RemoveCircle(_vehicleCircle);
						_vehicleCircle = null;
					}
				}
				else
				{
					if (_vehicleMarker == null)
					{
						// Will render 1st time.
						_vehicleMarker = new SYNOLIO.Mobile.Entity.Mapping.Marker(InfoWindowContentsType.InfoOnly);
						_vehicleMarker.MarkerOptions = new MarkerOptions
						{
							Color = MapColor.Blue,
							Icon = MarkerIcon.FromBus,
							IconType = MarkerIconType.Custom
						};
					}

					if (_vehicleCircle == null)
					{
						_vehicleCircle = new SYNOLIO.Mobile.Entity.Mapping.Circle
						{
							FillColor = MapColor.Red,
							Opacity = 0.5f,
							StrokeColor = MapColor.Red,
							StrokeWidth = 3.0f
						};
					}

					_vehicleMarker.MapCoordinate = new GPSCoordinate(_vehiclePosition.Lat, _vehiclePosition.Lng);
					_mapHelper.UpdateMarker(_vehicleMarker);

					// Good grief, all these conversions...
					double circleRadiusInMeters = (GetDisplayUnitsInImperial() ? Geography.ConvertMilesToKilometers(GetSearchProximity()) * 1000.0 : GetSearchProximity() * 1000.0);
					double? currentCircleCenterChangeInKM = null;

					if (_vehicleCircle.Position != null && _vehiclePosition != null)
					{
						currentCircleCenterChangeInKM = GPSMaths.DistanceInKM(_vehicleCircle.Position, _vehiclePosition);
					}

					// The circle is moved only if it has no center yet, if the vehicle moved more
					// than 0.005 km (5 m), or if the radius changed. A shift of 3 m therefore
					// leaves the circle as it is.
					if (
						// The circle has no center yet
						!currentCircleCenterChangeInKM.HasValue ||

						// or the center of the circle has moved
						currentCircleCenterChangeInKM > 0.005 ||

						// or the radius has changed
						_vehicleCircle.Radius != circleRadiusInMeters)
					{
						_vehicleCircle.Position = new GPSCoordinate(_vehiclePosition.Lat, _vehiclePosition.Lng);
						_vehicleCircle.Radius = circleRadiusInMeters;
						_mapHelper.UpdateCircle(_vehicleCircle);
					}

					// Only the first non-null position centers the map. The flag is never reset,
					// so later positions, even after a null, do not recenter it.
					if (_firstVehicleLocation)
					{
						_firstVehicleLocation = false;

						// Center on the vehicle.
						_mapHelper.ZoomToMarker(_vehicleMarker, true);
					}
				}
			}
		}

		/// <summary>
		/// The search pane.
		/// </summary>
		public class SearchPaneFragment : global::Android.App.Fragment
		{
			/// <summary>
			/// Invoked with the freshly inflated view before it is returned, so the activity wires
			/// its widgets before the view is attached.
			/// </summary>
			public Action<global::Android.Views.View> CreateView;

			public Action<global::Android.Views.View> Resume;

			[Obsolete]
			public override global::Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
			{
				base.OnCreateView(inflater, container, savedInstanceState);

				// attachToRoot is false because the fragment manager attaches the returned view
				// itself.
				var view = inflater.Inflate(Resource.Layout.SearchPane, container, false);

				CreateView?.Invoke(view);

				return view;
			}

			[Obsolete]
			public override void OnResume()
			{
				base.OnResume();

				Resume?.Invoke(View);
			}
		}
	}
}
