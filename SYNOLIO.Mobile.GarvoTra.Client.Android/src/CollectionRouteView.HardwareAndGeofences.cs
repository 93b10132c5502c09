/*
 * Holds the route screen's handling of the hardware summary panel, manual lifts, geofences, camera
 * and map teardown, and switching between the home and pending tabs. Hardware statistics and
 * status arrive through the view interface and are passed to the UI thread with RunOnUiThread
 * before they reach the summary fragment. Lift statistics are first cached in fields and then
 * applied by a shared helper. The screen configuration is rebuilt from checkbox flags and saved,
 * and it starts the camera preview when the camera is selected. DisposeView detaches event
 * handlers and releases either the map objects or the guided navigation while holding mappingLock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Gms.Maps;
using Android.Views;
using Android.Widget;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Collection.Fragments;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Fragments.Hardware;
using SYNOLIO.Mobile.GarvoTra.Client.Collection.Route;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.GarvoTra.Entity.LocalPersistence;
using SYNOLIO.Mobile.GarvoTra.Client.View;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Android.Mvvm;
using SYNOLIO.Mobile.Client.Broadcast.Entity;
using SYNOLIO.Mobile.Entity;
using GarvoTra.Client.Android;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android
{
	public partial class CollectionRouteView : MvvmActionBarActivity<CollectionRouteController>,
		ICollectionRouteView,
		global::Android.Views.View.IOnClickListener,
		IOnMapReadyCallback,
		global::SYNOLIO.Mobile.Client.Android.Widgets.MessageTickerFragment.IMessageTickerFragmentContext,
		AdapterView.IOnItemSelectedListener,
		Collection.Fragments.NavigationJumpListDialog.INavigationJumpListDialogContext,
		IHardwareSummaryFragmentContext,
		ManualLiftDialog.IManualLiftDialogContext,
		Dialog.ConfigureRouteScreenDialog.IConfigureRouteScreen,
		Dialog.RejectRouteDialog.IRejectRouteDialogContext,
		Dialog.StartWarningDialog.IAgreeWarningMessageContext,
		Dialog.UnacceptedGroupCalloutsDialog.IUnacceptedGroupCalloutsDialogContext,
		Dialog.StartRouteDialog.IConfirmStartRouteContext,
		Dialog.AgreeDialog.IAgreeContext,
		Collection.Fragments.POINavigationJumpListDialog.IPOINavigationJumpListDialogContext,
		Dialog.SelectableListDialog.ISelectableListDialogContext,
		Dialog.SerialNumberDialog.ISerialNumberDialogContext
	{
		/// <summary>
		/// Replaces the whole routeScreenConfiguration object instead of changing its flags. This
		/// method only starts the camera preview, so clearing the camera flag does not stop a
		/// preview that is already running.
		/// </summary>
		public void UpdateAndSaveScreenConfiguration(bool checkBoxMap, bool checkBoxHWServices, bool checkBoxCamera, bool saveSettings)
		{
			routeScreenConfiguration = new ConfigurationRouteScreenSetting
			{
				CheckBoxMapEnabled = checkBoxMap,
				CheckBoxHWServicesEnabled = checkBoxHWServices,
				CheckBoxCameraEnabled = checkBoxCamera
			};

			UpdateAndSaveUserScreenConfiguration(routeScreenConfiguration, saveSettings);

			if (routeScreenConfiguration.CheckBoxCameraEnabled)
			{
				StartCameraPreview();
			}
		}

		private void DisposeView()
		{
			// Handlers are removed before Dispose so that the feed raises no further events into
			// this view.
			if (_feedPreviewView != null)
			{
				_feedPreviewView.FeedDisconnected -= OnFeedDisconnected;
				_feedPreviewView.FeedPlaying -= OnFeedPlaying;
				_feedPreviewView.Dispose();
			}

			// killMapping is set, and the map objects are released, while holding the same lock
			// that guards them.
			lock (mappingLock)
			{
				if (IsGoogleMapsEnabled)
				{
					killMapping = true;
					// The map fragment and helper are released only when the route map feature is
					// also enabled in the configuration; otherwise they are left as they are.
					if (GarvoTraConfigurationCollection.Instance.IsMapFunctionalityEnabledOnRoutes)
					{
						mapFrag?.Dispose();

						if (mapHelper != null)
						{
							mapHelper.MarkerClick -= OnMarkerClick;
							mapHelper.MapLoaded -= OnMapLoaded;
							mapHelper.Dispose();
							mapHelper = null;
						}
					}
				}
				else if (guidedNavigationHelper != null)
				{
					guidedNavigationHelper.EndGuidedNavigation();
					guidedNavigationHelper = null;
				}

				// A full collection runs after every teardown, whichever branch was taken.
				GC.Collect();
			}
		}

		public void UpdateHardwareSummaryViewer(HardwareLiftEventStatisticSummary liftEventStatisticSummary,
			VehicleStatistics vehicleStats, string weightUOM)
		{
			// Statistics are applied only while the fragment is attached and not stopped. If
			// either check fails, the update is dropped and nothing is cached.
			if (hardwareSummaryFragment != null && hardwareSummaryFragment.IsAdded
			                                    && !hardwareSummaryFragment.IsStopped)
			{
				// When the vehicle weight is zero, the caller's summary object is changed to show
				// no lifts. For example, a summary of 12 lifts with weight 0 is displayed as 0
				// lifts.
				if (vehicleStats.CumulativeWeight == 0)
				{
					liftEventStatisticSummary.TotalLiftEvents = 0;
				}

				// The fields are assigned on the UI thread, so UpdateHardwareSummaryViewerFragment
				// reads them together as one set.
				RunOnUiThread(() =>
				{
					LogUiEvent();
					this.liftEventStatisticSummary = liftEventStatisticSummary;
					this.vehicleStats = vehicleStats;
					defaultUOM = weightUOM;
					UpdateHardwareSummaryViewerFragment();
				});
			}
		}

		/// <summary>
		/// Stopping only sets a flag. The connection and hardware status updates below check only
		/// for null, so they still reach the fragment.
		/// </summary>
		public void StopHardwareSummaryViewer()
		{
			if (hardwareSummaryFragment != null)
			{
				hardwareSummaryFragment.IsStopped = true;
			}
		}

		private void UpdateHardwareSummaryViewerFragment()
		{
			// Does nothing until UpdateHardwareSummaryViewer has cached both statistics objects at
			// least once.
			if (liftEventStatisticSummary != null && vehicleStats != null && hardwareSummaryFragment != null)
			{
				hardwareSummaryFragment.SetStatistics(liftEventStatisticSummary, vehicleStats, defaultUOM);
			}
		}

		public void UpdateHardwareServicesConnectionStatus(HardwareServicesConnectionStatus hwsConnectionStatus)
		{
			if (hardwareSummaryFragment != null)
			{
				RunOnUiThread(() =>
				{
					LogUiEvent();
					hardwareSummaryFragment
						.SetHardwareServicesConnectionStatus(hwsConnectionStatus);
				});
			}
		}

		public void UpdateHardwareServicesHardwareStatus(HardwareStatusEventEntity hardwareStatus)
		{
			if (hardwareSummaryFragment != null)
			{
				RunOnUiThread(() =>
				{
					LogUiEvent();
					hardwareSummaryFragment
						.SetHardwareServicesHardwareStatus(hardwareStatus);
				});
			}
		}

		public void ShowManualLiftDialog(RouteVisitEntity routeVisit, string defaultUOM)
		{
			// The route's completion and confirmation rules are passed to the dialog, together
			// with the weight unit.
			ManualLiftDialog dialog = ManualLiftDialog.NewInstance(this, routeVisit,
				Route.AllowRouteVisitCompletionWithNoLifts, Route.ForceWeightsOnRouteCompletion,
				Route.ForceQuantityConfirmation, defaultUOM);
			dialog.Show(SupportFragmentManager, "MANUAL_LIFTS");
		}

		public void GetLiftEventsByRouteVisit(int routeVisitId, Action<IList<LiftEventEntity>> callback = null)
		{
			IList<LiftEventEntity> matchedLiftEvents = new List<LiftEventEntity>();

			Broadcast(new GetAllEntitiesMessage<LiftEventEntity>(true, (liftEvents) =>
			{
				// Keeps lifts for this visit that are not yet accepted, oldest first. A null list
				// becomes an empty one, so the callback always gets a list once the broadcast
				// replies.
				matchedLiftEvents = liftEvents
					?.Where(le => le.RouteVisitId == routeVisitId && !le.IsAccepted)
					.OrderBy(le => le.CollectionTimeStamp).ToList() ?? new List<LiftEventEntity>();

				callback?.Invoke(matchedLiftEvents);
			}));
		}

		public void CreateManualLifts(int noOfLifts, decimal weight, Action callback)
		{
			// Lifts are added to the currently selected work item, so a work item must be selected
			// before this call.
			AddManualLifts(noOfLifts, ViewModel.SelectedWorkItem.WorkItemId, weight, callback);
		}
		public void CancelManualLiftUI()
		{
			EndModalDialog.Invoke();
		}
		public void SetWorkItemActionBarButtons(IList<WorkItemActionBarButtonEntity> workItemActionBarButtons)
		{
			WorkItemActionBarButtons = workItemActionBarButtons;
		}
		public void RefreshGeofenceData()
		{
			// Clamps the limit to the range 1 to 100. A configured 0 or 250 gives 100, and a
			// configured 40 gives 40.
			int maximumGeoFence = GarvoTraConfigurationCollection.Instance.MaxGeofenceAllowed <= 0 ||
			                      GarvoTraConfigurationCollection.Instance.MaxGeofenceAllowed > 100
				? 100
				: GarvoTraConfigurationCollection.Instance.MaxGeofenceAllowed;
			// If there are 1 to maximumGeoFence entries, they are registered. More entries than
			// that show a toast and register nothing. Null or empty metadata sends a notification
			// instead.
			if (GeofenceEventMetadata?.Count > 0 && GeofenceEventMetadata?.Count <= maximumGeoFence)
			{
				geofenceEventTracker.RefreshGeofenceData(GeofenceEventMetadata);
			}
			else if (GeofenceEventMetadata?.Count > 0 && GeofenceEventMetadata?.Count > maximumGeoFence)
			{
				ShowToast(Resources.GetString(Resource.String.GeoFenceLimitExceededCallout),
					IToastDuration.SHORT,
					IToastType.INFO);
			}
			else
			{
				((IBroadcaster)ApplicationManager.Instance).Broadcast(new NotificationMessage(
					Resources.GetString(Resource.String.GeoFenceNotEnableCallout),
					true,
					null));
			}
		}
		/// <summary>
		/// The tracker is cleared only when there is geofence metadata.
		/// </summary>
		public void RemoveGeofences()
		{
			if (GeofenceEventMetadata?.Count > 0)
			{
				geofenceEventTracker.ClearGeofence();
			}
		}
		public async Task OnPendingTabClicked()
		{
			// AnimateClick gates the whole handler; when it returns false, the tab does not
			// change.
			if (AnimateClick(FilterPendingLayout))
			{
				HideMapContainerIfPortrait();
				await SetSelectedFilterButton(SelectedTab.PENDING);

				// The capture button is enabled here when a work item is selected or the first one
				// will be selected; this method never disables it.
				if (ViewModel.SelectedWorkItem != null || SelectFirstWorkItem)
				{
					if (cameraContainer != null)
					{
						cameraCaptureButton.Enabled = true;
					}
				}
			}
		}

		public async void OnHomeTabClicked()
		{
			if (AnimateClick(HomeTabLayout))
			{
				portraitListLayout.Visibility = ViewStates.Visible;
				subLayout.Visibility = ViewStates.Visible;
				// Goes to the pending tab when nothing is selected or list refresh is allowed.
				// Otherwise a selected callout that is not yet accepted opens the callout tab, and
				// any other item goes to the pending tab.
				if (ViewModel.SelectedWorkItem == null || !IsRefreshListDisabled)
				{
					await OnPendingTabClicked();
				}
				else if (ViewModel.SelectedWorkItem != null)
				{
					IRouteItemEntity workItem = ViewModel.SelectedWorkItem as IRouteItemEntity;
					if (workItem.IsCallout && !workItem.IsCalloutAccepted)
					{
						await DoOperationOnCalloutTabClicked();
					}
					else
					{
						await OnPendingTabClicked();
					}
				}

				portraitCameraLayout.Visibility = ViewStates.Gone;
				cameraLayout.Visibility = ViewStates.Gone;

				// Refresh stays disabled for another 5 seconds. During that time a home click with
				// a selected item still follows the callout routing.
				if (IsRefreshListDisabled)
				{
					await Task.Delay(5000);
					IsRefreshListDisabled = false;
				}
			}
		}

		private void PostInitialize()
		{
			RunOnUiThread(() =>
			{
				// Launch preview if route is started and video camera is selected.
				if (routeScreenConfiguration.CheckBoxCameraEnabled)
				{
					// The preview starts only for a route that has already started, and then only
					// in landscape mode or after the camera tab was clicked.
					if (Route.StartRouteTime.HasValue)
					{
						if (IsLandscapeMode || IsCameraClicked())
						{
							StartCameraPreview();
						}
					}
				}
			});
		}

		private void LoadCameraLayout()
		{
			cameraContainer = FindViewById<FrameLayout>(Resource.Id.CollectionRouteView_CameraStatus_CameraContainer);
			// The capture and switch buttons are looked up and wired only when the layout has a
			// camera container. The views below are looked up regardless and may be null in
			// layouts that lack them.
			if (cameraContainer != null)
			{
				cameraCaptureButton =
					FindViewById<ImageView>(Resource.Id.CollectionRouteView_View_RelativeLayout_CameraCaptureButton);
				cameraSwitchButton =
					FindViewById<ImageView>(Resource.Id.CollectionRouteView_View_RelativeLayout_CameraSwitchButton);

				cameraCaptureButton.Click += (sender, e) =>
				{
					if (AnimateClick(cameraCaptureButton))
						OnCapture(sender, e);
				};
				cameraSwitchButton.Click += (sender, e) =>
				{
					if (AnimateClick(cameraSwitchButton))
						OnSwitchCamera(sender, e);
				};
			}

			reconnectContainer = FindViewById<LinearLayout>(Resource.Id.CamraStatusLayout);
			reconnectMessage = FindViewById<TextView>(Resource.Id.CollectionRouteView_View_RelativeLayout_ReconnectMessage);

			mapCameraContainerLayout = FindViewById<LinearLayout>(Resource.Id.CollectionRouteView_MapCameraContainer);

			routeLoadedLayout =
				FindViewById<LinearLayout>(Resource.Id.CollectionRouteView_RouteContentLayoutContainer);
		}
	}
}
