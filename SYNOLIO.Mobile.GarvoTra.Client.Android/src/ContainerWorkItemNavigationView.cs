/*
 * Activity that shows a Google map with the route job's customer site, each of its container work
 * items and the vehicle's position. SetRouteJob and SetSelectedItem must be called before markers
 * are drawn. Markers are drawn once the map has loaded: OnMapLoaded draws them, opens the selected
 * item's info window, queues a zoom to fit all markers and then clears isMapLoading. System back
 * and Home are refused while the map loads. OnDestroy sets killMapping so that later UI-thread
 * callbacks skip map updates through IsMapReady.
 */
using SYNOLIO.GPSMatching;
using SYNOLIO.Mobile.GarvoTra.Client.Android.MapEntity;
using SYNOLIO.Mobile.GarvoTra.Client.Settings;
using SYNOLIO.Mobile.GarvoTra.Client.View;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Android;
using SYNOLIO.Mobile.Entity;
using SYNOLIO.Mobile.Entity.Mapping;
using SYNOLIO.Mobile.Mapping.Android;
using Android.App;
using Android.Content.PM;
using Android.Gms.Maps;
using Android.OS;
using Android.Views;
using Android.Widget;
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Runtime;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android
{
	/// <summary>
	/// Handling orientation and screen-size changes in the activity means rotating does not
	/// recreate it or reload the map.
	/// </summary>
	[Activity(Label = "ContainerWorkItemNavigationView", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
	public class ContainerWorkItemNavigationView : MobileActivity, IContainerWorkItemNavigationView, IOnMapReadyCallback
	{
		private MapFragment mapFragment;
		private MapHelper mapHelper;
		/// <summary>
		/// Holds only container work markers; the customer site and vehicle markers are never added
		/// here.
		/// </summary>
		private readonly IList<IMarker> markers = new List<IMarker>();
		/// <summary>
		/// A single vehicle marker instance is restyled and moved on each location update.
		/// </summary>
		private readonly IMarker vehicleMarker = new Marker(InfoWindowContentsType.Default);
		private bool isMapLoading;
		private bool killMapping = false;
		private RouteJobEntity routeJob;
		private ContainerWorkEntity selectedItem;
		private LocationSettings currentLocation;

		protected override void OnCreateActivity(Bundle bundle)
		{
			base.OnCreateActivity(bundle);

			SupportActionBar.SetDisplayHomeAsUpEnabled(true);
			SetContentView(Resource.Layout.ContainerWorkItemNavigationViewLayout);

			Title = Resources.GetString(Resource.String.NavigateToCustomerSite_Header_Text);

			mapFragment = (MapFragment)FragmentManager.FindFragmentById(Resource.Id.ContainerWorkItemNavigation_MapFragment);
			mapFragment.GetMapAsync(this);
			isMapLoading = true;


			// The on-screen back button closes at once, without the loading check in DoBack.
			ImageButton BackNav = FindViewById<ImageButton>(Resource.Id.ContainerWorkItemNavigation_Back);
			BackNav.Click += (s, e) =>
			{
				Close();
			};

			// System back goes through DoBack, which refuses to close while the map is loading.
			OnBackPressedDispatcher.AddCallback(this, new BackPressedCallback(DoBack, true));
		}

		protected override void OnDestroy()
		{
			// Set first so that queued UI-thread callbacks see the map as not ready.
			killMapping = true;

			mapFragment?.Dispose();
			mapHelper?.Dispose();

			GC.Collect();

			base.OnDestroy();
		}

		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			switch (item.ItemId)
			{
				case global::Android.Resource.Id.Home:
					// OnBackPressed is dispatched to the callback registered above, so Home also
					// ends up in DoBack.
					OnBackPressed();
					break;
				default:
					return base.OnOptionsItemSelected(item);
			}

			return base.OnOptionsItemSelected(item);
		}

		private void DoBack()
		{
			if (isMapLoading)
			{
				ShowToast(Resources.GetString(Resource.String.NavigateToConstructionSite_MapIsLoading), IToastDuration.Medium, IToastType.Error);
				return;
			}

			Close();
		}

		protected override void UpdateStatus(string message)
		{
			TextView stateTextView = FindViewById<TextView>(Resource.Id.ContainerWorkItemNavigation_StateValue);
			stateTextView.Text = message;
		}

		public void OnMapReady(GoogleMap map)
		{
			mapHelper = new MapHelper(map, this, GarvoTraConfigurationCollection.Instance.MapDirectionsKey, true)
			{
				IsMyLocationButtonEnabled = false,
				IsMapToolbarEnabled = false,
			};
			mapHelper.SetEnabledStatusOnGesturesAndControls(true);

			// Without a live connection the MapLoaded handler is never attached, so this path
			// draws no markers; clearing the flag lets back close the view.
			if (mapHelper.IsConnectionAlive())
			{
				mapHelper.MapLoaded += OnMapLoaded;
			}
			else
			{
				isMapLoading = false;
			}
		}

		public void SetSelectedItem(ContainerWorkEntity selectedItem)
		{
			this.selectedItem = selectedItem;
		}

		public void SetRouteJob(RouteJobEntity routeJob)
		{
			this.routeJob = routeJob;
		}

		public void RefreshMarkers()
		{
			RunOnUiThread(() =>
			{
				AddMarkerForCustomerSite();
				// The selected item is matched by ContainerWorkId and drawn fully opaque; every
				// other item is drawn at alpha 0.5.
				foreach (ContainerWorkEntity containerWorkEntity in routeJob.ContainerWorkItems)
				{
					if (containerWorkEntity.ContainerWorkId.Equals(selectedItem.ContainerWorkId))
					{
						AddMarkerForContainerWorkItem(containerWorkEntity, true);
					}
					else
					{
						AddMarkerForContainerWorkItem(containerWorkEntity, false);
					}
				}
			});
		}

		/// <summary>
		/// The location is stored even if it is invalid; RefreshVehicleMarker moves the marker only
		/// for a valid position.
		/// </summary>
		public void RefreshCurrentLocation(LocationSettings location)
		{
			currentLocation = location;

			RefreshVehicleMarker();
		}

		private void OnMapLoaded()
		{
			RefreshMarkers();
			RefreshVehicleMarker();

			// Matches the marker ID format; for ContainerWorkId 42 that is
			// "ContainerWorkEntityMapMarker_42". The cast holds because only
			// AddMarkerForContainerWorkItem adds to markers.
			IMarker marker = markers.FirstOrDefault(m => ((ContainerWorkEntityMapMarker)m).MarkerId == $"{nameof(ContainerWorkEntityMapMarker)}_{selectedItem.ContainerWorkId}");
			if (marker != null)
			{
				mapHelper.ShowMarkerInfoWindow(marker);
			}

			RunOnUiThread(() =>
			{
				mapHelper.ZoomToAllMarkers(false);
			});
			// Cleared once the zoom is queued on the UI thread, not after it runs.
			isMapLoading = false;
		}

		private void RefreshVehicleMarker()
		{
			if (IsCurrentLocationValid())
			{
				vehicleMarker.MarkerOptions.Color = MapColor.Orange;
				vehicleMarker.MarkerOptions.IconType = MarkerIconType.Type_1;
				vehicleMarker.MarkerOptions.Icon = MarkerIcon.Truck;
				vehicleMarker.MapCoordinate = currentLocation.CurrentPosition;

				RunOnUiThread(() =>
				{
					// Readiness is checked again inside the UI-thread callback, because the
					// activity may be destroyed before it runs.
					if (IsMapReady())
					{
						mapHelper.UpdateMarker(vehicleMarker);
					}
				});
			}
		}

		private void AddMarkerForCustomerSite()
		{
			if (routeJob.HasValidCoordinates && IsMapReady())
			{
				RouteItemEntityMapMarker customerSiteMarker = new RouteItemEntityMapMarker(routeJob, false);

				mapHelper.AddMarker(customerSiteMarker);
			}
		}

		private void AddMarkerForContainerWorkItem(ContainerWorkEntity containerWorkEntity, bool isCurrentlySelected = false)
		{
			if (IsMapReady() && containerWorkEntity.HasValidCoordinates)
			{
				ContainerWorkEntityMapMarker roadLocateContainerWorkMarker = new ContainerWorkEntityMapMarker(containerWorkEntity);
				if (!isCurrentlySelected)
				{
					roadLocateContainerWorkMarker.MarkerOptions.Alpha = 0.5f;
				}

				mapHelper.AddMarker(roadLocateContainerWorkMarker);
				markers.Add(roadLocateContainerWorkMarker);
			}
		}

		private bool IsMapReady()
		{
			// False before OnMapReady, while the helper reports the map as not ready, and for good
			// after OnDestroy.
			return mapHelper != null && mapHelper.IsMapReady && killMapping == false;
		}


		private bool IsCurrentLocationValid()
		{
			// A null location, a null position or coordinates rejected by CoordinateHelper all
			// count as invalid.
			return currentLocation?.CurrentPosition != null && CoordinateHelper.ValidateCoordinate(currentLocation.CurrentPosition.Lat, currentLocation.CurrentPosition.Lng);
		}
	}
}
