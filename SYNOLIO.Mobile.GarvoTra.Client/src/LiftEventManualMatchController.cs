/*
 * Lets the user match unmatched lift events to a route visit by hand. The caller sets Route and
 * Visits, and may preset the selected lifts and visit, before activation, because activation reads
 * them. Accept either opens the weight distribution dialog or records a manual match for each
 * lift, then closes with the chosen visit as the close result. Reject saves and posts the selected
 * lifts and closes without setting a result.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.GarvoTra.Client.HardwareIntegration;
using SYNOLIO.Mobile.GarvoTra.Client.Services;
using SYNOLIO.Mobile.GarvoTra.Client.Util;
using SYNOLIO.Mobile.GarvoTra.Client.View;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Broadcast.Entity;
using SYNOLIO.Mobile.Entity;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SYNOLIO.Mobile.GarvoTra.Client
{
    public class LiftEventManualMatchController : GarvoTraBaseController<ILiftEventManualMatchView>
    {
        private readonly IDialogService dialogService;

        public CollectionRouteEntity Route { get; set; }

        public List<RouteVisitEntity> Visits { get; set; }

        /// <summary>
        /// Starts empty, so Accept is refused until a lift is chosen.
        /// </summary>
        public List<LiftEventEntity> SelectedLifts { get; set; } = new List<LiftEventEntity>();

        public RouteVisitEntity SelectedVisit { get; set; }

        public LiftEventManualMatchController(IBroadcastController broadcastController, IToaster toaster, IDialogService dialogService) : base(broadcastController, toaster)
        {
            this.dialogService = dialogService;
        }

        /// <summary>
        /// Subscribes the handlers; nothing here unsubscribes them.
        /// </summary>
        public override void AttachView(ILiftEventManualMatchView viewType)
        {
            viewType.SelectedLiftChanged += OnSelectedLiftChanged;
            viewType.SelectedVisitChanged += OnSelectedVisitChanged;
            viewType.AcceptMatch += OnAcceptMatch;
            viewType.Reject += OnReject;
            viewType.Cancel += OnCancel;
        }

        protected override void OnActivated(object sender, EventArgs e)
        {
            base.OnActivated(sender, e);

            Broadcast(new GetAllEntitiesMessage<LiftEventEntity>(true, lifts =>
            {
                // Lifts already matched or accepted are hidden; ordering by InstrumentTimeStamp
                // lists the oldest first.
                var unmatchedLifts = lifts.Where(x => x.IsMatched == false && x.IsAccepted == false)
                    .OrderBy(x => x.InstrumentTimeStamp).ToList();

                View.SetLifts(unmatchedLifts, Route.MobileForceManualLiftMatching, Route.LiftDistributionEnabled);
            }));

            View.SetVisits(Visits, Route.IsProximityOrderedVisits, Route.LiftDistributionEnabled);
            View.SetSelectedLift(SelectedLifts);
            View.SetSelectedVisit(SelectedVisit);
        }

        private void OnSelectedLiftChanged(LiftEventEntity lift)
        {
            // With distribution enabled each selection toggles membership: choosing A then B gives
            // [A, B], and choosing A again leaves [B]. Otherwise the newest lift replaces the
            // whole selection.
            if (Route.LiftDistributionEnabled)
            {
                if (!SelectedLifts.Remove(lift))
                {
                    SelectedLifts.Add(lift);
                }
            }
            else
            {
                SelectedLifts = new List<LiftEventEntity> { lift };
            }
        }

        private void OnSelectedVisitChanged(RouteVisitEntity visit)
        {
            SelectedVisit = visit;
        }

        private async void OnAcceptMatch()
        {
            // Without both a visit and a lift nothing is matched and the screen stays open.
            if (SelectedVisit == null || SelectedLifts.Count == 0)
            {
                View.ShowCannotMatchAlert();
                return;
            }

            if (Route.LiftDistributionEnabled)
            {
                // A declined dialog returns without closing, keeping the selection for another
                // try.
                if (!await View.ShowDistributeWeightDialog(new List<RouteVisitEntity> { SelectedVisit }, SelectedLifts, Route, LocationManager, dialogService))
                {
                    return;
                }
            }
            else
            {
                foreach (var lift in SelectedLifts)
                {
                    // Every selected lift gets its own manual match to the same visit.
                    var match = new LiftEventItemMatchEntity
                    {
                        RouteVisitId = SelectedVisit.RouteVisitId,
                        MatchType = MatchTypeEnum.Manual
                    };

                    LiftProcessorHelper.Instance.MatchLiftEventToItem(lift, match);
                }
            }

            CloseResult = SelectedVisit;
            Close();
        }

        private void OnReject()
        {
            foreach (var lift in SelectedLifts)
            {
                LiftProcessorHelper.Instance.SaveAndPostLiftEvent(lift);
            }

            Close();
        }

        private void OnCancel()
        {
            Close();
        }
    }
}
