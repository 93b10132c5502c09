/*
 * Handles the collection route screen's map navigation, route start confirmation, lift markers and
 * screen layout for the activity. Navigation methods clear the previous route, then build a
 * two-point driving route from the current position to a target marker. The route is drawn only
 * when both points are valid, and the map then zooms and shows the target's info window. The start
 * flow goes from AgreeWarningMessage through an optional GPS matching dialog to the start route
 * dialog, then ConfirmStartRoute. SetLayout rebuilds visibility from the stored
 * routeScreenConfiguration, so SetRouteScreenConfiguration must run first. Lift and work item
 * markers are kept in lists that mirror what is on the map.
 */
using Android.Views;
using Android.Widget;
using SYNOLIO.Mobile.Client.Android.Mvvm;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Dialog;
using SYNOLIO.Mobile.GarvoTra.Client.View;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Util;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.GarvoTra.Entity.LocalPersistence;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.Entity.Mapping;
using SYNOLIO.GPSMatching;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Gms.Maps;
using IToastDuration = SYNOLIO.Mobile.Client.IToastDuration;
using IToastType = SYNOLIO.Mobile.Client.IToastType;
using GPSCoordinate = SYNOLIO.Mobile.Entity.Mapping.GPSCoordinate;
using SYNOLIO.Mobile.GarvoTra.Client.Android.MapEntity;
using ApplicationManager = SYNOLIO.Mobile.Client.ApplicationManager;
using SYNOLIO.Mobile.GarvoTra.Client.Collection.Route;
using SYNOLIO.Mobile.GarvoTra.Client.Util;
using SYNOLIO.Mobile.Mapping.Android;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android
{
	using View = global::Android.Views.View;

	public partial class CollectionRouteView : MvvmActionBarActivity<CollectionRouteController>, ICollectionRouteView, 
		Collection.Fragments.NavigationJumpListDialog.INavigationJumpListDialogContext, Fragments.Hardware.IHardwareSummaryFragmentContext, SYNOLIO.Mobile.Client.Android.Widgets.MessageTickerFragment.IMessageTickerFragmentContext, Collection.Fragments.ManualLiftDialog.IManualLiftDialogContext, 
		AdapterView.IOnItemSelectedListener, View.IOnClickListener, IOnMapReadyCallback, Dialog.ConfigureRouteScreenDialog.IConfigureRouteScreen, Dialog.RejectRouteDialog.IRejectRouteDialogContext, Dialog.StartWarningDialog.IAgreeWarningMessageContext,
		Dialog.UnacceptedGroupCalloutsDialog.IUnacceptedGroupCalloutsDialogContext, Dialog.StartRouteDialog.IConfirmStartRouteContext, Dialog.AgreeDialog.IAgreeContext, Collection.Fragments.POINavigationJumpListDialog.IPOINavigationJumpListDialogContext, Dialog.SelectableListDialog.ISelectableListDialogContext, Dialog.SerialNumberDialog.ISerialNumberDialogContext
	{
		public async void NavigateToWorkItem(IWorkItemEntity workItem, bool unselectIfAlreadySelected = true, bool siteAreaSelected = false)
		{
			// Returns silently when there is no Google map, no map helper yet, or the item has no
			// usable coordinates, so nothing below needs those checks.
			if (!IsGoogleMapsEnabled || mapHelper == null || !(workItem as IRouteItemEntity).HasValidCoordinates)
			{
				return;
			}
			try
			{
				GPSCoordinate gpsCoordinate;
				// Jobs and visits keep coordinates in separate entity types, and siteAreaSelected
				// picks the customer site area position instead of the item's own.
				if (workItem is RouteJobEntity job)
				{
					gpsCoordinate = siteAreaSelected
						? new GPSCoordinate(job.CustomerSiteAreaLatitude.Value, job.CustomerSiteAreaLongitude.Value)
						: new GPSCoordinate(job.Latitude.Value, job.Longitude.Value);
				}
				else
				{ 
					gpsCoordinate = siteAreaSelected
						? new GPSCoordinate((workItem as RouteVisitEntity).CustomerSiteAreaLatitude.Value, (workItem as RouteVisitEntity).CustomerSiteAreaLongitude.Value)
						: new GPSCoordinate((workItem as RouteVisitEntity).Latitude.Value, (workItem as RouteVisitEntity).Longitude.Value);
				}
				var routeItemMarker = new Marker(InfoWindowContentsType.RouteItem)
				{
					MapCoordinate = gpsCoordinate,
				};

				// Navigating to the same item (and the same site area choice) a second time acts
				// as a toggle: the route is removed and the remembered id reset. Passing
				// unselectIfAlreadySelected false always redraws instead.
				if (LastNavigatedWorkItemId.Equals(workItem.GetWorkItemId(siteAreaSelected)) && unselectIfAlreadySelected)
				{
					ClearNavigateRoute();

					// In portrait, list refresh is disabled, so that clearing the route does not
					// reload the list.
					if (!IsLandscapeMode)
					{
						IsRefreshListDisabled = true;
					}

					LastNavigatedWorkItemId = default;
					return;
				}

				// The map tab is switched to before the old route is cleared, so the new route is
				// drawn on a visible map.
				await DoOperationOnMapTabClicked();

				ClearNavigateRoute();

				if (routeItemMarker != null)
				{
					LastNavigatedWorkItemId = workItem.GetWorkItemId(siteAreaSelected);

					if (!IsLandscapeMode)
					{
						IsRefreshListDisabled = true;

						await DoOperationOnMapTabClicked();
					}

					navigateRoute = new Route(RouteMode.Driving, RouteMarkerMode.All, MapColor.Blue);

					// The vehicle position is the first waypoint only when the current location is
					// valid. Otherwise the route has just the target and is not drawn.
					if (IsCurrentLocationValid())
					{
						navigateRoute.Waypoints.Add(new RouteItemEntityMapMarker
						{
							Latitude = locationSettings.CurrentPosition.Lat,
							Longitude = locationSettings.CurrentPosition.Lng,
						});
					}

					if (CoordinateHelper.ValidateCoordinate(routeItemMarker.MapCoordinate.Lat, routeItemMarker.MapCoordinate.Lng))
					{
						navigateRoute.Waypoints.Add(routeItemMarker);
					}

					// A route needs both ends. With enableNavigation false, the map only zooms to
					// the vehicle and target, and while tracking is on, the zoom is left to
					// tracking.
					if (navigateRoute.Waypoints.Count >= 2)
					{
						if (enableNavigation)
						{
							mapHelper.AddRoute(navigateRoute);
						}
						if (!trackingEnabled)
							mapHelper.ZoomToMarkers(new List<IMarker> { vehicleMarker, routeItemMarker });
					}
					else if(!trackingEnabled)
					{
						mapHelper.ZoomToMarker(routeItemMarker);
					}

					mapHelper.ShowMarkerInfoWindow(routeItemMarker);

					return;
				}

				ShowToast(Resources.GetString(Resource.String.CollectionRoute_CouldNotGenerateRouteMarkers), IToastDuration.Long, IToastType.Warning);
			}
			catch (System.Exception exception)
			{
				// Failures are broadcast with the method name instead of being thrown, because an
				// async void method has no caller to catch them.
				Broadcast(new NotificationMessage(exception, "NavigateToWorkItem"));
			}
		}

		/// <summary>
		/// Unlike NavigateToWorkItem, there is no toggle and zooming ignores trackingEnabled. The
		/// target comes from markers already on the map, not from the entity's coordinates.
		/// </summary>
		public void NavigateToDisposalSite(DisposalSupplierSiteEntity disposalSiteEntity)
		{
			try
			{
				if (mapHelper == null)
				{
					return;
				}

				ClearNavigateRoute();

				// The lookup casts every marker in disposalSiteMarkers. A marker of another type
				// would throw, and the catch below would broadcast it.
				IMarker marker = disposalSiteMarkers.FirstOrDefault(x => ((DisposalSupplierSiteMapMarker) x).SupplierSiteId == disposalSiteEntity.SupplierSiteId);

				if (marker != null)
				{
					navigateRoute = new Route(RouteMode.Driving, RouteMarkerMode.All, MapColor.Blue);

					if (IsCurrentLocationValid())
					{
						navigateRoute.Waypoints.Add(new RouteItemEntityMapMarker
						{
							Latitude = locationSettings.CurrentPosition.Lat,
							Longitude = locationSettings.CurrentPosition.Lng
						});
					}

					if (marker.MapCoordinate != null && CoordinateHelper.ValidateCoordinate(marker.MapCoordinate.Lat, marker.MapCoordinate.Lng))
					{
						navigateRoute.Waypoints.Add(marker);
					}

					if (navigateRoute.Waypoints.Count >= 2)
					{
						if (enableNavigation)
						{
							mapHelper.AddRoute(navigateRoute);
						}

						mapHelper.ZoomToMarkers(new List<IMarker> {vehicleMarker, marker});
					}
					else
					{
						mapHelper.ZoomToMarker(marker);
					}

					mapHelper.ShowMarker(marker);
					mapHelper.ShowMarkerInfoWindow(marker);
				}
			}
			catch (System.Exception exception)
			{
				Broadcast(new NotificationMessage(exception, "NavigateToDisposalSite"));
			}
		}

		public void NavigateToPointOfInterest(PointOfInterestEntity pointOfInterest)
		{
			try
			{
				if (mapHelper == null)
				{
					return;
				}

				ClearNavigateRoute();

				// When fewer than two waypoints exist, the camera is not moved; the marker is only
				// shown with its info window.
				IMarker marker = pointOfInterestMarkers.FirstOrDefault(x => ((PointOfInterestMapMarker) x).GetId() == pointOfInterest.GetId());

				if (marker != null)
				{
					navigateRoute = new Route(RouteMode.Driving, RouteMarkerMode.All, MapColor.Blue);

					if (IsCurrentLocationValid())
					{
						navigateRoute.Waypoints.Add(new RouteItemEntityMapMarker
						{
							Latitude = locationSettings.CurrentPosition.Lat,
							Longitude = locationSettings.CurrentPosition.Lng
						});
					}

					if (marker.MapCoordinate != null && CoordinateHelper.ValidateCoordinate(marker.MapCoordinate.Lat, marker.MapCoordinate.Lng))
					{
						navigateRoute.Waypoints.Add(marker);
					}

					if (navigateRoute.Waypoints.Count >= 2)
					{
						if (enableNavigation)
						{
							mapHelper.AddRoute(navigateRoute);
						}

						mapHelper.ZoomToMarkers(new List<IMarker> { vehicleMarker, marker });
					}

					mapHelper.ShowMarker(marker);
					mapHelper.ShowMarkerInfoWindow(marker);
				}
			}
			catch (System.Exception exception)
			{
				Broadcast(new NotificationMessage(exception, "NavigateToPointOfInterest"));
			}
		}

		public void RejectRouteConfirmed()
		{
			RejectRoute?.Invoke();
		}

		public void AgreeWarningMessage()
		{
			// With GPS matching off, there is nothing to warn about, so the driver goes straight
			// to the start route dialog.
			if (!Route.GPSMatchingEnabled)
			{
				ShowStartRouteDialog?.Invoke();
				return;
			}
			var message = string.Empty;
			var title = string.Empty;
			// The hard limit is checked before the warning limit. For example, with a limit of
			// 100, a warning limit of 50 and 120 estimated visits, GPS matching is switched off
			// and its circles removed. With 70 visits, only a warning is shown; with 30, no dialog
			// appears.
			if (Route.EstimatedRouteVisitCount >= GarvoTraConfigurationCollection.Instance.MaxQuantityGpsMatch)
			{
				title = Resources.GetString(Resource.String.Gps_Price_Title);
				message = string.Format(Resources.GetString(Resource.String.TurnOffGps), GarvoTraConfigurationCollection.Instance.MaxQuantityGpsMatch, Route.EstimatedRouteVisitCount);
				Route.GPSMatchingEnabled = false;
				this.mapHelper?.RemoveAllCircles();
			}
			else if(Route.EstimatedRouteVisitCount >= GarvoTraConfigurationCollection.Instance.WarnMaxQuantityGpsMatch)
			{
				title = Resources.GetString(Resource.String.Gps_Warning);
				message = string.Format(Resources.GetString(Resource.String.agreeFormat), Route.EstimatedRouteVisitCount);
			}
			else
			{
				ShowStartRouteDialog?.Invoke();
				return;
			}
			// The last argument is true only when matching was just disabled. OnAgree reads the
			// same flag to choose its broadcast text.
			var routesBelowWarningLimitFragment = AgreeDialog.NewInstance(title, message, !Route.GPSMatchingEnabled);

			routesBelowWarningLimitFragment.Show(SupportFragmentManager, "AgreeDialogGpsMatching");
		}

		public void OnAgree()
		{
			Broadcast(new NotificationMessage(!Route.GPSMatchingEnabled ? "Driver confirms to disable GPS Matching" : "Driver confirms GPS Matching performance may be impacted", false));
			ShowStartRouteDialog?.Invoke();
		}

		public void ConfirmStartRoute()
		{
			// The camera preview starts only after the route start is raised, and only if the
			// screen configuration enables the camera.
			StartRoute?.Invoke();

			if (routeScreenConfiguration.CheckBoxCameraEnabled)
			{
				StartCameraPreview();
			}
		}

		public async void GoToCallouts(int routeGroupId)
		{
			// The callout tab is made active first, so the route group opens in that tab.
			await DoOperationOnCalloutTabClicked();

			OpenRouteGroup?.Invoke(routeGroupId);
		}

		public async Task CompleteAnyway(int routeGroupId)
		{
			// The explicit null check matters: with no handler, awaiting a null-conditional invoke
			// would await a null Task and throw.
			if (CompleteRouteGroup != null)
			{
				await CompleteRouteGroup.Invoke(routeGroupId);
			}
		}

		public void OnNothingSelected(AdapterView parent)
		{
		}

		public void OnItemSelected(AdapterView parent, View view, int position, long id)
		{
		}

		private void DoBack()
		{
			// Helper mode logs out, and an active route asks for confirmation through the close
			// dialog. Any other mode closes the activity directly.
			if (IsHelperMode)
			{
				Logout.Invoke();
				return;
			}
			if (ViewModel.CollectionMode == CollectionMode.Route)
			{
				ShowCloseDialog();
				return;
			}

			CloseActivity(true);
		}

		public async Task HideActiveRouteGroup()
		{
			if (RouteGroupHeader != null)
			{
				RouteGroupHeader.Visibility = ViewStates.Gone;
			}

			if (ActiveRouteGroup != null)
			{
				// The selected item's info window is closed only when the driver has not queued
				// the item and the map is ready to find its marker.
				if (ViewModel.SelectedWorkItem is IRouteItemEntity routeItem && !routeItem.QueuedByDriverTimestamp.HasValue && IsMapReady())
				{
					IMarker mapMarker = FindMapMarkerById(ViewModel.SelectedWorkItem.WorkItemId, ViewModel.SelectedWorkItem.WorkItemType, false);

					if (mapMarker != null)
					{
						mapHelper.HideMarkerInfoWindow(mapMarker);
					}
				}

				HideMapMarkerInfoWindow();

				// The view model is updated after the map windows are hidden, and the closest
				// visits toggle is hidden last.
				await ViewModel.HideActiveRouteGroup();

				if (toggleClosestVisitsView != null)
				{
					toggleClosestVisitsView.Visibility = ViewStates.Gone;
				}
			}
		}

		public void ShowConfigureScreenDialog(ConfigurationRouteScreenSetting routeScreenConfiguration)
		{
			// This activity is passed as the dialog's IConfigureRouteScreen context, so the chosen
			// settings come back through this class.
			ConfigureRouteScreenDialog routesBelowWarningLimitFragment = ConfigureRouteScreenDialog.NewInstance(this, routeScreenConfiguration, actionBarNeedsCamera);
			routesBelowWarningLimitFragment.Show(SupportFragmentManager, "ConfigureRouteScreenDialog");
		}

		public void SetRouteScreenConfiguration(ConfigurationRouteScreenSetting configurationRouteScreenSetting)
		{
			// InitCameraContainer, InitMapLayout and ConfirmStartRoute all read this field, so it
			// must be set before SetLayout or a route start.
			this.routeScreenConfiguration = configurationRouteScreenSetting;
		}

		private async void InitCameraContainer()
		{
			cameraLayout = FindViewById<LinearLayout>(Resource.Id.cameraContainerLayout);
			cameraLayout.LayoutParameters.Height = ViewGroup.LayoutParams.MatchParent;
			cameraLayout.LayoutParameters.Width = ViewGroup.LayoutParams.MatchParent;

			// The camera fills the container when the camera is enabled and either its tab was
			// clicked or the map is disabled. For example, with the camera on and the map off, it
			// shows without any click.
			cameraLayout.Visibility = ( routeScreenConfiguration.CheckBoxCameraEnabled && (IsCameraClicked() || !routeScreenConfiguration.CheckBoxMapEnabled)).ToVisibility();

			bool cameraTabInLandscapeMode = IsLandscapeMode && routeScreenConfiguration.CheckBoxCameraEnabled;

			SetComponentVisibility(Resource.Id.buttonCameraSpaceCollectionRoute, cameraTabInLandscapeMode);

			// InitMapLayout runs right after this in SetLayout and sets the same container's
			// visibility again. Because this method's code before its await runs first,
			// InitMapLayout's value is the one that stays.
			mapCameraContainerLayout = FindViewById<LinearLayout>(Resource.Id.mapContainerLayout);
			SetComponentVisibility(mapCameraContainerLayout, cameraTabInLandscapeMode);

			// A camera-enabled screen never stays on the Map tab; the selection moves to Camera.
			if (routeScreenConfiguration.CheckBoxCameraEnabled && ViewModel.SelectedTab == SelectedTab.Map)
			{
				await SetSelectedFilterButton(SelectedTab.Camera);
			}
		}

		public void SetLayout(ConfigurationRouteScreenSetting routeScreenConfiguration)
		{
			RunOnUiThread(() =>
			{
				LogUiEvent();
				// Measuring with zero specs lets the zoom buttons take their natural size, which
				// then sizes the popup window.
				zoomButtonsLayout.Measure(0, 0);
				zoomButtonsPopupWindow = new PopupWindow(zoomButtonsLayout, zoomButtonsLayout.MeasuredWidth, zoomButtonsLayout.MeasuredHeight, true);

				actionLayout = FindViewById<LinearLayout>(Resource.Id.collectionRoute_actionBar);

				// The hardware summary needs all three: hardware services configured in the app,
				// enabled in the screen settings, and an all-in-one route.
				bool isHardwareSummaryVisible = ApplicationManager.Instance.IsHardwareServicesConfigured 
					&& routeScreenConfiguration.CheckBoxHWServicesEnabled && ViewModel.Route.RouteSpecification == RouteSpecification.AllInOneFlow;

				SetComponentVisibility(Resource.Id.fragment_hardwareInfo, isHardwareSummaryVisible);

				SetComponentVisibility(Resource.Id.messageTickerInfo, ViewStates.Gone);

				SetComponentVisibility(Resource.Id.buttonCameraAction, routeScreenConfiguration.CheckBoxCameraEnabled);

				SetComponentVisibility(Resource.Id.buttonMapAction, routeScreenConfiguration.CheckBoxMapEnabled);

				// The camera container is set up before the map layout, which depends on the order
				// noted in InitCameraContainer. The tab style is applied last, once all tab
				// changes are done.
				InitCameraContainer();
				InitMapLayout();

				ShowOrHideSafetySurveyLayout();

				SetTabStyle(ViewModel.SelectedTab);
			});
		}

		private bool IsMapVisible(ConfigurationRouteScreenSetting routeScreenConfiguration)
		{
			// Returns the same condition InitCameraContainer uses for the camera layout: camera
			// enabled and either camera clicked or map disabled.
			return routeScreenConfiguration.CheckBoxCameraEnabled && (IsCameraClicked() || !routeScreenConfiguration.CheckBoxMapEnabled);
		}

		private bool IsCameraTabVisible(ConfigurationRouteScreenSetting routeScreenConfiguration)
		{
			// In landscape, the camera tab needs both map and camera enabled; in portrait, the
			// camera alone is enough. For example, landscape with map off and camera on gives
			// false.
			return IsLandscapeMode
				? routeScreenConfiguration.CheckBoxMapEnabled && routeScreenConfiguration.CheckBoxCameraEnabled
				: routeScreenConfiguration.CheckBoxCameraEnabled;
		}

		private async void InitMapLayout()
		{
			bool mapVisibility = routeScreenConfiguration.CheckBoxMapEnabled;

			// The outer containers stay visible for a camera tab even with the map off. The map
			// view itself, or the guided navigation view, follows only the map flag.
			SetComponentVisibility(Resource.Id.mapContainerLayout, IsCameraTabVisible(routeScreenConfiguration) || mapVisibility);
			SetComponentVisibility(Resource.Id.mapFragmentContainerLayout, IsCameraTabVisible(routeScreenConfiguration) || mapVisibility);

			if (IsGoogleMapsEnabled)
			{
				SupportMapFragment supportMapFragment = (SupportMapFragment)SupportFragmentManager.FindFragmentById(Resource.Id.map);
				supportMapFragment.View.Visibility = mapVisibility.ToVisibility();
			}
			else if (guidedNavigationHelper != null)
			{
				guidedNavigationHelper.SetGuidedNavigationVisibility(mapVisibility.ToVisibility());
			}

			// In landscape, a selected Map tab is replaced by the List tab.
			if (IsLandscapeMode && ViewModel.SelectedTab == SelectedTab.Map)
			{
				SetSelectedFilterButton(SelectedTab.List);
			}

			if (guidedNavigationHelper != null)
			{
				ReloadGuidedNavContainer();
			}
		}

		public void SetFirstActivated(bool isFirstActivated)
		{
			isFirstActivation = isFirstActivated;
		}

		public void SetLifts(List<MappedLift> lifts)
		{
			// The list is replaced, not merged, and all lift markers are rebuilt from it.
			liftEvents = lifts;
			RefreshLiftEventMarkers();
		}

		public void Add(MappedLift lift)
		{
			// ExportReference identifies a lift, so adding a lift that is already known does
			// nothing.
			MappedLift liftEvent = liftEvents.FirstOrDefault(x => x.ExportReference == lift.ExportReference);
			if (liftEvent == null)
			{
				liftEvents.Add(lift);
				// With a Google map ready, only the new marker is added, on the UI thread. With
				// guided navigation, all lift markers are refreshed instead.
				if (IsMapReady())
				{
					var marker = new LiftEventMapMarker(lift);
					liftEventMarkers.Add(marker);
					RunOnUiThread(() =>
					{
						LogUiEvent();
						mapHelper.AddMarker(marker);
					});
				}
				else if (guidedNavigationHelper != null)
				{
					RefreshLiftEventMarkers();
				}
			}
		}

		/// <summary>
		/// The marker is removed from the map and from liftEventMarkers.
		/// </summary>
		public void Remove(MappedLift lift)
		{
			MappedLift liftEvent = liftEvents.FirstOrDefault(x => x.ExportReference == lift.ExportReference);
			if (liftEvent != null)
			{
				liftEvents.Remove(liftEvent);
				if (IsMapReady())
				{
					// The marker is taken out of the list at once, but it is removed from the map
					// later on the UI thread. A lift with no marker in the list is skipped there.
					IMarker marker = liftEventMarkers.FirstOrDefault(x => ((LiftEventMapMarker)x).ExportReference == lift.ExportReference);
					liftEventMarkers.Remove(marker);
					RunOnUiThread(() =>
					{
						if (marker != null)
						{
							mapHelper.RemoveMarker(marker);
						}
					});
				}
				else if (guidedNavigationHelper != null)
				{
					RefreshLiftEventMarkers();
				}
			}
		}

		public void OnMapReady(GoogleMap googleMap)
		{
			if (IsGoogleMapsEnabled)
			{
				this.googleMap = googleMap;
				// The map helper exists only after this callback; until then the navigation
				// methods return early because mapHelper is null.
				mapHelper = new MapHelper(googleMap, this, GarvoTraConfigurationCollection.Instance.MapDirectionsKey, GarvoTraConfigurationCollection.Instance.CollectionRoutePathBetweenMapsPointsEnabled)
				{
					IsMyLocationButtonEnabled = false,
					IsBuildingsEnabled = false,
					IsIndoorEnabled = false,
					IsMapToolbarEnabled = false
				};

				mapHelper.MarkerClick += OnMarkerClick;
				// MapLoaded is subscribed only when the helper's connection check passes.
				// Otherwise the "client not available" text is hidden.
				if (mapHelper.IsConnectionAlive())
				{
					mapHelper.MapLoaded += OnMapLoaded;
				}
				else
				{
					FindViewById<TextView>(Resource.Id.CollectionRoute_map_clientNotAvailable).Visibility = ViewStates.Gone;
				}
			}
		}

		public void RefreshMapMarkersForMapWorkItems()
		{
			// The lock covers the readiness check and the UI post. The marker rebuild itself runs
			// inside the lock only when Android's RunOnUiThread runs it at once, which it does
			// when called on the UI thread.
			lock (refreshMapMarkersLock)
			{
				if (!IsMapReady() || googleMap == null)
				{
					return;
				}

				RunOnUiThread(() =>
				{
					try
					{
						LogUiEvent();

						ClearMarkers();

						routeItemMarkers.Clear();
						routeItemCircles.Clear();

						foreach (IRouteItemEntity item in ViewModel.MapWorkItems.Where(x => x != null && x.HasValidCoordinates))
						{
							AddMarkerForItem(item);
						}

						// Items with valid customer site area coordinates get a second marker, so
						// one item can have two on the map.
						foreach (IRouteItemEntity item in ViewModel.MapWorkItems.Where(x => x != null && x.HasValidCustomerSiteAreaCoordinates))
						{
							AddCustomerSiteMarker(item);
						}

						// suppressMapZoom skips the zoom for one refresh only, because it is reset
						// after every pass.
						if (!suppressMapZoom)
						{
							mapHelper.ZoomToMarkers(routeItemMarkers, false);
						}
						suppressMapZoom = false;
					}
					catch (Java.Lang.IllegalStateException)
					{
						// An IllegalStateException from the map is only logged, so the refresh is
						// dropped without notifying anyone.
						LogUiEvent();
					}
					catch (System.Exception e)
					{
						Broadcast(new NotificationMessage(e, nameof(RefreshMapMarkersForMapWorkItems)));
					}
				});
			}
		}
	}
}
