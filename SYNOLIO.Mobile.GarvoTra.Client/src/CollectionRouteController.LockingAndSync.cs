using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.GarvoTra.Client.Collection.Route;
using SYNOLIO.Mobile.GarvoTra.Client.HardwareIntegration;
using SYNOLIO.Mobile.GarvoTra.Client.JobSearch;
using SYNOLIO.Mobile.GarvoTra.Client.Resources;
using SYNOLIO.Mobile.GarvoTra.Client.Sync;
using SYNOLIO.Mobile.GarvoTra.Client.Util;
using SYNOLIO.Mobile.GarvoTra.Client.View;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Broadcast.Controller;
using SYNOLIO.Mobile.Client.Broadcast.Dialog;
using SYNOLIO.Mobile.Client.Broadcast.IO;
using SYNOLIO.Mobile.Client.Configuration;
using SYNOLIO.Mobile.Client.Controller;
using SYNOLIO.Mobile.Client.IO;
using SYNOLIO.Mobile.Client.Request.Dialog;
using SYNOLIO.Mobile.Entity;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace SYNOLIO.Mobile.GarvoTra.Client
{
    public partial class CollectionRouteController : GarvoTraBaseController<ICollectionRouteView>
    {
        #region Private Fields

        private static object workItemsLock = new object();
        private readonly static object routeVisitsLock = new object();
        private static object proximityOrderedRouteVisitsLock = new object();
        private static object calculateGpsMatchingRangesLock = new object();
        private static object collectionRouteLock = new object();
        private static object workItemsViewLock = new object();
        private static object screenConfigLock = new object();

        #endregion

        #region Unsubscribe events from Lift Event
        /// <summary>
        /// Each handler is removed from the shared LiftProcessorHelper instance; any handler left
        /// attached would keep this controller reachable and keep receiving lift events.
        /// </summary>
        private void UnsubscribeLiftProcessorHelperEvents()
        {
            LiftProcessorHelper.Instance.OnLiftMatchMade -= HandleLiftMatchMade;
            LiftProcessorHelper.Instance.OnManualMatch -= HandleManualMatch;
            LiftProcessorHelper.Instance.UpdateHardwareSummary -= HandleUpdateHardwareSummary;
            LiftProcessorHelper.Instance.OnAutoComplete -= HandleAutoComplete;
            LiftProcessorHelper.Instance.DisplayMessage -= HandleDisplayMessage;
            LiftProcessorHelper.Instance.ConsecutiveNoMatchedLiftCountEvent -= OnHWServicesConsecutiveNoMatchedLiftCountEvent;
            LiftProcessorHelper.Instance.OnLiftChanged -= HandleLiftChanged;
            LiftProcessorHelper.Instance.OnLiftDeleted -= HandleLiftDeleted;
        }
        #endregion

        #region Immediate Job Sync
        private void SendImmediateRequest()
        {
            string requestParams = RouteItemEntityHandlerParamHelper.PrepareInboundParams(Route.VehicleId, Route.RouteId);

            if (Route.IsFirstSyncInProgress || Route.IsFirstSyncComplete)
            {
                Broadcast(new NotificationMessage("Set inbound request parameters ["
                    + Route.Description + "]"));

                //  Every update to route items by the server after the first sync
                // will be synchronized by immediate sync and by normal scheduled syncs.
                // WCF requests will be triggered by message from the server that some data
                // has changed, either by normal scheduled syncs (when there is no outstanding
                // WCF requests) or by immediate sync.                
                RouteItemHelper.SetInboundRouteItemRequestParametersMessage(requestParams, this);

                // Reached only when a first sync is already running or finished, so this path just
                // hands off to scheduled syncing; forcing both flags here leaves the route in the
                // completed state either way.
                Route.IsFirstSyncInProgress = false;
                Route.IsFirstSyncComplete = true;                
            }
            else if (!Route.IsFirstSyncInProgress && !Route.IsFirstSyncComplete)
            {
                // Set before the route is saved and the worker starts, so a second call arriving
                // meanwhile takes the branch above instead of starting another immediate sync.
                Route.IsFirstSyncInProgress = true;

                // No outstanding route item request messages has been received...
                // First time we receive a request, it should be immediate, which
                // means all services needs to be paused, and a manual sync request
                // needs to be forced, to help VTA reload ASAP (Refer VTA-32).
                // Once it is fully loaded (within immediate sync), we should unpause
                // services again and bump IsFirstSyncInProgress and IsFirstSyncComplete
                // flags once the task is complete, so that any subsequent requests
                // will be normal non-immediate scheduled syncs at the specified interval.
                SaveRoute(() =>
                {
                    // A dedicated thread runs the immediate sync so the caller is not blocked
                    // while sync services are paused and the full item download runs.
                    new Thread(() =>
                    {
                        try
                        {
                            // Pause sync services...
                            PauseSync();

                            // Don't need to StartLoading/EndLoading during initial sync when ready.
                            ApplicationManager.Instance.AppDataRefreshed -= OnAppDataRefreshed;

                            // Trigger immediate sync and sends device to collection cell...
                            Broadcast(new NotificationMessage("Initial sync of [" 
                                + Route.Description + "] items"));

                            // Runs while sync services are paused; the final argument requests the
                            // immediate form of the inbound request.
                            RouteItemHelper.SendImmediateInboundRouteItemRequestMessage(requestParams, this, true);
                        }
                        catch (System.Exception ex)
                        {
                            Broadcast(new NotificationMessage("Initial download of ["
                                + Route.Description + "] items failed", ex));
                        }
                        finally
                        {
                            // Runs whether the download succeeded or failed, so the route is never
                            // left marked as in progress and later calls fall through to normal
                            // scheduled syncs.
                            Route.IsFirstSyncInProgress = false;
                            Route.IsFirstSyncComplete = true;

                            // The flags are saved before RefreshRouteData runs, so the refresh
                            // sees the route as fully synced.
                            SaveRoute(() =>
                            {
                                RefreshRouteData();
                            });

                            // The inbound parameters are set after the refresh is queued so that
                            // the next request comes from the normal client path, not the
                            // immediate one.
                            Broadcast(new NotificationMessage("Set inbound request parameters ["
                                + Route.Description + "]"));

                            // Do it now to use common logic in client code, so that next request will be solely
                            // from the client code. We have to async this off after the wait above so that it 
                            // happens after the client code gets refreshed.                            
                            RouteItemHelper.SetInboundRouteItemRequestParametersMessage(requestParams, this);

                            // Don't need to StartLoading/EndLoading since we're going to resume syncing.
                            ApplicationManager.Instance.AppDataRefreshed += OnAppDataRefreshed;

                            // Resume all sync services...
                            ResumeSync();
                        }

                    })
                    {
                        Priority = ThreadPriority.Normal
                    }.Start();
                });
            }
        }

        #endregion

        #region Initialization

        private void RefreshRouteData()
        {
            //Any changes to work items should be sent to the search form.
            ReloadWorkItems(() =>
            {
                //Show big sort icon
                View.UpdateSortIcon(SortIconType.BigSort);

                // New work items invalidate the GPS matching ranges, so the recalculate flag is
                // saved with the route before the ranges are rebuilt.
                if (Route.HasNewWorkItems)
                {
                    Route.GPSRecalculateRanges = true;
                    SaveRoute(() => RecalculateGPSRanges());
                }

                // The work items are sent through the UI dispatcher because ReloadWorkItems may
                // call back on a worker thread.
                uiDispatcher.CheckBeginInvokeOnUI(() =>
                    SendWorkItemsToView(Route.HasNewWorkItems, true)
                );

                //Remove big sort icon
                View.UpdateSortIcon(SortIconType.NoAction);
            });

            RefreshMessages();
            RefreshRouteExclusions();
        }

        #endregion

        #region MAUI

        private void OnManualInteraction()
        {
            // The timestamp only moves while no manual interaction is in progress, so it keeps the
            // time of the last touch before an interaction began.
            if (manualInteractionInProgress == false)
            {
                manualInteractionTime = DateTime.UtcNow;
            }
        }

        private void SetManualInteractionState(bool isManualInteractionInProgress)
        {
            manualInteractionInProgress = isManualInteractionInProgress;

            View.SetManualInteractionState(manualInteractionInProgress);
        }

        #endregion

        #region Locking

        /// <summary>
        /// The callback and the lift processor update both run under workItemsLock, so the
        /// matchable visits handed over reflect the change just made. Nothing runs when WorkItems
        /// is null.
        /// </summary>
        private void ModifyWorkItems(Action<WorkItemsCollection> callback)
        {
            lock (workItemsLock)
            {
                if (WorkItems != null)
                {
                    callback(WorkItems);

                    //we need to make sure UpdateWorkItems doesn't get called when its going to fail
                    if (Route.RouteSpecification == RouteSpecification.ClosedLoop)
                    {
                        // GetWorkItems takes workItemsLock again on the same thread; Monitor locks
                        // are re-entrant, so this does not deadlock.
                        LiftProcessorHelper.Instance.UpdateWorkItems(GetWorkItems(
                            (workItems) => workItems.GetMatchableVisits().ToList()));
                    }
                }
            }
        }

        /// <summary>
        /// Returns default(T) when WorkItems is null, for example null for reference types and 0
        /// for int, so callers must handle that result.
        /// </summary>
        private T GetWorkItems<T>(Func<WorkItemsCollection, T> callback)
        {
            lock (workItemsLock)
            {
                if (WorkItems != null)
                {
                    return callback(WorkItems);
                }
            }

            return default(T);
        }

        #endregion

        #region Search

        public void OpenJobSearch()
        {
            //The search form should contain all jobs that are not queued by the driver
            var searchableWorkItems = WorkItems.Where(x =>
                (
                    x.WorkItemType == WorkItemType.Job
                    || x.WorkItemType == WorkItemType.RouteVisit
                 )
                && !(x as IRouteItemEntity).IsCallout
                && !(x as IRouteItemEntity).QueuedByDriverTimestamp.HasValue
            ).ToList();

            IDictionary<string, object> request = new Dictionary<string, object> {
                { nameof(WorkItems), searchableWorkItems },
                { nameof(SavedSearchText), SavedSearchText }
            };

            Broadcast(new ShowControllerMessage<JobSearchController>(this, request, false, null, (sender, e) =>
            {
                if (e.ControllerResult != null)
                {
                    var searchResult = e.ControllerResult as JobSearchResult;

                    if (searchResult != null)
                    {
                        // The search text is kept even when no item was picked, so the next search
                        // opens with the same text.
                        SavedSearchText = searchResult.SearchText;

                        if (searchResult.WorkItem != null)
                        {
                            SelectJobSearchItem(searchResult.WorkItem);
                        }
                    }
                }
            }));
        }


        #endregion

        #region Onboarding Safety Surveys

        private void OnShowSafetySurvey()
        {
            var data = new Dictionary<string, object> { };
            var forms = new List<IDocumentProcessEntity>();

            if (SelectedWorkItem != null)
            {
                switch (SelectedWorkItem.WorkItemType)
                {
                    case WorkItemType.RouteVisit:
                        var visit = SelectedWorkItem as RouteVisitEntity;

                        //load any safety forms & ONLY include containers that have forms to do
                        visit.SafetyForms = visit.SafetyForms
                            .Where(s => s.Content.Count() > 0) //have questions to fill in
                            .OrderByDescending(x => x.IsHighRisk).ToList();

                        if (visit.SafetyForms?.Count > 0)
                        {
                            forms.AddRange(visit.SafetyForms);
                        }

                        break;

                    case WorkItemType.Job:
                        var job = SelectedWorkItem as RouteJobEntity;

                        //load any safety forms & ONLY include containers that have forms to do                        
                        job.SafetyForms = job.SafetyForms
                                            .Where(s => s.Content.Count() > 0) //have questions to fill in
                                            .OrderByDescending(x => x.IsHighRisk).ToList();

                        if (job.SafetyForms?.Count > 0)
                        {
                            forms.AddRange(job.SafetyForms);
                        }

                        break;
                }
            }

            // The Documents entry is always added; with no selection or no forms it holds an empty
            // list.
            data.Add("Documents", forms);

            Broadcast(new ShowControllerMessage(this, typeof(DocumentViewController), data));
        }

        #endregion

        #region Resequence

        private void OnResequence()
        {
            if (WorkItems.Count > 0)
            {
                IList<RouteJobEntity> routeJobs = new List<RouteJobEntity>();

                // Resequence only applies to route job items.
                IList<RouteJobEntity> pendingItems = new List<RouteJobEntity>();

                foreach (var workItem in WorkItems)
                {
                    if (workItem is RouteJobEntity)
                        routeJobs.Add(workItem as RouteJobEntity);
                }

                // Only open items that are not callouts take part in resequencing.
                pendingItems = routeJobs
                    .Where(j => !j.IsCallout && !j.IsComplete)
                    .ToList();

                // Get max position from backorder... any jobs with 0 or -1 (replan) are now assumed to be 
                // backorders, which will be included as part of the standard resequence.
                if (pendingItems.Any(j => j.Position <= 0))
                {
                    // Check if user wants to resequence before navigating on UI.
                    Broadcast(new ShowChoiceDialogMessage(
                        this,
                        strings.ResequenceJobsWithoutPositionTitle,
                        strings.ResequenceJobsWithoutPositionMessage,
                        false,
                        choice =>
                        {
                            if (choice == DialogChoice.Yes)
                            {
                                // The base is the highest existing position, or 0 if none is
                                // positive. For example, with positions 3, 5, -1 and -1, the two
                                // backorders become 6 and 7.
                                int maxPosition = pendingItems.Max(j => j.Position) > 0 ? pendingItems.Max(j => j.Position) : 0;

                                // Backorders now come with position value sent from server...
                                // Set backorder position > standard... order backorders after standard jobs by default
                                foreach (var job in pendingItems)
                                {
                                    // Only negative positions are renumbered; items at position 0
                                    // keep 0.
                                    if (job.Position < 0)
                                    {
                                        maxPosition++;
                                        job.Position = maxPosition;
                                    }
                                }

                                // This list is not sorted by position, unlike the list built in
                                // the else branch.
                                IDictionary<string, object> data = new Dictionary<string, object>
                                {
                                    { "OriginalRouteJobs", pendingItems },
                                };

                                Broadcast(new ShowControllerMessage<ScheduleResequenceController>(this, data, false));
                            }
                            else
                            {
                                Toaster.ShowToast(strings.ResequenceJobsWithoutPositionErrorMessage, IToastDuration.Long, IToastType.Failure);
                            }
                        },
                        true
                    ));
                }
                else
                {
                    // Resequence
                    IDictionary<string, object> data = new Dictionary<string, object>
                    {
                        { "OriginalRouteJobs", pendingItems.OrderBy(o => o.Position).ToList() },
                    };

                    Broadcast(new ShowControllerMessage<ScheduleResequenceController>(this, data, false));
                }
            }
        }

        #endregion

        #region Force Sync

        private void ForceSync()
        {
            ApplicationManager.Instance.ForceSync();
        }

        #endregion

        #region Item Image Gallery

        private void OpenGallery(int? buttonId)
        {
            IDictionary<string, object> request = new Dictionary<string, object>
            {
                { RouteItem, SelectedWorkItem },
                { "ButtonId", buttonId }
            };


            Broadcast(new ShowControllerMessage<RouteItemImageGalleryController>(this, request, false, async (item, args) =>
            {
                await OnImageGalleryClosed(item, args);
            }));
        }

        private async Task OnImageGalleryClosed(object item, ControllerClosedEventArgs args)
        {
            //We are checking the Routeimage gallery controller will pass the 
            //container result right now. If there are changes to result
            //we use IDictionary to break it out.                    
            if (args.ControllerResult is int)
            {
                // SelectedWorkItem is read again when the gallery closes, so it is expected to
                // still be the item that opened the gallery.
                await SelectWorkItemActionButton(SelectedWorkItem.WorkItemId, SelectedWorkItem.WorkItemType, (int)args.ControllerResult);
            }
        }

        #endregion

        #region Take Photo Capture

        private void OnCheckforPhotoCount(bool openingGalleryRequired)
        {
            if (SelectedWorkItem != null)
            {
                // collection / deliver workItem.
                IRouteItemEntity selectedRouteItem = SelectedWorkItem as IRouteItemEntity;

                //check number of images exist
                ImageFile imageFile = new ImageFile(selectedRouteItem.GetType().Name, selectedRouteItem.RouteItemId);

                Broadcast(new LoadFileMessage<ImageFile>(imageFile, (images) =>
                {
                    // When the load returns null, neither the camera nor the count is updated.
                    if (images != null)
                    {
                        //go to the camera for this work item
                        if (openingGalleryRequired)
                        {
                            View.CapturePicture(false, images.Count);
                        }

                        // The count is refreshed whether or not the camera opened.
                        View.WorkItemImagesCount = images.Count;
                    }
                }, true));
            }
            else
            {
                Toaster.ShowToast(strings.ItemShouldBeSelectedForPhoto, IToastDuration.Short, IToastType.Failure);
            }
        } 

        #endregion



        #region Save Settings

        private void SaveShowPointsOfInterest(bool savingValue)
        {
            // Each setting is written through WriteConfiguration, which changes only the one flag
            // on the stored configuration.
            ConfigurationHelper.WriteConfiguration((config) =>
            {
                config.ConfigurationCollection.ShowPointsOfInterestOnMap = savingValue;
            });
        }

        private void SaveCameraEnabled(bool savingValue)
        {
            ConfigurationHelper.WriteConfiguration((config) =>
            {
                config.ConfigurationCollection.IsCollectionViewCameraEnabled = savingValue;
            });
        }

        #endregion

        #region WCF

        // Left out of the build: it calls a Get(ReasonEntity) that exists nowhere in this version, and nothing calls it.
#if false
        private void GetReasons(ReasonEntity reason)
        {
            // The reason lookup runs on its own thread so the calling thread is not blocked by the
            // server call.
            new Thread(() => Get(reason))
            {
                Priority = ThreadPriority.Normal
            }.Start();
        }
#endif

        #endregion
    }
}
