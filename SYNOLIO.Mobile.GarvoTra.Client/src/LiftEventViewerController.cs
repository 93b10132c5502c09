/*
 * Lets a user step through the unaccepted lift events of one visit or one route, create a manual
 * lift for a visit, and link a lift to a visit or unlink it. OnInitialised builds the processor
 * from LiftEventProcessingContext and loads the lifts through a broadcast. OnActivated then checks
 * that a route or visit was supplied, sets the title and the manual-lift button, and shows the
 * current selection. The view's navigation and link callbacks, wired in AttachView, change
 * SelectedLiftEvent and then call SetSelectedLiftEvent to push it to the view.
 * SetSelectedLiftEvent reads Route.LiftDistributionEnabled without a null check, so Route has to
 * be set even in visit mode.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.GarvoTra.Client.HardwareIntegration;
using SYNOLIO.Mobile.GarvoTra.Client.Resources;
using SYNOLIO.Mobile.GarvoTra.Client.Services;
using SYNOLIO.Mobile.GarvoTra.Client.View;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.GarvoTra.Entity.LocalPersistence;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Broadcast.Controller;
using SYNOLIO.Mobile.Client.Broadcast.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client
{
    public class LiftEventViewerController : GarvoTraBaseController<ILiftEventViewerView>
    {
        #region Fields

        /// <summary>
        /// Created in OnInitialised and used only by OnUnLinkLiftEvent to unmatch items and adjust
        /// the statistics.
        /// </summary>
        private LiftEventProcessor liftEventProcessor;
        private IMobileConfiguration mobileConfiguration;
        private readonly ISettingsService settingsService;

        #endregion

        #region Properties
        
        /// <summary>
        /// Passed unchanged to the manual match screen when a lift is linked.
        /// </summary>
        public List<RouteVisitEntity> Visits { get; set; }

        /// <summary>
        /// The lift currently shown. When it is null, navigation starts at the first lift in the
        /// list.
        /// </summary>
        public LiftEventEntity SelectedLiftEvent { get; set; }

        /// <summary>
        /// Filtered and sorted by collection time in ascending order. It stays null until the
        /// GetLifts callback has run.
        /// </summary>
        private List<LiftEventEntity> LiftEvents { get; set; }

        /// <summary>
        /// True only when the list exists and holds at least one lift. Every navigation method
        /// checks it before indexing the list.
        /// </summary>
        private bool LiftEventsPresent => !(LiftEvents == null || LiftEvents.Count == 0);

        /// <summary>
        /// Handed to the processor. Its Route also supplies the RouteId for lifts that have none
        /// when they are linked.
        /// </summary>
        public LiftEventProcessingContext LiftEventProcessingContext { get; set; }

        public CollectionRouteEntity Route { get; set; }
        public RouteVisitEntity RouteVisit { get; set; }

        /// <summary>
        /// A LiftEvent Viewer is used to view and support Manual lift creation/linking on a route or a visit.
        /// This is integrated with lift uploads for single matched visits.
        /// 
        /// If the user is viewing the screen from a visit, a Route needs to be supplied in order to obtain lift events.
        /// </summary>
        public LiftEventViewerController(IBroadcastController broadcastController, IMobileConfiguration configuration,
            IToaster toaster, ISettingsService settingsService) : base(broadcastController, toaster)
        {
            this.mobileConfiguration = configuration;
            this.settingsService = settingsService;
        }

        #endregion
        
        #region Event Handlers
       
        protected override void OnInitialised(object sender, EventArgs e)
        {
            base.OnInitialised(sender, e);
            // The processor is created here, so LiftEventProcessingContext must be assigned before
            // the controller is initialised.
            liftEventProcessor = new LiftEventProcessor(LiftEventProcessingContext, this, settingsService, new NullLiftMetricsService(), null);
            GetLifts();
        }

        protected override void OnActivated(object sender, EventArgs e)
        {
            base.OnActivated(sender, e);

            // Without a route or a visit there is nothing to filter lifts by, so the screen warns
            // and closes.
            if (Route == null && RouteVisit == null)
            {
                Toaster.ShowToast(strings.NoRouteOrVisit, IToastDuration.Long, IToastType.Warning);
                Close();
                return;
            }

            //Display the route description or customer name.
            string title = string.Empty;
            // Visit mode takes precedence when both Route and RouteVisit are set, matching the
            // filter order in GetLifts.
            if (RouteVisit != null)
            {
                title = RouteVisit.CustomerSiteName;
                //A Manual Lift Event is not displayed if a visit is not actionable i.e., Stack.
                if (!RouteVisit.IsActionable || mobileConfiguration.NoManualLift)
                {
                    // The button is hidden when the visit is not actionable or when configuration
                    // disables manual lifts.
                    View.ShowManualLiftButton(false);
                }
                else
                {
                    View.ShowManualLiftButton(true);
                }
            }
            else if (Route != null)
            {
                title = Route.Description;
                // Manual lifts are created only against a visit, so the button is always hidden in
                // route mode.
                View.ShowManualLiftButton(false);
            }
    
            View.SetTitle(title);
            // Runs after the title is set, so an empty list still clears the view and shows a
            // toast.
            SetSelectedLiftEvent();
        }
 
        /// <summary>
        /// Wires the view's callbacks to this controller's handlers. The base AttachView is not
        /// called here.
        /// </summary>
        public override void AttachView(ILiftEventViewerView viewType)
        {
            viewType.ShowNextLiftEvent = OnShowNextLiftEvent;
            viewType.ShowPreviousLiftEvent = OnShowPreviousLiftEvent;
            viewType.CreateManualLiftEvent = OnCreateManualLiftEvent;
            viewType.UnLinkLiftEvent = OnUnLinkLiftEvent;
            viewType.LinkLiftEvent = OnLinkLiftEvent;
        }

        #endregion

        #region Helpers
        private void GetLifts()
        {
            // The list is assigned inside the callback. Callers that use LiftEvents right after
            // GetLifts see the new list only if the broadcast runs the callback before returning.
            Broadcast(new GetAllEntitiesMessage<LiftEventEntity>(true, liftEvents =>
            {
                if (RouteVisit != null)
                {
                    // Visit mode keeps every unaccepted lift tied to the visit, whether matched or
                    // not.
                    LiftEvents = liftEvents
                        .Where(le => le.RouteVisitId == RouteVisit.RouteVisitId && !le.IsAccepted)
                        .OrderBy(le => le.CollectionTimeStamp)
                        .ToList();
                }
                else if (Route != null)
                {
                    // Route mode keeps only lifts that are already matched and not yet accepted.
                    LiftEvents = liftEvents
                        .Where(le => le.RouteId == Route.RouteId && le.IsMatched && !le.IsAccepted)
                        .OrderBy(le => le.CollectionTimeStamp)
                        .ToList();
                }

                if (!LiftEventsPresent)
                {
                    Toaster.ShowToast(strings.NoLiftsToDisplay, IToastDuration.Long, IToastType.Informing);
                }
            }, null));
        }

        private void SetSelectedLiftEvent()
        {
            if (!LiftEventsPresent)
            {
                Toaster.ShowToast(strings.NoLiftsToDisplay, IToastDuration.Long, IToastType.Informing);
                // Clears the view, with zero for both the position and the count.
                View.SetLiftEvent(null, null, 0, 0, Route.LiftDistributionEnabled);
                return;
            }
            
            if (SelectedLiftEvent != null)
            {
                RouteVisitEntity matchedVisit = null;
                // The matched visit is looked up only for a matched lift with a positive visit id.
                // Otherwise the view receives a null visit.
                if (SelectedLiftEvent.RouteVisitId != null
                    && SelectedLiftEvent.RouteVisitId > 0
                    && SelectedLiftEvent.IsMatched)
                {
                    matchedVisit = GetMatchedVisit(SelectedLiftEvent.RouteVisitId.Value);
                }
                // The position is one-based. For example, a selection at index 1 of a three-item
                // list is shown as 2 of 3.
                View.SetLiftEvent(SelectedLiftEvent, matchedVisit, GetPositionInList(), LiftEvents.Count, Route.LiftDistributionEnabled);
            }
            else
            {
                // With no selection, OnShowNextLiftEvent picks the first lift and calls back into
                // this method.
                OnShowNextLiftEvent();
            }
        }

        private void OnShowNextLiftEvent()
        {
            if (!LiftEventsPresent)
            {
                Toaster.ShowToast(strings.NoLiftsToDisplay, IToastDuration.Long, IToastType.Informing);
                return;
            }

            LiftEventEntity nextLiftEvent = null;
            if (SelectedLiftEvent == null)
            {
                //If nothing is selected - show the first lift.
                nextLiftEvent = LiftEvents[0];
            }
            else
            {
                //Find next lift event in the time-ordered list.
                nextLiftEvent = LiftEvents
                    .SkipWhile(le => le.LiftEventId != SelectedLiftEvent.LiftEventId)
                    .Skip(1)
                    .FirstOrDefault();

                // Wraps around to the start of the list.
                if (nextLiftEvent == null)
                {
                    //Selected the first one.
                    nextLiftEvent = LiftEvents[0];
                }
            }

            //Confirm there was valid data..
            if (nextLiftEvent != null)
            {
                SelectedLiftEvent = nextLiftEvent;
                SetSelectedLiftEvent();
            }
            else
            {
                Toaster.ShowToast(strings.NoNextLiftEvent, IToastDuration.Long, IToastType.Informing);
            }
        }

        private void OnShowPreviousLiftEvent()
        {
            if (!LiftEventsPresent)
            {
                Toaster.ShowToast(strings.NoLiftsToDisplay, IToastDuration.Long, IToastType.Informing);
                return;
            }

            LiftEventEntity previousLiftEvent = null;
            if (SelectedLiftEvent == null)
            {
                //If nothing is selected - show the first lift.
                previousLiftEvent = LiftEvents[0];
            }
            else
            {
                //Find previous lift event in the time-ordered list.
                previousLiftEvent = LiftEvents
                    .AsEnumerable()
                    .Reverse()
                    .SkipWhile(le => le.LiftEventId != SelectedLiftEvent.LiftEventId)
                    .Skip(1)
                    .FirstOrDefault();
                if (previousLiftEvent == null)
                {
                    //Selected the last one..
                    previousLiftEvent = LiftEvents[LiftEvents.Count - 1];
                }
            }

            //Confirm there was valid data..
            if (previousLiftEvent != null)
            {
                SelectedLiftEvent = previousLiftEvent;
                SetSelectedLiftEvent();
            }
            else
            {
                Toaster.ShowToast(strings.NoNextLiftEvent, IToastDuration.Long, IToastType.Informing);
            }
        }

        private void OnCreateManualLiftEvent()
        {
            if (RouteVisit == null)
            {
                Toaster.ShowToast(strings.SelectRouteVisit, IToastDuration.Long, IToastType.Warning);
                return;
            }
            var parameters = new Dictionary<string, object>()
            {
                { "RouteVisit", RouteVisit }
            };
            // When the manual-lift screen closes, the list is reloaded and the newest lift is
            // selected.
            Broadcast(new ShowControllerMessage<ManualLiftEventController>(this, parameters, false, (s, e) =>
            {
                GetLifts();
                //Select the latest route visit.
                SelectLatestLiftEvent();
            }));
        }
        private void SelectLatestLiftEvent()
        {
            if (!LiftEventsPresent)
            {
                Toaster.ShowToast(strings.NoLiftsToDisplay, IToastDuration.Long, IToastType.Informing);
                return;
            }
            
            LiftEventEntity latestLiftEvent = null;
                
            // Picks the lift with the greatest collection time. On a tie, OrderByDescending is
            // stable, so the earlier lift in list order wins.
            latestLiftEvent = LiftEvents
                .OrderByDescending(le => le.CollectionTimeStamp)
                .FirstOrDefault();
            if (latestLiftEvent == null)
            {
                //Selected the last one..
                latestLiftEvent = LiftEvents[LiftEvents.Count - 1];
            }

            //Confirm there was valid data..
            if (latestLiftEvent != null)
            {
                SelectedLiftEvent = latestLiftEvent;
                SetSelectedLiftEvent();
            }
            else
            {
                Toaster.ShowToast(strings.NoNextLiftEvent, IToastDuration.Long, IToastType.Informing);
            }
        }

        private void OnUnLinkLiftEvent(LiftEventEntity liftEvent, LiftEventItemMatchEntity itemToUnMatch)
        {
            // itemToUnMatch is dereferenced here. A match with no positive visit id is refused
            // with a warning.
            if (liftEvent != null && itemToUnMatch.RouteVisitId > 0)
            {
                bool isManual = false;
                if (liftEvent.IsManual)
                {                
                    //Handle Manual Lift Events differently.....
                    isManual = true;
                }

                liftEventProcessor.UnMatchEventToItem(liftEvent, itemToUnMatch);

                //Update Statistics
                HardwareLiftEventStatisticSummary stats = liftEventProcessor.GetLatestStatistics();
                // Moves one lift from matched to unmatched. For example, 5 matched and 2 unmatched
                // become 4 and 3.
                stats.MatchedLiftEvents--;
                stats.UnMatchedLiftEvents++;
                liftEventProcessor.SetLatestStatistics(stats);

                Toaster.ShowToast(strings.LiftEventUnlinked, IToastDuration.Long, IToastType.Informing);
                // A manual lift is cleared and the list reloaded, so the next SetSelectedLiftEvent
                // falls through to the first lift. A hardware lift stays selected and is shown
                // again.
                if (isManual)
                {
                    //Allow another event to be selected..
                    SelectedLiftEvent = null;
                    //Reload route/visit lift events - manual event should disappear.
                    GetLifts();
                }
                SetSelectedLiftEvent();
            }
            else
            {
                Toaster.ShowToast(strings.CouldNotUnlinkEvent, IToastDuration.Long, IToastType.Warning);
            }
        }

        private void OnLinkLiftEvent(LiftEventEntity liftEventEntity, LiftEventItemMatchEntity liftEventItemMatchEntity)
        {
            //Process the lift event.
            if (liftEventEntity != null)
            {
                //Ensure a link has Route Number too..
                if (liftEventEntity.RouteId == null)
                {
                    // Gives the lift the processing context's route id before it is handed on for
                    // matching.
                    liftEventEntity.RouteId = LiftEventProcessingContext.Route.RouteId;
                }

                //Navigate to LiftEventManual Match Window, passing the visits and the selected lift.
                var liftEvents = new HashSet<LiftEventEntity>();
                liftEvents.Add(liftEventEntity);

                var parameters = new Dictionary<string, object>()
                {
                    {"Route", Route},
                    {"Visits", Visits},
                    {"SelectedLifts", liftEvents.ToList()}
                };
                Broadcast(new ShowControllerMessage<LiftEventManualMatchController>(this, parameters, false));
            }
        }

        private RouteVisitEntity GetMatchedVisit(int? routeVisitId)
        {
            if (routeVisitId == null)
            {
                return null;
            }
            
            RouteVisitEntity matchedVisit = null;

            // matchedVisit is assigned only inside the callback. The method returns null unless
            // the broadcast runs that callback synchronously or no visit matches.
            Broadcast(new GetAllEntitiesMessage<RouteVisitEntity>(true, routeVisits =>
            {
                matchedVisit = routeVisits.FirstOrDefault(rv => rv.RouteVisitId == routeVisitId);
            }, null));

            return matchedVisit;
        }

        private int GetPositionInList()
        {
            // Uses reference equality, so an equal lift loaded in a separate instance is not
            // found. In that case FindIndex returns -1 and the position becomes 0.
            return LiftEvents.FindIndex(le => ReferenceEquals(le, SelectedLiftEvent)) +1;
        }
        
        #endregion
        
    }
}
