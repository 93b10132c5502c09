/*
 * Coordinates hardware lift-event processing for the app as one shared instance. Start records the
 * controller and settings, prepares the metrics service and mapped-lift helper, and starts a
 * polling thread when hardware services are configured. Process builds a LiftEventProcessor from a
 * context describing the logged-in vehicle and, when a route is given, the route, its visits, its
 * handlers and its tag index. Each polling pass reads stored hardware lift events through
 * broadcast queries, hands them to the processor, matches lift events against the route visits and
 * raises summary, match and manual-match events. SetLiftEventProcessor, the tag-index methods and
 * each polling pass take liftProcessingLock, so a processor is not swapped or re-indexed during a
 * pass. ClearProcessor detaches handlers and drops route state, and Stop ends the loop after its
 * current iteration.
 */
using SYNOLIO.Mobile.GarvoTra.Client.Collection.Route;
using SYNOLIO.Mobile.GarvoTra.Client.HardwareIntegration;
using SYNOLIO.Mobile.GarvoTra.Client.Services;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.GarvoTra.Entity.LocalPersistence;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Broadcast.Entity;
using SYNOLIO.Mobile.Client.Controller;
using SYNOLIO.Mobile.Entity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace SYNOLIO.Mobile.GarvoTra.Client.Util
{
    /// <summary>
    /// One shared instance, reached through Instance, whose fields are written by callers and read
    /// by the polling thread.
    /// </summary>
    public class LiftProcessorHelper
    {
        #region Fields and Properties

        /// <summary>
        /// singletonLock guards only the lazy creation of instance. liftProcessingLock orders
        /// processor replacement, tag-index changes and polling passes against each other.
        /// </summary>
        private static readonly object singletonLock = new object();
        private static readonly object liftProcessingLock = new object();

        /// <summary>
        /// Returns the metrics service most recently set by Start, so callers see an injected
        /// service once Start has run.
        /// </summary>
        public ILiftMetricsService LiftMetricsService => liftMetricsService;

        // Local lift metrics service instance
        private ILiftMetricsService liftMetricsService = new LiftMetricsService();

        #region Lift Events

        /// <summary>
        /// Snapshot of the stored lift events, refreshed by GetLiftEvents on each polling pass.
        /// ProcessAllLiftEvents passes it to the processor and CheckForForcedManualMatching scans
        /// it, so it is null until a pass has stored it.
        /// </summary>
        private List<LiftEventEntity> liftEvents;

        #endregion Lift Events

        #region Properties

        private IController owner;
        private CollectionRouteEntity currentRoute;
        /// <summary>
        /// Taken from the processor's latest statistics after a matching pass on a started route,
        /// and offered later for forced manual matching.
        /// </summary>
        private LiftEventEntity lastIncomingLiftEvent;
        private LiftEventProcessor liftEventProcessor;
        private LiftEventProcessingContext liftEventProcessingContext;
        private MappedLiftHelper mappedLiftHelper;
        /// <summary>
        /// Visits that lifts are matched against and the source of the tag index. Process or
        /// UpdateWorkItems replaces it, and ClearProcessor sets it to null.
        /// </summary>
        private List<RouteVisitEntity> routeVisits;

        #endregion Properties

        #region Threads

        /// <summary>
        /// Kept so Start can tell whether a polling thread is still alive before it starts another.
        /// </summary>
        private Thread liftProcessingBackgroundThread;

        #endregion

        #endregion

        #region Events

        /// <summary>
        /// OnLiftMatchMade, UpdateHardwareSummary and OnManualMatch are raised by this class
        /// itself, from within polling passes.
        /// </summary>
        public event EventHandler OnLiftMatchMade;
        public event EventHandler UpdateHardwareSummary;
        public event EventHandler<ManualMatchEventArgs> OnManualMatch;
        /// <summary>
        /// AutoComplete, DisplayMessage and the consecutive-no-match event are never raised here.
        /// SetLiftEventProcessor adds the delegate held at that moment to the processor's own
        /// event, so a handler subscribed later reaches the processor only after the next Process.
        /// </summary>
        public event EventHandler<LiftEventProcessor.AutoCompleteEventArgs> OnAutoComplete;
        public event EventHandler<LiftEventProcessor.DisplayMessageEventArgs> DisplayMessage;
        public event EventHandler ConsecutiveNoMatchedLiftCountEvent;
        /// <summary>
        /// Like the processor events, these are copied onto the mapped-lift helper by
        /// SetMappedLiftHelperEvents when Process runs with a route.
        /// </summary>
        public event EventHandler<MappedLiftHelper.MappedLiftEventArgs> OnLiftChanged;
        public event EventHandler<MappedLiftHelper.MappedLiftEventArgs> OnLiftDeleted;

        #endregion

        #region Singleton Instance

        private static LiftProcessorHelper instance;

        private LiftProcessorHelper()
        {
        }

        public static LiftProcessorHelper Instance
        {
            get
            {
                // Holding the lock around both the check and the assignment keeps two threads from
                // each creating an instance.
                lock (singletonLock)
                {
                    if (instance == null)
                    {
                        instance = new LiftProcessorHelper();
                    }
                    return instance;
                }
            }
        }

        #endregion

        /// <summary>
        /// While true, the polling loop skips the route pass entirely, and with it
        /// CheckForForcedManualMatching, so OnManualMatch is not raised.
        /// </summary>
        public bool IsManualMatchingControllerOpen { get; set; }
        /// <summary>
        /// While true, the route pass is also skipped. The unattached pass cannot run in its place,
        /// because that pass needs currentRoute to be null.
        /// </summary>
        public bool AreWeRecalculatingGPS { get; set; } = false;

        // Processing frequency is configurable
        public int ProcessingFrequencyInSeconds => GarvoTraConfigurationCollection.Instance.HardwareIntegrationProcessingFrequencyInSeconds;


        #region Process

        /// <summary>
        /// This method should be called on App Resume. Never call this while collecting till to start processing. otherwise MarkNextVisitableService for the next item will not work
        /// </summary>
        public void Start(IController owner, ISettingsService settingsService, ILiftMetricsService liftMetricsService = null)
        {
            // Start must run before Stop, Process or any polling, because every broadcast goes
            // through owner.
            this.owner = owner;
            this.settingsService = settingsService;
            // Allow injecting lift metrics service, with backward-compatible fallback.
            this.liftMetricsService = liftMetricsService ?? this.liftMetricsService ?? new LiftMetricsService();
            // Without a logged-in vehicle, the dimensions are left unset here.
            // SetLiftEventProcessor sets them again each time it builds a processor.
            if (ApplicationManager.Instance.LoggedInVehicle != null)
            {
                this.liftMetricsService.SetDimensions(ApplicationManager.Instance.LoggedInVehicle.VehicleId.ToString(), ApplicationManager.Instance.LoggedInUsername, GarvoTraConfigurationCollection.Instance.ServerAddress);
            }
            // A new helper is created on each Start and handed to later processors through the
            // context. If Process runs before any Start, the context gets a null helper and
            // SetMappedLiftHelperEvents does nothing.
            mappedLiftHelper = new MappedLiftHelper(owner);

            // A thread is started only when none exists yet or the previous one has exited.
            if (liftProcessingBackgroundThread == null || !liftProcessingBackgroundThread.IsAlive)
            {
                if (ApplicationManager.Instance.IsHardwareServicesConfigured)
                {
                    owner.Broadcast(new Broadcast.Notification.NotificationMessage("HWS background process is being started"));
                    // Set before the thread starts, because the loop tests this flag on entry and
                    // would otherwise exit at once.
                    runBackgroundProcess = true;
                    StartBackgroundThread();
                    owner.Broadcast(new Broadcast.Notification.NotificationMessage("HWS background process is started"));
                }
            }
        }

        /// <summary>
        /// This is the main process where depending on the route status and context will trigger the different hardware services
        /// </summary>
        public void Process()
        {
            // With no route, the processor is built in the Unattached scheme. routeVisits, the
            // mapped-lift handlers and the tag index are left as they were.
            SetLiftEventProcessor();
        }

        public void Process(CollectionRouteEntity currentRoute, List<RouteVisitEntity> routeVisits)
        {
            this.currentRoute = currentRoute;
            this.routeVisits = routeVisits;
            // The order matters. The processor must exist before BuildTagIndex hands it the
            // visits, and the mapped-lift handlers go onto the helper created by Start.
            SetLiftEventProcessor(this.currentRoute);
            SetMappedLiftHelperEvents();
            BuildTagIndex();
        }

        public void ClearProcessor()
        {
            // Handlers are detached while the processor reference still exists, because removing
            // them needs the old processor and helper.
            ClearCurrentEvents();
            currentRoute = null;
            liftEventProcessor = null;
            liftEventProcessingContext = null;
            routeVisits = null;
        }

        public void ClearHWLiftEvents()
        {
            liftEventProcessor?.ClearHardwareLiftEvents();  //Will have been using Vehicle Log Out
        }

        /// <summary>
        /// Update the work items list in the lift processing helper 
        /// </summary>
        /// <param name="routeVisits"></param>
        public void UpdateWorkItems(List<RouteVisitEntity> routeVisits)
        {
            // Only replaces the list that later matching passes use. The tag index is not rebuilt
            // here; BuildTagIndex, AddTagIndex and RemoveTagIndex do that.
            this.routeVisits = routeVisits;
        }

        #endregion Process

        #region On End Route Event
        /// <summary>
        /// Stop background process on End Route
        /// </summary>
        public void Stop()
        {
            // The loop tests this flag only at the top of each iteration, so the thread exits
            // after its current pass and sleep. Start creates a new thread only once this one has
            // exited.
            runBackgroundProcess = false;
            owner.Broadcast(new Broadcast.Notification.NotificationMessage("HWS background process is stopped"));
        }
        #endregion

        #region Metric batching

        /// <summary>
        /// Records a matched lift and decrements the unmatched count.
        /// </summary>
        public void RecordMatched()
        {
            // Each recorded match also lowers the unmatched count by one, so a lift moves from the
            // unmatched metric to the matched one.
            liftMetricsService.RecordMatched();
            liftMetricsService.DecrementUnmatched();
        }

        public void FlushPendingMatched()
        {
            liftMetricsService.FlushPendingMatched();
        }

        /// <summary>
        /// Flushes any lift metrics still buffered.
        /// </summary>
        public void FlushLiftMetrics()
        {
            liftMetricsService.FlushPendingMetrics();
        }
        #endregion


        #region Event Item Matching

        #region Save and Match
        public void SaveAndPostLiftEvent(LiftEventEntity liftEvent)
        {
            // This method and the forwarding methods below it do nothing, or return null or false,
            // when no processor has been built, such as before Process or after ClearProcessor.
            liftEventProcessor?.SaveAndPostEvent(liftEvent);
        }

        public void MatchLiftEventToItem(LiftEventEntity liftEvent, LiftEventItemMatchEntity liftEventItemMatch)
        {
            liftEventProcessor?.MatchEventToItem(liftEvent, liftEventItemMatch);
        }

        public void UnMatchLiftEvent(LiftEventEntity liftEvent, LiftEventItemMatchEntity liftEventItemMatch)
        {
            liftEventProcessor?.UnMatchEventToItem(liftEvent, liftEventItemMatch);
        }

        public HardwareLiftEventStatisticSummary GetLatestHardwareStatistics()
        {
            return liftEventProcessor?.GetLatestStatistics();
        }

        public void SetLatestHardwareLiftEventStatistics(HardwareLiftEventStatisticSummary summary)
        {
            liftEventProcessor?.SetLatestStatistics(summary);
        }

        /// <summary>
        /// Passes the liftEvents snapshot from the most recent polling pass rather than querying
        /// again, so the list is null before any pass has stored one.
        /// </summary>
        public void ProcessAllLiftEvents(bool sendUnmatchedImmediately, out bool matchesMade)
        {
            if(liftEventProcessor != null)
            {
                liftEventProcessor.ProcessLiftEvents(liftEvents, routeVisits, sendUnmatchedImmediately, out matchesMade);
            }
            else
            {
                // The out parameter must be assigned on every path, so no processor means no
                // matches.
                matchesMade = false;
            }
        }

        /// <summary>
        /// Removes the delegate only from the processor. This class's own event keeps its
        /// subscribers, so the next Process attaches them again.
        /// </summary>
        public void ClearConsecutiveNoMatchedLiftCountEvent()
        {
            if(liftEventProcessor != null && ConsecutiveNoMatchedLiftCountEvent != null)
            {
                liftEventProcessor.ConsecutiveNoMatchedLiftCountEvent -= ConsecutiveNoMatchedLiftCountEvent;
            }
        }

        public LiftEventProcessingContext GetContextInformation()
        {
            return liftEventProcessingContext;
        }

        #endregion

        #endregion Event Item Matching

        #region Mapped Lift
        public void CompleteRoute(int routeId)
        {
            mappedLiftHelper?.CompleteRoute(routeId);
        }
        public List<MappedLift> GetLiftsByRouteId(int routeId)
        {
            // Returns an empty list rather than null when Start has not created the helper.
            return mappedLiftHelper?.GetLiftsByRouteId(routeId) ?? Enumerable.Empty<MappedLift>().ToList();
        }
        #endregion

        #region Private Methods

        #region Clear Events

        private void ClearCurrentEvents()
        {
            // These three events are raised only by this class, so clearing them is enough. The
            // remaining events were copied onto the processor or helper, so they are removed there
            // first, using the same combined delegates.
            UpdateHardwareSummary = null;
            OnLiftMatchMade = null;
            OnManualMatch = null;

            if (liftEventProcessor != null)
            {
                if (OnAutoComplete != null)
                {
                    liftEventProcessor.AutoComplete -= OnAutoComplete;
                }

                if (DisplayMessage != null)
                {
                    liftEventProcessor.DisplayMessage -= DisplayMessage;
                }

                if (ConsecutiveNoMatchedLiftCountEvent != null)
                {
                    liftEventProcessor.ConsecutiveNoMatchedLiftCountEvent -= ConsecutiveNoMatchedLiftCountEvent;
                }
            }

            if (mappedLiftHelper != null)
            {
                if (OnLiftChanged != null)
                {
                    mappedLiftHelper.OnLiftChanged -= OnLiftChanged;
                }
                if (OnLiftDeleted != null)
                {
                    mappedLiftHelper.OnLiftDeleted -= OnLiftDeleted;
                }
            }

            // Cleared only after the removals above, because those removals need the delegates
            // that were attached.
            OnAutoComplete = null;
            DisplayMessage = null;
            ConsecutiveNoMatchedLiftCountEvent = null;
            OnLiftChanged = null;
            OnLiftDeleted = null;
        }

        #endregion

        private void SetMappedLiftHelperEvents()
        {
            if (mappedLiftHelper != null)
            {
                // The current delegates are added after ResetEvents, so the helper carries
                // whatever this class holds when Process runs.
                mappedLiftHelper.ResetEvents();
                mappedLiftHelper.OnLiftChanged += OnLiftChanged;
                mappedLiftHelper.OnLiftDeleted += OnLiftDeleted;
            }
        }

        #region ProcessLiftEvents

        #region Lift Processing Background Process

        /// <summary>
        /// This is out main background process that is started on app start up.  This can be started in other places depending on the situation.
        /// This should be designed to:
        /// - Only show when we are not performing a collection
        /// - Only return the data that is valid for the current route
        /// - Only process when we are performing a collection
        /// - May want to include a way to stop processing in cases where we are making changes into the edit stop page
        /// - Possibly check a flag that the above is set from the edit stop page and then restart 
        /// </summary>
        /// 
        private void StartBackgroundThread()
        {
            #region Background Thread
            // Each iteration runs one of two passes. A route pass runs when a route and a
            // processor exist and neither manual matching nor GPS recalculation is under way. An
            // unattached pass runs when there is no route but there is a processor. In any other
            // state the iteration only sleeps.
            liftProcessingBackgroundThread = new Thread(() =>
            {
                owner.Broadcast(new Broadcast.Notification.NotificationMessage("Start Processing incoming lift while user is on the collection screen..."));
                while (runBackgroundProcess)
                {
                    if (currentRoute != null && liftEventProcessor != null && !IsManualMatchingControllerOpen && !AreWeRecalculatingGPS)
                    {
                        try
                        {
                            // The query and its callback run under the lock, so
                            // SetLiftEventProcessor and tag-index changes wait for the pass to
                            // finish.
                            lock (liftProcessingLock)
                            {
                                owner.Broadcast(new GetAllEntitiesMessage<HardwareLiftEventEntity>(true, (hwLiftEvents) =>
                                {
                                    if (hwLiftEvents != null && hwLiftEvents.Count > 0)
                                    {
                                        // The snapshot is read after the hardware lifts have been
                                        // handed to the processor, so matching below works on the
                                        // store as it stands after that step.
                                        liftEventProcessor?.ProcessHardwareLiftEvents(hwLiftEvents);
                                        liftEvents = GetLiftEvents();

                                        if (liftEvents?.Count > 0)
                                        {
                                            // A started route, one whose StartRouteTime is set,
                                            // gets full matching against routeVisits. A route that
                                            // has not started has its lifts processed without
                                            // visits.
                                            if (currentRoute.StartRouteTime != null)
                                            {
                                                ProcessAllLiftEvents(false, out bool matchesMade);

                                                var summary = currentRoute.StartRouteTime != null ? liftEventProcessor.GetLatestStatistics() : new HardwareLiftEventStatisticSummary();
                                                // Saved so CheckForForcedManualMatching can offer
                                                // this lift after the callback finishes.
                                                lastIncomingLiftEvent = summary.LastIncomingLiftEvent;
                                                UpdateHardwareSummary?.Invoke(this, EventArgs.Empty);

                                                if (matchesMade)
                                                {
                                                    OnLiftMatchMade?.Invoke(this, EventArgs.Empty);
                                                }
                                            }
                                            else
                                            {
                                                liftEventProcessor.ProcessLiftEvents(liftEvents);
                                                UpdateHardwareSummary?.Invoke(this, EventArgs.Empty);
                                                // This return leaves only the callback. The steps
                                                // after the lock, from CheckForUnmatchedLiftEvents
                                                // onwards, still run in this iteration.
                                                return;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Get any previously persisted unmatched lifts - there is no connection to the mobile hardware services, or enough lifts have been generated from the hardware
                                        liftEvents = GetLiftEvents();
                                    }
                                }));
                            }
                        }
                        catch (Exception ex)
                        {
                            // A failure is broadcast as a notification and the loop carries on.
                            // The steps below still run after it.
                            string msg = $"Error while processing stats and updating hardware summary viewer on collection route";
                            owner.Broadcast(new Broadcast.Notification.NotificationMessage(msg, ex));
                        }

                        // These steps run on every route pass, including passes where no hardware
                        // lifts arrived.
                        liftEventProcessor?.CheckForUnmatchedLiftEvents();
                        UpdateHardwareSummary?.Invoke(this, EventArgs.Empty);
                        CheckForForcedManualMatching();
                    }
                    else if (currentRoute == null && liftEventProcessor != null)
                    {
                        // A null vehicle makes this lifted comparison false, so lifts are posted
                        // without a route only for a logged-in vehicle whose id is positive.
                        if (ApplicationManager.Instance.LoggedInVehicle?.VehicleId > 0)
                        {
                            ProcessLiftEventsNotAssociatedToRoute();
                        }
                    }

                    // The interval is read again on every iteration. For example, a setting of 5
                    // sleeps 5000 ms, so Stop can take up to one interval to take effect.
                    Thread.Sleep(ProcessingFrequencyInSeconds * 1000);
                }
            });
            #endregion Background Thread

            #region Start Background Thread
            // As a background thread, it does not keep the process alive when the app exits.
            liftProcessingBackgroundThread.IsBackground = true;
            liftProcessingBackgroundThread.Start();
            #endregion
        }

        /// <summary>
        /// With no route, stored lift events are not matched to visits. Each one is announced and
        /// handed to SaveAndPostLiftEvent. ProcessHardwareLiftEvents gets true here, whereas the
        /// route pass calls it without that argument.
        /// </summary>
        private void ProcessLiftEventsNotAssociatedToRoute()
        {
            lock (liftProcessingLock)
            {
                try
                {

                    owner.Broadcast(new GetAllEntitiesMessage<HardwareLiftEventEntity>(true, (hwLiftEvents) =>
                    {
                        if (hwLiftEvents != null && hwLiftEvents.Count > 0)
                        {
                            liftEventProcessor?.ProcessHardwareLiftEvents(hwLiftEvents, true);

                            // GetLiftEvents returns every stored lift event, so each pass posts
                            // all of them and not only the ones from this hardware batch.
                            foreach (var lift in GetLiftEvents())
                            {
                                owner.Broadcast(new Broadcast.Notification.NotificationMessage($"A lift with Id {lift.ExportReference} is received from HWS and ready to be synced"));
                                SaveAndPostLiftEvent(lift);
                            }
                        }
                    }));
                }
                catch (Exception ex)
                {
                    string msg = $"Error while processing lifts on route screen";
                    owner.Broadcast(new Broadcast.Notification.NotificationMessage(msg, ex));
                }
            }

        }


        /// <summary>
        /// Returns whatever the query callback assigned by the time Broadcast returns. That is a
        /// copy of the entity list, an empty list when the callback received null, or null when the
        /// callback has not run.
        /// </summary>
        private List<LiftEventEntity> GetLiftEvents()
        {
            List<LiftEventEntity> result = null;

            owner.Broadcast(new GetAllEntitiesMessage<LiftEventEntity>(true, events =>
            {
                result = events?.ToList() ?? new List<LiftEventEntity>();
            }));

            return result;
        }

        private void CheckForForcedManualMatching()
        {
            // OnManualMatch is raised only when all of these hold: a processor, a route and a last
            // incoming lift exist; some lift event is unmatched; the processor accepts that lift
            // for the route; and the route has started with MobileForceManualLiftMatching set and
            // no manual matching controller open.
            if (liftEventProcessor != null && currentRoute != null && lastIncomingLiftEvent != null)
            {
                if (liftEvents.Any(x => x.IsMatched == false) && liftEventProcessor.IsLiftValidForCurrentRoute(lastIncomingLiftEvent))
                {
                    if (currentRoute.StartRouteTime != null && currentRoute.MobileForceManualLiftMatching && !IsManualMatchingControllerOpen)
                    {
                        //This had been seen to be unset, so just setting it on the case forced
                        if (!lastIncomingLiftEvent.RouteId.HasValue)
                        {
                            lastIncomingLiftEvent.RouteId = currentRoute.RouteId;
                        }

                        // Raised again on every route pass while these conditions hold. Setting
                        // IsManualMatchingControllerOpen stops both the route pass and this event.
                        OnManualMatch?.Invoke(this, new ManualMatchEventArgs(lastIncomingLiftEvent));
                    }
                }
            }
        }

        /// <summary>
        /// Carries the lift offered for manual matching. Its property can be set only through the
        /// constructor.
        /// </summary>
        public class ManualMatchEventArgs : EventArgs
        {
            public LiftEventEntity LiftEvent { get; private set; }

            public ManualMatchEventArgs(LiftEventEntity liftEvent)
            {
                LiftEvent = liftEvent;
            }
        }

        #endregion Lift Processing Background Process

        #region On Create Vehicle Event

        /// <summary>
        /// Create Event processor on LogIn event
        /// </summary>
        private void SetLiftEventProcessor(CollectionRouteEntity currentRoute = null)
        {
            // Without a logged-in vehicle nothing changes, and the previous processor, possibly
            // null, stays in place.
            if (ApplicationManager.Instance.LoggedInVehicle != null)
            {
                lock (liftProcessingLock)
                {
                    liftMetricsService.SetDimensions(
                        ApplicationManager.Instance.LoggedInVehicle.VehicleId.ToString(),
                        ApplicationManager.Instance.LoggedInUsername,
                        GarvoTraConfigurationCollection.Instance.ServerAddress);

                    Log.LiftMetricsOtlpExporter.TriggerBaseline();

                    liftEventProcessingContext = new LiftEventProcessingContext
                    {
                        VehicleId = ApplicationManager.Instance.LoggedInVehicle.VehicleId,
                        VehicleCode = ApplicationManager.Instance.LoggedInVehicle.VehicleCode,
                        LoggedInUserName = ApplicationManager.Instance.LoggedInUsername,
                        ProcessingFrequencyInSeconds = ProcessingFrequencyInSeconds,
                        AutoAcceptTimeInSeconds = GarvoTraConfigurationCollection.Instance.HardwareIntegrationAutoAcceptTimeoutInSeconds,
                        MappedLiftHelper = mappedLiftHelper
                    };

                    if (currentRoute != null)
                    {
                        // A route that has not started is treated like no route: Route stays null
                        // and the scheme is Unattached. Only a started route is Attached.
                        liftEventProcessingContext.Route = currentRoute.StartRouteTime != null ? currentRoute : null;
                        liftEventProcessingContext.HardwareEventProcessingScheme = currentRoute.StartRouteTime != null ? HardwareEventProcessingScheme.Attached : HardwareEventProcessingScheme.Unattached;
                    }
                    else
                    {
                        liftEventProcessingContext.HardwareEventProcessingScheme = HardwareEventProcessingScheme.Unattached;
                    }

                    // Reuse the tag index (when one is attached) rather than rebuilding it.
                    liftEventProcessor = new LiftEventProcessor(liftEventProcessingContext, owner, settingsService, liftMetricsService, liftEventProcessor?.liftEventContainerMatcher);
                    // The processor is built with the previous processor's
                    // liftEventContainerMatcher, which is null on the first build, so a tag index
                    // from an earlier processor carries over. This class's current delegates are
                    // added after ResetEvents.
                    liftEventProcessor.ResetEvents();
                    liftEventProcessor.AutoComplete += OnAutoComplete;
                    liftEventProcessor.DisplayMessage += DisplayMessage;
                    liftEventProcessor.ConsecutiveNoMatchedLiftCountEvent += ConsecutiveNoMatchedLiftCountEvent;
                }
            }
        }

        #endregion On Create Vehicle Event
        #region Build Index Tags
        public void BuildTagIndex()
        {
            lock (liftProcessingLock)
            {
                // Only the visits that GetMatchableVisits returns are indexed. With no visit list,
                // the processor receives null.
                IList<RouteVisitEntity> visits = routeVisits?.GetMatchableVisits();
                liftEventProcessor?.BuildTagIndex(visits);
            }
        }

        /// <summary>
        /// Takes the same lock as polling, so one visit can be removed from the index without a
        /// full rebuild and without racing a pass.
        /// </summary>
        public void RemoveTagIndex(RouteVisitEntity routeVisit)
        {
            lock (liftProcessingLock)
            {
                liftEventProcessor?.RemoveTagIndex(routeVisit);
            }
        }

        /// <summary>
        /// The counterpart of RemoveTagIndex: adds one visit to the index under the polling lock.
        /// </summary>
        public void AddTagIndex(RouteVisitEntity routeVisit)
        {
            lock (liftProcessingLock)
            {
                liftEventProcessor?.AddTagIndex(routeVisit);
            }
        }
        #endregion
        #endregion
        #endregion Private Methods
        #region State
        /// <summary>
        /// Loop condition for the polling thread. Start sets it true before starting a thread, and
        /// Stop sets it false.
        /// </summary>
        private bool runBackgroundProcess = false;
        /// <summary>
        /// Set by Start and passed to each LiftEventProcessor built afterwards. It is null until
        /// Start runs.
        /// </summary>
        private ISettingsService settingsService;
        #endregion
    }
}
