/*
 * Drives the route screen's view-side behaviour. It pushes property and collection changes to the
 * UI thread, rebuilds the map marker list, keeps a per-user screen layout in
 * routeScreenConfiguration, stores camera photos against route visits and jobs, and starts
 * navigation. Nearly every side effect goes out through this.Broadcast as a message object, and
 * results come back through callbacks passed with that message. routeScreenConfiguration is shared
 * by the load, update and dialog methods, and its storage access is done under screenConfigLock.
 * LoadConfigurationRouteScreenSetting fills that object in place, while
 * OnUpdateAndSaveUserScreenConfiguration replaces it with a new one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Entity;
using SYNOLIO.Mobile.Entity.Mapping;
using SYNOLIO.GPSMatching;
using SYNOLIO.Mobile.GarvoTra.Client;
using SYNOLIO.Mobile.GarvoTra.Client.Collection.Route;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.GarvoTra.Entity.LocalPersistence;
using SYNOLIO.Mobile.GarvoTra.Client.Events;
using SYNOLIO.Mobile.GarvoTra.Client.View;
using SYNOLIO.Mobile.Client.Broadcast.Controller;
using SYNOLIO.Mobile.Client.Broadcast.Entity;
using SYNOLIO.Mobile.Client.Broadcast.IO;
using SYNOLIO.Mobile.Client.Broadcast.Map;
using SYNOLIO.Mobile.Client.Controller;
using SYNOLIO.Mobile.Client.IO;
using SYNOLIO.Mobile.Client.Request.Map;
using SYNOLIO.Mobile.Client.Sync;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.GarvoTra.Client.Resources;

namespace SYNOLIO.Mobile.GarvoTra.Client
{
    public partial class CollectionRouteController : GarvoTraBaseController<ICollectionRouteView>
    {
        /// <summary>
        /// Lets code on any thread raise a change notification; the call to the base
        /// RaisePropertyChanged is handed to uiDispatcher so bound view handlers run on the UI
        /// thread.
        /// </summary>
        public void RaisePropertyChangedUiThread(string propertyName)
        {
            this.uiDispatcher.CheckBeginInvokeOnUI(() => base.RaisePropertyChanged(propertyName));
        }

        /// <summary>
        /// Replaces the whole contents of PresentedWorkItems through the UI dispatcher, so the
        /// bound list is reset on the UI thread like the other view-facing changes in this file.
        /// </summary>
        public void ResetPresentedWorkItems(IEnumerable<IWorkItemEntity> workItems)
        {
            this.uiDispatcher.CheckBeginInvokeOnUI(() => this.PresentedWorkItems.Reset(workItems));
        }

        /// <summary>
        /// Rebuilds MapWorkItems from WorkItems, keeping only route items with valid coordinates
        /// and optionally only one route group. Passing null shows every located item on the route.
        /// </summary>
        private void RefreshMapWorkItems(RouteGroupEntity routeGroupEntity)
        {
            // Fetch all map markers in the route that have valid GPS coordinates. A pre-condition is that the app
            // has complete work item route visit and route job items downloaded, including GPS coordinates.
            IEnumerable<IRouteItemEntity> itemsWithGps = this.WorkItems.OfType<IRouteItemEntity>().Where(p => p.HasValidCoordinates);

            // If a particular route group is selected, filter the items in the route group only as the available map markers
            if (routeGroupEntity != null)
            {
                // The query is lazy, so both filters run only when AddRange enumerates it below.
                // Example: located items in groups 3, 3 and 7 with group 3 selected leave two
                // markers.
                itemsWithGps = itemsWithGps.Where(p => p.RouteGroupId == routeGroupEntity.RouteGroupId);
            }

            // Clearing and refilling the same list instance, then raising the notification by
            // name, keeps anything holding the MapWorkItems reference looking at the current
            // markers.
            this.MapWorkItems.Clear();
            this.MapWorkItems.AddRange(itemsWithGps);
            base.RaisePropertyChanged(nameof(this.MapWorkItems));
        }

        /// <summary>
        /// Returns the first work item whose id and type both match, cast with as. A match that is
        /// not a T therefore gives null, just like no match. Comparing the type as well tells a
        /// visit and a job with the same number apart.
        /// </summary>
        public T FindRouteItemById<T>(int? routeItemId, WorkItemType workItemType) where T : class
        {
            return this.WorkItems.FirstOrDefault(x => x.WorkItemId.Equals(routeItemId) && x.WorkItemType.Equals(workItemType)) as T;
        }

        private void ShowAdditionalChargeUI(IRouteItemEntity routeItem)
        {
            // The route item is passed to AdditionalExtrasController in the parameter dictionary
            // under the RouteItem key.
            var additionalExtrasControllerParams = new Dictionary<string, object>();
            additionalExtrasControllerParams.Add(RouteItem, routeItem);
            this.Broadcast(new ShowControllerMessage(this, typeof(AdditionalExtrasController), additionalExtrasControllerParams, silenceUI: false));
        }

        private void OnAppDataRefreshed(object sender, EventArgs e)
        {
            // Reloads the route by its current RouteId. If the lookup returns null, the old Route
            // object and its data are kept, so a missing record does not blank the screen.
            this.Broadcast(new GetEntityByIdMessage<CollectionRouteEntity>(this.Route.RouteId, false, delegate (CollectionRouteEntity Route)
            {
                if (Route != null)
                {
                    this.Route = Route;
                    this.RefreshRouteData();
                }
            }));

            // Runs whatever the route lookup returns, so the blocked count is refreshed on every
            // data refresh.
            GetOutboundBlockedItems();
        }

        private void GetOutboundBlockedItems()
        {
            // Every entity in the outbound queue is counted as blocked. The count is written
            // through uiDispatcher, like the other view-facing state here.
            this.Broadcast(new GetAllEntitiesMessage(EntityQueue.Outbound, false, delegate (IList<IMobileEntity> errorEntities)
            {
                uiDispatcher.CheckBeginInvokeOnUI(() => this.CollectionStats.BlockedItems = errorEntities.Count);
            }));
        }

        public override void OnHWServicesConnectionStatusUpdated(object sender, HardwareServicesConnectionStatus status)
        {
            // Hardware services status changes are passed straight to the view; no state is kept
            // here.
            View.UpdateHardwareServicesConnectionStatus(status);
        }

        public override void OnHWServicesHardwareStatusUpdated(object sender, HardwareStatusEventEntity status)
        {
            View.UpdateHardwareServicesHardwareStatus(status);
        }

        #region Route Screen

        private void OnUpdateAndSaveUserScreenConfiguration(GarvoTra.Entity.LocalPersistence.ConfigurationRouteScreenSetting screenConfiguration, bool saveSettings)
        {
            // Copies only the three checkbox flags into a fresh object, so later edits to
            // routeScreenConfiguration do not alter the caller's screenConfiguration instance.
            routeScreenConfiguration = new GarvoTra.Entity.LocalPersistence.ConfigurationRouteScreenSetting()
            {
                CheckBoxCameraEnabled = screenConfiguration.CheckBoxCameraEnabled,
                CheckBoxMapEnabled = screenConfiguration.CheckBoxMapEnabled,
                CheckBoxHWServicesEnabled = screenConfiguration.CheckBoxHWServicesEnabled,
            };

            try
            {
                if (saveSettings)
                {
                    // screenConfigLock is also taken by LoadConfigurationRouteScreenSetting, so
                    // the load and save broadcasts of the two methods do not interleave.
                    lock (screenConfigLock)
                    {
                        //Don't update locally stored saved map config setting when in landscape.
                        if (!this.View.IsLandscapeMode)
                        {
                            // The storage key is the logged-in username followed by
                            // _ConfigurationRouteScreenSetting, so each user has separate
                            // settings. In portrait, this callback copies the stored map flag into
                            // the object that is about to be serialised.
                            this.Broadcast(new LoadDataMessage(applicationManager.LoggedInUsername + "_ConfigurationRouteScreenSetting",
                               loadedData =>
                               {
                                   if (loadedData != null)
                                   {
                                       GarvoTra.Entity.LocalPersistence.ConfigurationRouteScreenSetting savedLastRouteScreenConfiguration = JsonConvert.DeserializeObject<GarvoTra.Entity.LocalPersistence.ConfigurationRouteScreenSetting>(loadedData);
                                       routeScreenConfiguration.CheckBoxMapEnabled = savedLastRouteScreenConfiguration.CheckBoxMapEnabled;
                                   }
                               })
                            );
                        }

                        // The whole configuration is stored as JSON under the same per-user key
                        // that LoadConfigurationRouteScreenSetting reads.
                        string savedData = JsonConvert.SerializeObject(routeScreenConfiguration);
                        this.Broadcast(new SaveDataMessage(applicationManager.LoggedInUsername + "_ConfigurationRouteScreenSetting", savedData));

                        // Puts the caller's map choice back after saving, so the layout applied
                        // below follows the current selection. Example: if the load callback ran
                        // first with a stored true, and the user chose false in portrait, storage
                        // keeps true and the screen shows false.
                        routeScreenConfiguration.CheckBoxMapEnabled = screenConfiguration.CheckBoxMapEnabled;
                    }
                }

                // Layout and camera state are applied even when saveSettings is false, so the
                // screen can change without anything being persisted.
                View.SetLayout(routeScreenConfiguration);
                SaveCameraEnabled(routeScreenConfiguration.CheckBoxCameraEnabled);
            }
            catch (Exception ex)
            {
                // Any failure in the save path, including JSON errors, is reported as a
                // notification instead of propagating. In that case SetLayout and
                // SaveCameraEnabled may not have run.
                string userMessage = "Error saving configuration route screen settings file";
                this.Broadcast(new NotificationMessage(userMessage, ex));
            }
        }

        private void OnShowRouteScreenConfiguration()
        {
            // Shows the in-memory configuration, which holds whatever the last load or update
            // produced.
            View.ShowConfigureScreenDialog(routeScreenConfiguration);
        }

        private void LoadConfigurationRouteScreenSetting()
        {
            try
            {
                lock (screenConfigLock)
                {
                    // Reads the per-user settings. A null result means nothing has been saved yet,
                    // which selects the defaults branch below.
                    this.Broadcast(new LoadDataMessage(applicationManager.LoggedInUsername + "_ConfigurationRouteScreenSetting",
                       loadedData =>
                       {
                           if (loadedData != null)
                           {
                               GarvoTra.Entity.LocalPersistence.ConfigurationRouteScreenSetting savedLastRouteScreenConfiguration = JsonConvert.DeserializeObject<GarvoTra.Entity.LocalPersistence.ConfigurationRouteScreenSetting>(loadedData);
                               // Portrait always enables the map, while landscape uses the stored
                               // flag. Example: a stored false gives true in portrait and false in
                               // landscape.
                               bool savedMapEnabled = savedLastRouteScreenConfiguration.CheckBoxMapEnabled || !View.IsLandscapeMode;

                               routeScreenConfiguration.CheckBoxMapEnabled = GarvoTraConfigurationCollection.Instance.IsMapFunctionalityEnabledOnRoutes ? savedMapEnabled : false; // handle the case of settings being changed behind the scenes if map functionality is disabled explicitly
                               routeScreenConfiguration.CheckBoxHWServicesEnabled = savedLastRouteScreenConfiguration.CheckBoxHWServicesEnabled;
                               // The stored camera flag is not used here. Camera visibility comes
                               // only from configuration: it is true when the collection view
                               // camera is enabled or the default camera is USB.
                               routeScreenConfiguration.CheckBoxCameraEnabled = GarvoTraConfigurationCollection.Instance.IsCollectionViewCameraEnabled || GarvoTraConfigurationCollection.Instance.DefaultCamera == GarvoTraConfigurationCollection.CameraEnum.USB;
                           }
                           else
                           {
                               //For a new device, use these setting as default setting.
                               routeScreenConfiguration.CheckBoxMapEnabled = GarvoTraConfigurationCollection.Instance.IsMapFunctionalityEnabledOnRoutes;
                               // For new default behaviours, the screen will also be set based on the camera activation flag.
                               routeScreenConfiguration.CheckBoxCameraEnabled = GarvoTraConfigurationCollection.Instance.IsCollectionViewCameraEnabled || ApplicationManager.Instance.IsDvrEnabled || GarvoTraConfigurationCollection.Instance.DefaultCamera == GarvoTraConfigurationCollection.CameraEnum.USB;
                               // On first use, the hardware services panel follows the hardware
                               // integration setting. Unlike the saved-settings branch, the DVR
                               // flag also turns the camera on in this branch.
                               routeScreenConfiguration.CheckBoxHWServicesEnabled = GarvoTraConfigurationCollection.Instance.IsHardwareIntegrationEnabled;
                           }
                       })
                    );
                }
            }
            catch (Exception ex)
            {
                // Load failures are reported as a notification and do not stop the view update
                // below.
                string userMessage = "Error loading configuration route screen settings file";
                this.Broadcast(new NotificationMessage(userMessage, ex));
            }

            // These calls sit outside the try, so the view receives routeScreenConfiguration even
            // after a load failure, with whatever values it already held.
            View.SetRouteScreenConfiguration(routeScreenConfiguration);
            View.SetLayout(routeScreenConfiguration);
        }
        #endregion

        private void OnHideDisposalSites(bool hideDisposalSites)
        {
            // Only a real change is saved, which avoids a storage write and a map refresh when the
            // value is unchanged. A null Route is ignored.
            if (this.Route != null && this.Route.HideTipLocationMapMarkers != hideDisposalSites)
            {
                this.Route.HideTipLocationMapMarkers = hideDisposalSites;
                this.SaveRoute(() => View.RefreshRoute());
            }
        }

        private void OnTrackingModeChanged(TrackingMode trackingMode)
        {
            if (this.Route != null && this.Route.TrackingMode != trackingMode)
            {
                this.Route.TrackingMode = trackingMode;
                // The view refreshes tracking only from the save callback, after the route has
                // been handed to SaveRoute.
                this.SaveRoute(() => View.RefreshTracking());
            }
        }

        private void OnFirstValidItemSelected()
        {
            if (this.Route != null)
            {
                // The flag is set and saved on every call, even when it is already true, and no
                // view refresh follows.
                this.Route.FirstValidItemSelected = true;
                this.SaveRoute(null);
            }
        }

        private void OnTogglePointsOfInterest()
        {
            // The visibility flag lives only on the controller and is not written to the route, so
            // this toggle is not persisted.
            this.ArePointsOfInterestVisible = !this.ArePointsOfInterestVisible;
            this.View.RefreshRoute();
        }

        /// <summary>
        /// Capture/save the picture that was taken by the customer
        /// </summary>
        /// <param name="imageData">The bytes of the picture</param>
        /// <param name="actionedWorkItemId">The WorkItemId of the work item to save the picture against</param>
        /// <param name="actionedWorkItemType">The WorkItemType of the work item to save the picture against</param>
        public async Task CaptureCameraPicture(byte[] imageData, int? actionedWorkItemId, WorkItemType actionedWorkItemType)
        {
            try
            {
                IRouteItemEntity routeItem = GetWorkItems(uiItems => uiItems.FindRouteItemById<IRouteItemEntity>(actionedWorkItemId, actionedWorkItemType)); // big lock reduction

                // A null item means the id and type pair was not found among the work items; that
                // case only shows a notification.
                if (routeItem != null)
                {
                    switch (routeItem.WorkItemType)
                    {
                        case WorkItemType.CollectionRouteVisit:
                            RouteVisitEntity routeVisit = routeItem as RouteVisitEntity;
                            // The visit is flagged as driver-modified and saved before the photo.
                            // The photo file is keyed by the entity type name and the visit id.
                            routeVisit.IsModifiedByDriver = true;
                            this.Broadcast(new SaveEntityMessage<RouteVisitEntity>(routeVisit));
                            PhotoFile photo = new PhotoFile(nameof(RouteVisitEntity), routeVisit.RouteVisitId);
                            photo.SetContent(imageData);
                            this.Broadcast(new SaveFileMessage<PhotoFile>(photo,
                                photoFile =>
                                {
                                    // The confirmation is broadcast from the save callback, so it
                                    // uses the prefix, id and extension of the file that was
                                    // saved.
                                    this.Broadcast(new NotificationMessage("Camera Photo Saved for Route Visit #" + routeVisit.RouteVisitId + " - " + photoFile.Prefix + photoFile.Id + "." + photoFile.Extension));
                                }
                            ));
                            break;
                        // Jobs follow the same steps as visits. Any other work item type saves
                        // nothing but still reaches the action button step below.
                        case WorkItemType.CollectionJob:
                            RouteJobEntity routeJob = routeItem as RouteJobEntity;
                            routeJob.IsModifiedByDriver = true;
                            this.Broadcast(new SaveEntityMessage<RouteJobEntity>(routeJob));
                            PhotoFile jobPhoto = new PhotoFile(nameof(RouteJobEntity), routeJob.RouteJobId);
                            jobPhoto.SetContent(imageData);
                            this.Broadcast(new SaveFileMessage<PhotoFile>(jobPhoto,
                                photoFile =>
                                {
                                    this.Broadcast(new NotificationMessage("Camera Photo Saved for Route Job #" + routeJob.RouteJobId + " - " + photoFile.Prefix + photoFile.Id + "." + photoFile.Extension));
                                }
                            ));
                            break;
                    }

                    //Fake pressing of any work item action button after its photo is captured. This is how the configured behaviour
                    //of some buttons, such as the Enter Details button, is actually invoked. Normally this is invoked from the SignatureController,
                    //however this class does not present one when a work item requires a photo, so the invocation occurs here on photo captured.
                    if (workItemActionButtonId.HasValue)
                    {
                        // Runs the pending action button for the same item, then clears
                        // workItemActionButtonId so it fires once per capture. If
                        // SelectWorkItemActionButton throws, the id stays set and the catch below
                        // reports the error.
                        await SelectWorkItemActionButton(actionedWorkItemId.Value, actionedWorkItemType, workItemActionButtonId.Value);
                        workItemActionButtonId = null;
                    }
                }
                else
                {
                    this.Broadcast(new NotificationMessage("Nothing selected. Can only save photos against a route item", isLocalisedMessage: true));
                }
            }
            catch (Exception ex)
            {
                // Exceptions from the lookup, the save broadcasts or the button action are
                // reported with the method name instead of reaching the caller.
                this.Broadcast(new NotificationMessage(ex, "CaptureCameraPicture"));
            }
            finally
            {
                if (isViewActive) // ignore dialog result if user has already left view by pressing BACK
                {
                    // Reset the capture time as a safeguard if an exception occurs somewhere.
                    photoStartTime = null;
                }
            }
        }

        private void OnShowNavigationJumpLists()
        {
            // The modal dialog is started before the jump list is shown. OnEndNavigationJumpLists
            // ends it, so the two calls pair up.
            this.View.StartModalDialog();
            this.View.ShowNavigationJumpListUI();
        }

        private void OnEndNavigationJumpLists()
        {
            this.View.EndModalDialog();
        }

        private void OnShowAdditionalExtraUI(int routeItemId, WorkItemType workItemType)
        {
            // An unknown id and type pair opens nothing and starts no modal dialog.
            IRouteItemEntity routeItem = GetWorkItems(workItems => workItems.FindRouteItemById<IRouteItemEntity>(routeItemId, workItemType)); // big lock reduction
            if (routeItem != null)
            {
                this.View.StartModalDialog();
                ShowAdditionalChargeUI(routeItem);
            }
        }

        private void OnEndAdditionalExtraUI()
        {
            this.View.EndModalDialog();
        }

        private void OnRequestNavigationToDisposalSite(DisposalSupplierSiteEntity disposalSiteEntity)
        {
            // A null site shows an error toast, and no disposal trip is created.
            if (disposalSiteEntity == null)
            {
                Toaster.ShowToast(strings.RequestNavigationToDisposalFailed, IToastDuration.Long, IToastType.Error);
                return;
            }

            // Start a new disposal trip when driver presses 'Navigate'
            DisposalTripEntity disposalTrip = new DisposalTripEntity
            {
                SupplierSiteId = disposalSiteEntity.SupplierSiteId,
                StartTimestamp = DateTime.Now
            };

            // The trip, stamped with the local DateTime.Now, is saved as the current trip before
            // the view is asked to navigate.
            DisposalTripPersistanceHandler tripEventPersistenceHandler = new DisposalTripPersistanceHandler(this.BroadcastController);
            tripEventPersistenceHandler.SaveAsCurrentTrip(disposalTrip);

            //Request to navigate to supplier site/disposal site.
            this.View.NavigateToDisposalSite(disposalSiteEntity);
        }

        private void OnRequestNavigationToPointOfInterest(PointOfInterestEntity pointOfInterest)
        {
            //Request to navigate to point of interest.
            this.View.NavigateToPointOfInterest(pointOfInterest);
        }

        private void OnStartTurnByTurnNavigation()
        {
            // A selected disposal site takes precedence over a selected route item marker; with
            // neither selected, the call does nothing.
            if (this.SelectedDisposalSite != null)
            {
                this.NavigateToDisposalSiteTurnByTurn(this.SelectedDisposalSite);
            }
            else if (this.SelectedRouteItemMarker != null)
            {
                // The marker supplies only an id and type, and the route item is looked up again
                // from the work items to get its coordinates.
                this.NavigateToRouteVisitTurnByTurn(this.SelectedRouteItemMarker.WorkItemId, this.SelectedRouteItemMarker.WorkItemType);
            }
        }

        private void OnStartSiteAreaTurnByTurnNavigation()
        {
            if (this.SelectedWorkItem != null)
            {
                this.NavigateToSiteAreaTurnByTurn(this.SelectedWorkItem);
            }
        }

        private void OnStartPOITurnByTurnNavigation()
        {
            if (this.SelectedPointOfInterest != null)
            {
                this.NavigateToPointOfInterestTurnByTurn(this.SelectedPointOfInterest);
            }
        }

        private void NavigateToSiteAreaTurnByTurn(IWorkItemEntity workItem)
        {
            // Works only for route items. Any other work item, or one without valid site area
            // coordinates, shows the invalid GPS toast.
            IRouteItemEntity routeItemEntity = workItem as IRouteItemEntity;

            if (routeItemEntity != null && routeItemEntity.HasValidCustomerSiteAreaCoordinates)
            {
                // The destination uses the customer site area coordinates and description, but the
                // item's own postcode.
                NavigationRequestOptions navigationRequestOptions = new NavigationRequestOptions()
                {
                    DestinationLongitude = routeItemEntity.CustomerSiteAreaLongitude,
                    DestinationLatitude = routeItemEntity.CustomerSiteAreaLatitude,
                    DestinationAddress = routeItemEntity.CustomerSiteAreaDescription,
                    DestinationPostcode = routeItemEntity.PostCode,
                    Vehicle = this.applicationManager.LoggedInVehicle,
                    MapProvider = settingsService.MobileSettings.TurnByTurnMapProvider
                };

                try
                {
                    // The external navigation marker is persisted before the navigation broadcast,
                    // inside the try, so a failure in either step is caught below.
                    PersistExternalNavigationMarker();
                    this.Broadcast(new TurnByTurnNavigationMessage(this, routeItemEntity.GetType(), routeItemEntity.GetId(), navigationRequestOptions));
                }
                catch (MapsException e)
                {
                    // The MapsException message is shown to the driver as a toast. Any other error
                    // goes to the notification channel together with the method name.
                    Toaster.ShowToast(e.Message, IToastDuration.Long, IToastType.Error);
                }
                catch (Exception ex)
                {
                    this.Broadcast(new NotificationMessage(ex, "NavigateToSiteAreaTurnByTurn"));
                }
            }
            else
            {
                Toaster.ShowToast(Resources.strings.InvalidGPSCoordinates, IToastDuration.Long, IToastType.Error);
            }
        }

        private void NavigateToRouteVisitTurnByTurn(int routeItemId, WorkItemType workItemType)
        {
            IRouteItemEntity routeItem = GetWorkItems(workItems => workItems.FindRouteItemById<IRouteItemEntity>(routeItemId, workItemType)); // big lock reduction

            // Missing items and items without valid coordinates get the same invalid GPS toast.
            if (routeItem != null && routeItem.HasValidCoordinates)
            {
                NavigationRequestOptions navigationRequestOptions = new NavigationRequestOptions()
                {
                    DestinationLongitude = routeItem.Longitude,
                    DestinationLatitude = routeItem.Latitude,
                    DestinationAddress = routeItem.Address,
                    DestinationPostcode = routeItem.PostCode,
                    Vehicle = this.applicationManager.LoggedInVehicle,
                    MapProvider = settingsService.MobileSettings.TurnByTurnMapProvider,
                };

                try
                {
                    PersistExternalNavigationMarker();
                    this.Broadcast(new TurnByTurnNavigationMessage(this, routeItem.GetType(), routeItem.GetId(), navigationRequestOptions));
                }
                catch (MapsException e)
                {
                    Toaster.ShowToast(e.Message, IToastDuration.Long, IToastType.Error);
                }
                catch (Exception ex)
                {
                    this.Broadcast(new NotificationMessage(ex, "NavigateToRouteVisitTurnByTurn"));
                }
            }
            else
            {
                Toaster.ShowToast(Resources.strings.InvalidGPSCoordinates, IToastDuration.Long, IToastType.Error);
            }
        }

        private void NavigateToDisposalSiteTurnByTurn(DisposalSupplierSiteEntity disposalSite)
        {
            // A null site is ignored silently, unlike the route item paths, which show a toast.
            if (disposalSite != null)
            {
                NavigationRequestOptions navigationRequestOptions = new NavigationRequestOptions()
                {
                    DestinationLongitude = disposalSite.Longitude,
                    DestinationLatitude = disposalSite.Latitude,
                    DestinationAddress = disposalSite.CustomAddressBuilder(true, true, true, true, true, true, false),
                    DestinationPostcode = disposalSite.PostCode,
                    Vehicle = this.applicationManager.LoggedInVehicle,
                    MapProvider = settingsService.MobileSettings.TurnByTurnMapProvider,
                };

                try
                {
                    PersistExternalNavigationMarker();
                    this.Broadcast(new TurnByTurnNavigationMessage(this, disposalSite.GetType(), disposalSite.GetId(), navigationRequestOptions));
                }
                catch (MapsException e)
                {
                    Toaster.ShowToast(e.Message, IToastDuration.Long, IToastType.Error);
                }
                catch (Exception ex)
                {
                    this.Broadcast(new NotificationMessage(ex, "NavigateToDisposalSiteTurnByTurn"));
                }
            }
        }

        private void NavigateToPointOfInterestTurnByTurn(PointOfInterestEntity pointOfInterest)
        {
            if (pointOfInterest != null)
            {
                NavigationRequestOptions navigationRequestOptions = new NavigationRequestOptions()
                {
                    DestinationLongitude = pointOfInterest.Longitude,
                    DestinationLatitude = pointOfInterest.Latitude,
                    DestinationAddress = pointOfInterest.Address,
                    DestinationPostcode = pointOfInterest.PostCode,
                    Vehicle = this.applicationManager.LoggedInVehicle,
                    MapProvider = settingsService.MobileSettings.TurnByTurnMapProvider,
                };

                try
                {
                    PersistExternalNavigationMarker();
                    // Points of interest pass PointOfInterestId as the id, where the other
                    // navigation methods call GetId().
                    this.Broadcast(new TurnByTurnNavigationMessage(this, pointOfInterest.GetType(), pointOfInterest.PointOfInterestId, navigationRequestOptions));
                }
                catch (MapsException e)
                {
                    Toaster.ShowToast(e.Message, IToastDuration.Long, IToastType.Error);
                }
                catch (Exception ex)
                {
                    this.Broadcast(new NotificationMessage(ex, "NavigateToPointOfInterestTurnByTurn"));
                }
            }
        }
    }
}
