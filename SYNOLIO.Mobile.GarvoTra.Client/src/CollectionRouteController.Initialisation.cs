/*
 * Connects the collection-route controller to its view and prepares its route state. AttachView
 * subscribes the controller's handlers to the view's events and gives the view the controller's
 * broadcaster. LocationUpdated thins out incoming GPS fixes, updates the shared locationSettings
 * and the two saved baseline coordinates, then refreshes map markers and the navigation path when
 * distance limits are crossed. OnInitialised loads route statistics, adjusts route flags, reads
 * configuration and picks the route actor before refreshing the view. OnUnauthorised runs the
 * close preparation before the base handling.
 */
using SYNOLIO.Location;
using SYNOLIO.Mobile.Entity.Mapping;
using GalaSoft.MvvmLight.Messaging;
using System;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Broadcast;
using SYNOLIO.Mobile.Client.GPS;
using SYNOLIO.Mobile.Client.Request.Location;
using SYNOLIO.Mobile.GarvoTra.Client.UnitOfMeasure;
using SYNOLIO.Mobile.GarvoTra.Client.Collection.Route.Statistics;
using SYNOLIO.Mobile.GarvoTra.Client.Collection.Route.Vehicle;
using SYNOLIO.Mobile.GarvoTra.Client.HardwareIntegration;
using SYNOLIO.Mobile.GarvoTra.Client.HardwareIntegration.Controllers;
using SYNOLIO.Mobile.GarvoTra.Client.Services;
using SYNOLIO.Mobile.GarvoTra.Client.Settings;
using SYNOLIO.Mobile.GarvoTra.Client.View;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.GarvoTra.Entity.LocalPersistence;
using SYNOLIO.Mobile.Entity;
using Autofac;
using SYNOLIO.Mobile.GarvoTra.Client.Collection.Route;

namespace SYNOLIO.Mobile.GarvoTra.Client
{
    public partial class CollectionRouteController : GarvoTraBaseController<ICollectionRouteView>
    {
        /// <summary>
        /// The first group of handlers is subscribed through this.View and the rest through the
        /// viewType argument, so both must refer to the attached view for every handler to fire.
        /// Event subscription with += adds a handler on each call, so attaching the same view twice
        /// registers each handler twice.
        /// </summary>
        public override void AttachView(ICollectionRouteView viewType)
        {
            this.View.PrepareForClose += this.OnPrepareForClose;
            this.View.PauseRoute += this.OnPauseRoute;
            this.View.ShowStartRouteDialog += this.OnShowStartRouteDialog;

            this.View.CompleteRoute += this.OnCompleteRoute;
            this.View.RejectRoute += this.OnRejectRoute;
            this.View.Logout += this.OnLogout;
            this.View.Close += this.OnClose;
            this.View.StartBreak += this.OnStartBreak;
            this.View.ShowRejectRouteGroupReasonSelector += this.OnShowRejectRouteGroupReasonSelector;
            this.View.StartModalDialog += this.OnStartModalDialog;
            this.View.EndModalDialog += this.OnEndModalDialog;
            this.View.AcceptRouteCalloutGroup += this.OnAcceptRouteCalloutGroup;
            this.View.ShowRejectCalloutReasonSelector += this.OnShowRejectCalloutReasonSelector;
            this.View.SaveRouteNotes += this.OnSaveRouteNotes;
            this.View.TestPrinter += this.TestPrinter;
            this.View.RefreshDisposalSiteAction += this.RefreshDisposalSites;
            this.View.RefreshPointsOfInterestAction += this.RefreshPointsOfInterest;
            this.View.SetGeofenceSiteAction += SetGeofenceSites;
            this.View.ShowTruckMovingDialog += this.OnShowTruckMovingDialog;

            viewType.MessageTickerClick += this.OnMessageTickerClick;
            viewType.RefreshMessages += this.OnRefreshMessages;
            viewType.ViewMessages += this.OnViewMessages;
            viewType.HideDisposalSites += this.OnHideDisposalSites;
            viewType.TogglePointsOfInterest += this.OnTogglePointsOfInterest;
            viewType.StartPhotoCapture += this.OnStartPhotoCapture;
            viewType.RequestNavigationJumpListUI += this.OnShowNavigationJumpLists;
            viewType.RequestPOINavigationJumpListUI += this.OnShowPOINavigationJumpLists;
            viewType.EndNavigationJumpListUI += this.OnEndNavigationJumpLists;
            viewType.RequestAdditionalExtraUI += this.OnShowAdditionalExtraUI;
            viewType.EndAdditionalExtraUI += this.OnEndAdditionalExtraUI;
            viewType.UpdateAndSaveUserScreenConfiguration += this.OnUpdateAndSaveUserScreenConfiguration;
            viewType.ShowRouteScreenConfiguration += this.OnShowRouteScreenConfiguration;
            viewType.RequestNavigationToDisposalSite += this.OnRequestNavigationToDisposalSite;
            viewType.RequestNavigationToPointOfInterest += this.OnRequestNavigationToPointOfInterest;
            viewType.StartTurnByTurnNavigation += this.OnStartTurnByTurnNavigation;
            viewType.StartSiteAreaTurnByTurnNavigation += this.OnStartSiteAreaTurnByTurnNavigation;
            viewType.StartPOITurnByTurnNavigation += this.OnStartPOITurnByTurnNavigation;
            viewType.RequestLiftEventViewerController += this.OnRequestLiftEventViewerController;
            viewType.SelectedDisposalSiteChanged += this.OnSelectedDisposalSiteChanged;
            viewType.SelectedPointOfInterestChanged += this.OnSelectedPointOfInterestChanged;
            viewType.ShowUnMatchedLiftEvents += this.OnShowUnMatchedLiftEvents;
            viewType.CreateManualLiftEvent += this.OnCreateManualLiftEvent;
            viewType.CompleteRouteGroup += this.OnCompleteRouteGroup;
            viewType.AskToCompleteRouteGroup += this.OnAskToCompleteRouteGroup;
            viewType.OpenRouteGroup += this.OnOpenRouteGroup;
            viewType.RejectCalloutGroupItems += this.OnRejectCalloutGroupItems;
            viewType.RecordDisposalEvent += this.OnRecordDisposalEvent;
            viewType.RecordGeofenceDisposalEvent += this.OnRecordGeofenceDisposalEvent;
            viewType.RecordRefuelEvent += this.OnRecordRefuelEvent;
            viewType.RecordRoadBlockageEvent += this.OnRecordRoadBlockageEvent;
            viewType.RecordMiscEvent += this.OnRecordMiscEvent;
            viewType.LoadInspectionEvent += this.OnLoadInspectionEvent;
            viewType.WaitingTimeEvent += this.OnWaitingTimeEvent;
            viewType.RecordBreak += this.OnRecordBreak;
            viewType.ShowHistory += this.OnShowHistory;
            viewType.ProximitySettingsChanged += this.OnProximitySettingsChanged;
            viewType.LocationSettingsChanged += this.OnLocationSettingsChanged;
            viewType.TrackingEnabledChanged += this.OnTrackingEnabledChanged;
            viewType.TrackingModeChanged += this.OnTrackingModeChanged;
            viewType.FirstValidItemSelected += this.OnFirstValidItemSelected;
            viewType.CompleteManualLiftsAction += this.OnCompleteManualLifts;
            viewType.AddManualLifts += this.OnAddManualLift;
            viewType.OpenRouteItem += this.OnOpenRouteItem;
            viewType.DeleteManualLiftAction += this.OnDeleteManualLift;
            viewType.EditManualLiftAction += this.OnEditManualLift;
            viewType.ActionButtonSelected += this.OnActionButtonSelected;
            viewType.StartRoute += this.OnStartRoute;
            viewType.ShowContainerPickList += this.OnShowContainerPickList;
            viewType.ManualInteraction += this.OnManualInteraction;
            viewType.Resequence += this.OnResequence;
            viewType.OpenGalleryAction += OpenGallery;
            viewType.ForceSync += this.ForceSync;
            this.View.CheckForPhotoCountAction += OnCheckforPhotoCount;

            // The view receives a reference to the controller's own asyncBroadcaster rather than
            // creating one.
            this.View.AsyncBroadcaster = this.asyncBroadcaster;
            this.View.StartTripAction += this.OnStartTrip;
            // HideCSRNotes is read from the settings service's feature flag once, when the view is
            // attached; a later change to the flag is not seen until the next attach.
            viewType.HideCSRNotes = settingsService.IsFeatureEnabled("1");
            
        }

        /// <summary>
        /// Stores the view's latest selection as given, including null.
        /// </summary>
        private void OnSelectedPointOfInterestChanged(PointOfInterestEntity pointOfInterest)
        {
            SelectedPointOfInterest = pointOfInterest;
        }

        /// <summary>
        /// The modal dialog is started before the list is shown, so the view is already in its
        /// modal state when the list appears.
        /// </summary>
        private void OnShowPOINavigationJumpLists()
        {
            this.View.StartModalDialog();
            this.View.ShowPOINavigationJumpListUI();
        }

        /// <summary>
        /// Only every MapUpdateRatio-th call does real work. For example, with a ratio of 3, calls
        /// 1 and 2 only increment the counter; call 3 matches, updates position and view, and the
        /// counter goes back to 0.
        /// </summary>
        private void LocationUpdated(SYNOLIO.Mobile.Client.Request.Location.Location location)
        {
            // This check runs before the counter is incremented, so calls made while the map is
            // disabled or the ratio is zero or negative are never counted.
            if (!GarvoTraConfigurationCollection.Instance.IsMapFunctionalityEnabledOnRoutes || GarvoTraConfigurationCollection.Instance.MapUpdateRatio <= 0)
                return;

            locationUpdatedCount++;

            // The counter is compared for equality, not with >=. If it ever passes the ratio
            // without being reset, it is never equal again and map refreshes stop. The ratio is
            // read from mobileConfiguration here but from GarvoTraConfigurationCollection above.
            if (mobileConfiguration.MapUpdateRatio != locationUpdatedCount) return;

            // A null fix clears only the bearing. Position, speed and both baselines keep their
            // last values, and the view is still refreshed below.
            if (location == null)
            {
                locationSettings.CurrentBearing = null;
            }
            else
            {
                // A null CurrentPosition means no fix has been stored yet, so the flag forces a
                // marker refresh even though the distance from the new baseline is zero.
                if (locationSettings.CurrentPosition == null)
                {
                    isFirstTimeLocationOn = true;
                }

                locationSettings.CurrentPosition = new GPSCoordinate(location.Latitude, location.Longitude);
                this.View.CurrentLatitude = location.Latitude;
                this.View.CurrentLongitude = location.Longitude;
                locationSettings.CurrentBearing = location.Bearing;
                locationSettings.CurrentSpeed = location.Speed;
                ApplicationManager.Instance.ImageService.Location = locationSettings.CurrentPosition;

                // Both baselines are seeded from the first fix, so later distances are measured
                // from a real point instead of from null.
                if (lastSavedCoordinate == null)
                {
                    lastSavedCoordinate = locationSettings.CurrentPosition;
                }

                if (lastSavedCoordinateForDisposalSiteMarkers == null)
                {
                    lastSavedCoordinateForDisposalSiteMarkers = locationSettings.CurrentPosition;
                }

                // Disposal-site markers refresh after moving more than 2 km from the marker
                // baseline, or on the first fix. Example: with the baseline at A, a fix 1.5 km
                // away does nothing; a fix 2.1 km away refreshes and moves the baseline there, so
                // the next refresh needs a further 2 km from that point.
                if ((GPSMaths.DistanceInKM(lastSavedCoordinateForDisposalSiteMarkers, locationSettings.CurrentPosition) > 2 || isFirstTimeLocationOn))
                {
                    lastSavedCoordinateForDisposalSiteMarkers = locationSettings.CurrentPosition;
                    isFirstTimeLocationOn = false;
                    View.RefreshDisposalSiteMarkers();
                }

                // The navigation path uses its own baseline with a 10 km limit. Because the
                // baseline moves only when the limit is exceeded, many small moves add up until
                // the vehicle is more than 10 km from that point.
                if (GPSMaths.DistanceInKM(lastSavedCoordinate, locationSettings.CurrentPosition) > 10)
                {
                    lastSavedCoordinate = locationSettings.CurrentPosition;
                    this.View.UpdateNavigationRoutePath(lastSavedCoordinate);
                }
            }

            // Runs for null and non-null fixes alike, so a lost fix still pushes the cleared
            // bearing to the view.
            this.View.SetLocationSettings(locationSettings);

            this.View.UpdateVehiclePosition();
            // Resetting only after a processed update means the next ratio-many calls are counted
            // from zero.
            locationUpdatedCount = 0;
        }

        /// <summary>
        /// Close preparation runs before the base unauthorised handling, so the controller's own
        /// cleanup happens first.
        /// </summary>
        protected override void OnUnauthorised()
        {
            OnPrepareForClose();
            base.OnUnauthorised();
        }

        /// <summary>
        /// As an async void override, this returns to its caller at the first await. The actor
        /// choice, tracking flag and view refresh then run later, and the caller cannot observe
        /// exceptions thrown after that point.
        /// </summary>
        protected override async void OnInitialised(object sender, EventArgs e)
        {
            base.OnInitialised(sender, e);

            // Route statistics are loaded only when a route is present.
            if (Route != null)
            {
                // The persister is keyed by the route's RouteId, and its loaded statistics
                // populate a new view model that uses the controller's messenger.
                this.routeStatsHelper = new JsonRouteStatisticPersister(this, Route.RouteId);
                this.CollectionStats = new CollectionStatisticsViewModel(this.MessengerInstance)
                                           .Populate(this.routeStatsHelper.LoadStatistics());
            }

            // When only the top work item is shown, auto-completion and proximity ordering of
            // visits are switched off, and the route is saved so the change persists.
            if (Route != null && Route.ShowTopWorkItemOnly)
            {
                Route.AutoCompleteVisits = false;
                Route.IsProximityOrderedVisits = false;
                SaveRoute();
            }

            vehicleGPSUpdateFrequency = GarvoTraConfigurationCollection.Instance.DeviceLocation_General_UpdateFrequencyInMilliseconds;
            // Values below 200 ms are replaced with 500 ms. For example, a configured 150 or 0
            // becomes 500, while 200 is kept.
            if (vehicleGPSUpdateFrequency < 200)
            {
                vehicleGPSUpdateFrequency =
                    500; //default to half a sec if they failed to configure this correctly. This needs to be the most responsive.
            }

            if (mobileConfiguration.AutoReloadLastKnownRoute)
            {
                SaveDetailsForAutoReloadRoute();
            }

            // defaultUOM is set inside the callback, not from a return value.
            UnitOfMeasureHelper.GetDefaultWeighingUnitOfMeasurement(this,
                deviceUOM => { defaultUOM = deviceUOM; });

            GetWorkItemActionBarButtons();
            // The configuration must be loaded before the actor is chosen, because
            // EnableVehicleChecks comes from it.
            SystemConfiguration = await systemConfigurationProvider.GetConfigurationAsync();
            // The vehicle-checks actor is used only outside helper mode and when checks are
            // enabled. Otherwise the default actor wraps save-and-post-start and
            // save-and-complete. Both actors receive CompleteIncompleteItems.
            routeActor = !IsHelperMode && SystemConfiguration.EnableVehicleChecks
                             ? new VehicleChecksRouteActor(StartVehicleCheck, EndVehicleCheck, CompleteIncompleteItems)
                             : new DefaultRouteActor(() => SaveAndPostStartTime(), () => SaveAndCompleteRoute(), CompleteIncompleteItems);

            isTrackingEnabled = true;
            // The buttons gathered before the await are pushed to the view only now, after the
            // actor has been chosen.
            this.View.SetWorkItemActionBarButtons(WorkItemActionBarButtons);
            this.View.RefreshRoute();

            SetGuidedNavigationLogin();
            GetOutboundBlockedItems();
        }
    }
}
