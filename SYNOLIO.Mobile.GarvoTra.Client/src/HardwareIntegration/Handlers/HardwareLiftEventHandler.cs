/*
 * Turns each incoming lift record into one hardware lift event entity and persists it through the
 * inherited inbound handler. On each receipt it first sets the metrics dimensions, once per
 * handler instance, as soon as a vehicle is logged in, and counts the lift as received and
 * unmatched. Weighing error codes that are not ErrorDescription values are replaced with Undefined
 * before the problem text is built. When a photo is required and the DVR is enabled, persisting
 * waits for the photo callback instead of happening at once.
 */
using System.Collections.Generic;
using System.Linq;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.GarvoTra.Client.Util;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Broadcast.Image;
using SYNOLIO.Mobile.Client.Sync.Handler.TCPIP;
using SYNOLIO.Mobile.Client.Sync.Offline;
using SYNOLIO.Mobile.Entity;
using System;

namespace SYNOLIO.Mobile.GarvoTra.Client.HardwareIntegration.Handlers
{
    public class HardwareLiftEventHandler : InboundConnectedEntityHandler<HardwareLiftEventEntity>, IHardwareEventHandler
    {
        private readonly ILiftMetricsService liftMetricsService;
        private bool dimensionsInitialized;

        #region Methods

        public HardwareLiftEventHandler(IBroadcastController broadcastController, ILocalDataManager localDataManager, ILiftMetricsService liftMetricsService)
            : base(broadcastController, localDataManager)
        {
            this.liftMetricsService = liftMetricsService;
        }

        public void ProcessReceipt(IncomingLiftRecord incomingLift)
        {
            // Until a vehicle is logged in, every call retries this step. The flag is only ever
            // set to true, so a later vehicle or user change is not reapplied by this handler.
            if (!dimensionsInitialized && ApplicationManager.Instance.LoggedInVehicle != null)
            {
                liftMetricsService.SetDimensions(
                    ApplicationManager.Instance.LoggedInVehicle.VehicleId.ToString(),
                    ApplicationManager.Instance.LoggedInUsername,
                    GarvoTraConfigurationCollection.Instance.ServerAddress);
                dimensionsInitialized = true;
            }

            // These calls only raise pending counters. FlushPendingReceived restarts the received
            // timer, which later moves just the pending received count into its total; the
            // unmatched flush is not scheduled here.
            liftMetricsService.RecordReceived();
            liftMetricsService.FlushPendingReceived();
            // Every lift starts out counted as unmatched. DecrementUnmatched can lower the pending
            // count again, never below zero.
            liftMetricsService.IncrementUnmatched();
            var mobileLiftEvents = new List<HardwareLiftEventEntity>();

            var hardwareLiftEvent = new HardwareLiftEventEntity();
            hardwareLiftEvent.ExportReference = incomingLift.ExportReference;
            hardwareLiftEvent.LiftEventId = DataManager.GetNextId<HardwareLiftEventEntity>("ibq");
            hardwareLiftEvent.VehicleCode = incomingLift.VehicleId;
            // The same UTC instant fills the instrument time, the collection time and the
            // collection date; the date keeps its time of day.
            hardwareLiftEvent.InstrumentTimeStamp = incomingLift.InstrumentTimeStamp.ToUniversalTime();
            hardwareLiftEvent.CollectionTimeStamp = incomingLift.InstrumentTimeStamp.ToUniversalTime();
            hardwareLiftEvent.CollectionDate = incomingLift.InstrumentTimeStamp.ToUniversalTime();
            // Each record counts as one collected item, and BaseWeight below is likewise fixed at
            // 1.
            hardwareLiftEvent.QuantityCollected = 1;
            hardwareLiftEvent.IsContaminated = incomingLift.IsContaminated;
            hardwareLiftEvent.IsCollected = incomingLift.IsCollected;
            hardwareLiftEvent.IsDumped = incomingLift.IsDumped;
            hardwareLiftEvent.IsStopListed = incomingLift.IsStoplisted;
            hardwareLiftEvent.Tag = incomingLift.Tag;
            hardwareLiftEvent.TagErrorCodeId = Convert.ToString(incomingLift.TagErrorCode);
            hardwareLiftEvent.LiftText = incomingLift.LiftStatusText;
            // A code of zero or below leaves ProblemText unset; positive codes are checked against
            // the defined ErrorDescription values.
            if (incomingLift.WeighingErrorCode > 0)
            {
                // The list of defined values is rebuilt on every call. A code that no member has
                // is rewritten to Undefined on the incoming record itself.
                if (!System.Enum.GetValues(typeof(ErrorDescription)).OfType<ErrorDescription>().Select(s => (int)s).ToList().Contains(incomingLift.WeighingErrorCode))
                {
                    incomingLift.WeighingErrorCode = (short)ErrorDescription.Undefined;
                }

                // The enum member name becomes the problem text.
                hardwareLiftEvent.ProblemText = ((ErrorDescription)incomingLift.WeighingErrorCode).ToString();
            }
            hardwareLiftEvent.Lat = Convert.ToDecimal(incomingLift.Latitude);
            hardwareLiftEvent.Long = Convert.ToDecimal(incomingLift.Longitude);
            // The value is rounded to four decimals as a double before conversion, e.g. 12.345678
            // becomes 12.3457.
            hardwareLiftEvent.NetWeight = Convert.ToDecimal(Math.Round(incomingLift.NetWeight, 4));
            hardwareLiftEvent.GrossWeight = Convert.ToDecimal(Math.Round(incomingLift.GrossWeight, 4));
            hardwareLiftEvent.TareWeight = Convert.ToDecimal(Math.Round(incomingLift.TareWeight, 4));
            hardwareLiftEvent.BaseWeight = 1;
            hardwareLiftEvent.LiftDataXml = incomingLift.LiftDataXml;
            hardwareLiftEvent.LifterNumber = incomingLift.LifterNumber;
            hardwareLiftEvent.SequenceNumber = incomingLift.CollectionOrder;
            // This is read after the rewrite above, so an unknown positive code is stored as the
            // Undefined value, not as the received number.
            hardwareLiftEvent.WeightErrorCodeId = incomingLift.WeighingErrorCode.ToString();
            hardwareLiftEvent.IsOverridden = incomingLift.IsOveridden;
            hardwareLiftEvent.IsCombinedLiftResult = incomingLift.IsCombinedLiftResult;
            hardwareLiftEvent.WeighingBoardSerialNumber = incomingLift.WeighingBoardSerialNumber;
            mobileLiftEvents.Add(hardwareLiftEvent);

            // The idle helper may not exist yet; when it does, each received lift resets it.
            if (VehicleIdleHelper.Instance != null)
            {
                VehicleIdleHelper.Instance.Reset();
            }

            // Only an explicit true for IsPhotoRequired leads to a photo request.
            if (incomingLift.IsPhotoRequired == true && ApplicationManager.Instance.IsDvrEnabled)
            {
                Broadcast(new TakeDvrPhotoMessage
                {
                    Callback = p =>
                    {
                        // The callback fills the Image of the single entity and only then persists
                        // it; if the callback never runs, this method never persists the lift.
                        mobileLiftEvents[0].Image = p;
                        PersistInboundEntities(mobileLiftEvents);
                    }
                });
            }
            else
            {
                // With no photo needed, the entity is persisted at once.
                PersistInboundEntities(mobileLiftEvents);
            }
        }
        #endregion
    }
}
