/*
 * Records a lift event that the operator enters by hand and feeds it into a lift event processor
 * set up for the current route. During initialisation the route for RouteVisit is fetched by id
 * through a broadcast, and its callback builds the processing context and the processor. On save,
 * an entity is built from the view's weight, the device location and that context, then saved.
 * Once the save completes, a callback matches it to the route visit and updates the match
 * statistics. RouteVisit must be set before initialisation; otherwise no processor is built and
 * matching is skipped.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.GarvoTra.Client.HardwareIntegration;
using SYNOLIO.Mobile.GarvoTra.Client.LocalPersistence;
using SYNOLIO.Mobile.GarvoTra.Client.Services;
using SYNOLIO.Mobile.GarvoTra.Client.Util;
using SYNOLIO.Mobile.GarvoTra.Client.View;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Broadcast.Entity;
using SYNOLIO.Mobile.Entity;
using System;

namespace SYNOLIO.Mobile.GarvoTra.Client
{
    /// <summary>
    /// Controls the manual entry of a lift event, it is used when a lift event cannot be recorded by any other method, such as no hardware or an operator is manually entering a site ticket.
    /// </summary>
    public class ManualLiftEventController : GarvoTraBaseController<IManualLiftEventView>
    {
        private readonly ISettingsService settingsService;
        /// <summary>
        /// Both this and the context stay null until the route lookup callback runs, and
        /// InitialiseLiftProcesor assigns them together, so a non-null processor implies a non-null
        /// context.
        /// </summary>
        private LiftEventProcessor liftEventProcessor;
        private LiftEventProcessingContext liftEventProcessingContext;

        /// <summary>
        /// Gets or sets the current route visit.
        /// </summary>
        public RouteVisitEntity RouteVisit { get; set; }

        public ManualLiftEventController(IBroadcastController broadcastController, SYNOLIO.Mobile.Client.IToaster toaster, ISettingsService settingsService) : base(broadcastController, toaster)
        {
            this.settingsService = settingsService;
        }

        public override void AttachView(IManualLiftEventView viewType)
        {
            viewType.Save += OnSave;
            viewType.Cancel += OnCancel;
        }

        protected override void OnInitialised(object sender, EventArgs e)
        {
            base.OnInitialised(sender, e);

            // Depends on RouteVisit already being assigned, because it is read once here and not
            // again.
            SetProcessingContext();
        }

        protected override void OnActivated(object sender, EventArgs e)
        {
            base.OnActivated(sender, e);

            Refresh();
        }

        private void OnSave()
        {
            // One manual lift is recorded as one collected item with no active time, and both
            // timestamps are taken from the clock at save time.
            LiftEventEntity liftEventEntity = new LiftEventEntity();
            liftEventEntity.InstrumentTimeStamp = DateTime.UtcNow;
            liftEventEntity.CollectionTimeStamp = DateTime.UtcNow;
            // No tare is deducted: entering 250 gives a gross of 250 and a net of 250.
            liftEventEntity.GrossWeight = View.GetWeight();
            liftEventEntity.NetWeight = View.GetWeight();
            liftEventEntity.QuantityCollected = 1;
            liftEventEntity.ActiveForSeconds = 0;
            liftEventEntity.IsCollected = true;
            liftEventEntity.IsManual = true;
            liftEventEntity.IsManuallyliftedBeforeConfirmation = true;
            // A fresh GUID per save gives each manual event its own export reference.
            liftEventEntity.ExportReference = Guid.NewGuid().ToString();

            // Without a valid fix, Lat and Long keep their default values.
            if (LocationManager.HasValidLocation())
            {
                liftEventEntity.Lat = Convert.ToDecimal(LocationManager.GetCurrentLocation().Location.Latitude);
                liftEventEntity.Long = Convert.ToDecimal(LocationManager.GetCurrentLocation().Location.Longitude);
            }

            // The route and vehicle fields are filled only after the route lookup has finished; a
            // save made before that leaves them unset.
            if (liftEventProcessor is not null)
            {
                liftEventEntity.RouteId = liftEventProcessingContext.Route.RouteId;
                liftEventEntity.VehicleCode = liftEventProcessingContext.VehicleCode;
                liftEventEntity.VehicleId = liftEventProcessingContext.VehicleId;
            }

            if (VehicleIdleHelper.Instance is not null)
            {
                VehicleIdleHelper.Instance.Reset();
            }

            // Matching runs only after the save completes. The callback skips matching and
            // statistics when the route has not loaded yet.
            if (RouteVisit is not null)
            {
                // Construct a match object for the new lift event
                LiftEventItemMatchEntity match = new LiftEventItemMatchEntity()
                {
                    RouteVisitId = RouteVisit.RouteVisitId,
                    MatchType = MatchTypeEnum.Matched
                };

                // Matching needs the saved entity, so it runs in the save callback. The callback
                // captures liftEventEntity and match, so it still works after Close below.
                Broadcast(new SaveEntityMessage<LiftEventEntity>(liftEventEntity, () =>
                {
                    if (liftEventProcessor is null)
                    {
                        return;
                    }

                    liftEventProcessor.MatchEventToItem(liftEventEntity, match);

                    var summary = liftEventProcessor.GetLatestStatistics();
                    // Read, change and write back: matched 4 and total 10 become 5 and 11.
                    summary.MatchedLiftEvents++;
                    summary.TotalLiftEvents++;

                    liftEventProcessor.SetLatestStatistics(summary);
                }));
            }

            // The cumulative weight is increased even when RouteVisit is null, and before the save
            // callback has run.
            VehicleStatisticsHelper vehicleStatisticsHelper = new VehicleStatisticsHelper(this);

            vehicleStatisticsHelper.IncrementCumulativeWeight(liftEventEntity.NetWeight);

            Close();
        }

        private void OnCancel()
        {
            Close();
        }

        private void Refresh()
        {
            View.SetRouteVisit(RouteVisit);
        }

        /// <summary>
        /// Reads the logged-in vehicle and user from ApplicationManager, so a vehicle must be
        /// logged in when the route lookup returns.
        /// </summary>
        private void InitialiseLiftProcesor(CollectionRouteEntity route)
        {
            liftEventProcessingContext = new LiftEventProcessingContext();
            liftEventProcessingContext.Route = route;
            liftEventProcessingContext.VehicleId = ApplicationManager.Instance.LoggedInVehicle.VehicleId;
            liftEventProcessingContext.VehicleCode = ApplicationManager.Instance.LoggedInVehicle.VehicleCode;
            liftEventProcessingContext.LoggedInUserName = ApplicationManager.Instance.LoggedInUsername;
            liftEventProcessingContext.HardwareEventProcessingScheme = HardwareEventProcessingScheme.Route;
            liftEventProcessingContext.ProcessingFrequencyInSeconds = GarvoTraConfigurationCollection.Instance.HardwareIntegrationProcessingFrequencyInSeconds;
            liftEventProcessingContext.AutoAcceptTimeInSeconds = GarvoTraConfigurationCollection.Instance.HardwareIntegrationAutoAcceptTimeoutInSeconds;
            liftEventProcessingContext.MappedLiftHelper = new MappedLiftHelper(this);

            // Initialise the lift event processor
            liftEventProcessor = new LiftEventProcessor(liftEventProcessingContext, this, settingsService, LiftProcessorHelper.Instance.LiftMetricsService);
        }

        private void SetProcessingContext()
        {
            // Routes with an id of zero or less are not looked up, so they leave the processor
            // unbuilt.
            if (RouteVisit is not null && RouteVisit.RouteId > 0)
            {
                Broadcast(new GetEntityByIdMessage<CollectionRouteEntity>(RouteVisit.RouteId, false, (route) =>
                {
                    InitialiseLiftProcesor(route);
                }));
            }
        }
    }
}
