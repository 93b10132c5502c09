/*
 * Defines the contract between the collection route screen and the code that drives it, with
 * traffic in both directions. Plain methods and settable flags let the driving code push state
 * into the screen, such as settings, sites, messages, hardware status and layout. The
 * delegate-typed properties are handler slots that the driving code fills, so the screen can hand
 * back actions whose names cover pausing, completing or rejecting a route and recording events.
 * Members that return Task or Task<bool> let the caller await a dialog answer or a finished step
 * instead of moving on at once.
 */
using SYNOLIO.Mobile.Client.Broadcast;
using SYNOLIO.Mobile.Client.View;
using SYNOLIO.Mobile.Entity;
using SYNOLIO.Mobile.Entity.Mapping;
using SYNOLIO.Mobile.GarvoTra.Client.Collection.Route;
using SYNOLIO.Mobile.GarvoTra.Client.HardwareIntegration;
using SYNOLIO.Mobile.GarvoTra.Client.HardwareIntegration.Controllers;
using SYNOLIO.Mobile.GarvoTra.Client.Settings;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.GarvoTra.Entity.LocalPersistence;

namespace SYNOLIO.Mobile.GarvoTra.Client.View
{
    public interface ICollectionRouteView : IView
    {
        /// <summary>
        /// The new modifier hides IView's member named Close rather than implementing it. Code that
        /// reaches Close through an IView reference binds to that inherited member, which is
        /// separate from this settable Action.
        /// </summary>
        new Action Close { get; set; }
        void UpdateSortIcon(SortIconType sortIconType);
        void SaveWasteTransferEventConfiguration(bool savingValue);
        void ShowWarningDialog();
        /// <summary>
        /// This overload of the parameterless ShowWarningDialog takes a message and returns
        /// Task&lt;bool&gt;, so the caller can await the dialog's boolean result.
        /// </summary>
        Task<bool> ShowWarningDialog(string message);
        void SetLocationSettings(LocationSettings locationSettings);
        void SetProximitySettings(ProximitySettings proximitySettings);
        void SetTrackingEnabled(bool isTrackingEnabled);
        void RefreshFixedGpsIcon();
        void SetFirstActivated(bool isFirstActivated);
        void SetWorkItemActionBarButtons(IList<WorkItemActionBarButtonEntity> workItemActionBarButtons);
        void RefreshRoute();
        bool IsLoadInspectionEnabled { get; set; }
        /// <summary>
        /// Returns a Task, so a caller that needs the tab change finished before continuing should
        /// await it.
        /// </summary>
        Task SetSelectedFilterButton(SelectedTab selectedTab);
        void SetTurnByTurnVisibility(bool isVisible);
        bool IsTripOpened { get; set; }
        bool IsQuickJobAcceptEnabled { get; set; }
        void ConfigureWorkItemActionBar();
        double? CurrentLatitude { get; set; }
        double? CurrentLongitude { get; set; }
        bool IsInitialUILoading { get; set; }
        /// <summary>
        /// Has no setter, so the screen reports its own orientation and the driving code can only
        /// read it.
        /// </summary>
        bool IsLandscapeMode { get; }
        Task OnPendingTabClicked();
        void OnHomeTabClicked();
        void DisableAutoSelect();
        void SetSelectedWorkItem(IWorkItemEntity selectedWorkItem);
        void PerformPrinterTest();
        void OpenRouteVisitDriverNotesDialog(IRouteItemEntity routeItem);
        void OpenSerialNumberDialog();
        void SetJobEBAMenuItem();
        void SelectGroup(int parentGroupId);
        void SetMessages(IList<RouteMessageEntity> messages);
        void SetMessagesUnreadCount(int unreadCount);
        void StopHardwareSummaryViewer();
        /// <summary>
        /// This is a query method, unlike the settable flags around it, so callers can read the
        /// value but cannot assign it.
        /// </summary>
        bool IsProximitySortEnabled();
        void SetManualInteractionState(bool manualInteractionInProgress);
        void CapturePicture(bool isRequired, int count);
        int WorkItemImagesCount { get; set; }
        void ShowDisposalErrorDialog();
        void HideDisposalSite(int disposalSiteId);
        Task ShowLoadInspectionErrorDialog();
        Task ShowWaitingTimeErrorDialog(bool isLiftRoute);
        void SetIsDigitalContainerPickListEnabled(bool isFeatureEnabled);
        void SetHasContainersToLoad(bool hasContainersToLoad);
        /// <summary>
        /// Because these delegates are properties and not events, any code holding the interface
        /// can read, replace or invoke them, not only the screen.
        /// </summary>
        Action PrepareForClose { get; set; }
        Action PauseRoute { get; set; }
        Action ShowStartRouteDialog { get; set; }
        Action<bool> CompleteRoute { get; set; }
        Action RejectRoute { get; set; }
        Action Logout { get; set; }
        Action StartBreak { get; set; }
        Action<int> ShowRejectRouteGroupReasonSelector { get; set; }
        Action StartModalDialog { get; set; }
        Action EndModalDialog { get; set; }
        Action<int> AcceptRouteCalloutGroup { get; set; }
        Action ShowRejectCalloutReasonSelector { get; set; }
        Action<IRouteItemEntity> SaveRouteNotes { get; set; }
        Action TestPrinter { get; set; }
        /// <summary>
        /// The two bool arguments have no names in the delegate type. Check the meaning of each one
        /// where the handler is assigned before passing values.
        /// </summary>
        Action<bool, bool> RefreshDisposalSiteAction { get; set; }
        Action<bool, bool> RefreshPointsOfInterestAction { get; set; }
        Action SetGeofenceSiteAction { get; set; }
        Action ShowTruckMovingDialog { get; set; }
        Action MessageTickerClick { get; set; }
        Action RefreshMessages { get; set; }
        Action ViewMessages { get; set; }
        Action<bool> HideDisposalSites { get; set; }
        Action TogglePointsOfInterest { get; set; }
        Action<bool> StartPhotoCapture { get; set; }
        Action RequestNavigationJumpListUI { get; set; }
        Action RequestPOINavigationJumpListUI { get; set; }
        Action EndNavigationJumpListUI { get; set; }
        /// <summary>
        /// Takes the same (int, WorkItemType) pair as OpenRouteItem below, so callers building one
        /// call can reuse the arguments of the other.
        /// </summary>
        Action<int, WorkItemType> RequestAdditionalExtraUI { get; set; }
        Action EndAdditionalExtraUI { get; set; }
        Action<ConfigurationRouteScreenSetting, bool> UpdateAndSaveUserScreenConfiguration { get; set; }
        Action ShowRouteScreenConfiguration { get; set; }
        Action<DisposalSupplierSiteEntity> RequestNavigationToDisposalSite { get; set; }
        Action<PointOfInterestEntity> RequestNavigationToPointOfInterest { get; set; }
        Action StartTurnByTurnNavigation { get; set; }
        Action StartSiteAreaTurnByTurnNavigation { get; set; }
        Action StartPOITurnByTurnNavigation { get; set; }
        Action<LiftEventViewerControllerRequest> RequestLiftEventViewerController { get; set; }
        Action<DisposalSupplierSiteEntity> SelectedDisposalSiteChanged { get; set; }
        Action<PointOfInterestEntity> SelectedPointOfInterestChanged { get; set; }
        Action ShowUnMatchedLiftEvents { get; set; }
        Action<int> CreateManualLiftEvent { get; set; }
        /// <summary>
        /// Unlike most handlers here, this is a Func that returns a Task, so the screen can await
        /// the group completion before it continues.
        /// </summary>
        Func<int, Task> CompleteRouteGroup { get; set; }
        Action<RouteGroupEntity> AskToCompleteRouteGroup { get; set; }
        Action<int?> OpenRouteGroup { get; set; }
        Action<int> RejectCalloutGroupItems { get; set; }
        Action RecordDisposalEvent { get; set; }
        Action<int?> RecordGeofenceDisposalEvent { get; set; }
        Action RecordRefuelEvent { get; set; }
        Action RecordRoadBlockageEvent { get; set; }
        Action RecordMiscEvent { get; set; }
        /// <summary>
        /// Also returns a Task. The int? argument is nullable, so the assigned handler has to
        /// accept null.
        /// </summary>
        Func<int?, Task> LoadInspectionEvent { get; set; }
        /// <summary>
        /// Takes no argument and is awaitable, like LoadInspectionEvent.
        /// </summary>
        Func<Task> WaitingTimeEvent { get; set; }
        Action<BreakTypeEnum> RecordBreak { get; set; }
        Action ShowHistory { get; set; }
        Action<ProximitySettings> ProximitySettingsChanged { get; set; }
        Action<LocationSettings> LocationSettingsChanged { get; set; }
        Action<bool> TrackingEnabledChanged { get; set; }
        Action<TrackingMode> TrackingModeChanged { get; set; }
        Action FirstValidItemSelected { get; set; }
        Action<int> CompleteManualLiftsAction { get; set; }
        /// <summary>
        /// The final Action is a callback passed to the handler together with the two ints and the
        /// decimal, in that order. When or whether it is called depends on the handler that is
        /// assigned.
        /// </summary>
        Action<int, int, decimal, Action> AddManualLifts { get; set; }
        Action<int, WorkItemType> OpenRouteItem { get; set; }
        Action<LiftEventEntity, LiftEventItemMatchEntity> DeleteManualLiftAction { get; set; }
        Action<LiftEventEntity, decimal> EditManualLiftAction { get; set; }
        Action<int?> ActionButtonSelected { get; set; }
        Action StartRoute { get; set; }
        Action ShowContainerPickList { get; set; }
        Action ManualInteraction { get; set; }
        Action Resequence { get; set; }
        Action<int?> OpenGalleryAction { get; set; }
        Action ForceSync { get; set; }
        Action<bool> CheckForPhotoCountAction { get; set; }
        /// <summary>
        /// This member exposes a broadcaster object rather than a handler, so the screen can send
        /// messages through whatever instance is assigned here.
        /// </summary>
        IAsyncBroadcaster AsyncBroadcaster { get; set; }
        Action<IWorkItemEntity, bool> StartTripAction { get; set; }
        bool HideCSRNotes { get; set; }
        void ShowPOINavigationJumpListUI();
        void RefreshDisposalSiteMarkers();
        void UpdateNavigationRoutePath(GPSCoordinate currentCoordinate);
        void UpdateVehiclePosition();
        void ShowRouteItemFlags(IRouteItemEntity routeItem);
        void ShowActiveRouteGroup();
        /// <summary>
        /// Connection status and hardware status arrive through separate calls, so either one can
        /// be updated without the other.
        /// </summary>
        void UpdateHardwareServicesConnectionStatus(HardwareServicesConnectionStatus hwsConnectionStatus);
        void UpdateHardwareServicesHardwareStatus(HardwareStatusEventEntity hardwareStatus);
        void SetLayout(ConfigurationRouteScreenSetting routeScreenConfiguration);
        void ShowConfigureScreenDialog(ConfigurationRouteScreenSetting routeScreenConfiguration);
        void SetRouteScreenConfiguration(ConfigurationRouteScreenSetting configurationRouteScreenSetting);
        void RefreshTracking();
        void ShowNavigationJumpListUI();
        void NavigateToDisposalSite(DisposalSupplierSiteEntity disposalSiteEntity);
        void NavigateToPointOfInterest(PointOfInterestEntity pointOfInterest);
        void ShowManualLiftDialog(RouteVisitEntity routeVisit, string defaultUOM);
        void SetGuidedNavigationLogin(GuidedNavigationLogin login);
        void UpdateHardwareSummaryViewer(HardwareLiftEventStatisticSummary lifteventStat, VehicleStatistics vehicleStats, string message);
        void UpdateViewData();
        void RestartCameraPreview();
        void RefreshGPSMatchingRanges();
        void Complete(CompletedRouteItem routeItem);
        /// <summary>
        /// Returns Task&lt;bool&gt;, so the caller awaits the dialog's result. ShowShreddingDialog
        /// and CompleteConfirmation below work the same way.
        /// </summary>
        Task<bool> RejectConfirmation(RouteVisitEntity routeVisitEntity);
        Task<bool> ShowShreddingDialog();
        Task<bool> CompleteConfirmation(RouteVisitEntity routeVisitEntity);
        List<GeofenceEventMetadata> GeofenceEventMetadata { get; set; }
        void RefreshGeofenceData();
        void RefreshVisibleMapMarkers();
        void ShowError(Network.ErrorMessageType errorMessageType);
        void SetDisposalSites(IList<DisposalSupplierSiteEntity> sites, bool isRefreshDisposalSiteMarkers);
        void SetPointsOfInterest(IList<PointOfInterestEntity> pointsOfInterest, bool isRefreshPointOfInterestMarkers);
        void ShowStartRouteMessageDialog(string[] routeDescriptions);
        void ShowDisposalRequiredDialog();
        bool HasClosestWorkItemsChanged();
        /// <summary>
        /// Add and Remove take the same MappedLift type, so a lift passed to one can later be
        /// passed to the other.
        /// </summary>
        void Add(MappedLift lift);
        void Remove(MappedLift lift);
        void DetermineNavigateOptions(IWorkItemEntity workItemEntity);
    }
}
