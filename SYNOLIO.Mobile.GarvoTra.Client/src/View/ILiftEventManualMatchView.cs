/*
 * Screen for pairing lift events with route visits by hand. The view reports the chosen lift and
 * visit and the accept, reject and cancel actions. It is filled with lifts and visits, and flags
 * on these calls set ordering and distribution mode.
 */
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.View;
using SYNOLIO.Mobile.GarvoTra.Client.Services;
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.View
{
    public interface ILiftEventManualMatchView : IView
    {
        Action<LiftEventEntity> SelectedLiftChanged { get; set; }
        Action<RouteVisitEntity> SelectedVisitChanged { get; set; }
        Action AcceptMatch { get; set; }
        Action Reject { get; set; }
        Action Cancel { get; set; }
        void SetLifts(IList<LiftEventEntity> lifts, bool forceMatchingByFirstReceived = false, bool liftDistributionEnabled = false);
        void SetVisits(IList<RouteVisitEntity> visits, bool isProximityOrdered, bool liftDistributionEnabled);
        void SetSelectedLift(List<LiftEventEntity> lifts);
        void SetSelectedVisit(RouteVisitEntity visit);
        void ShowCannotMatchAlert();
        /// <summary>
        /// The distribute-weight dialog receives the services it needs as arguments and returns its
        /// bool result asynchronously.
        /// </summary>
        Task<bool> ShowDistributeWeightDialog(List<RouteVisitEntity> routeVisits, List<LiftEventEntity> liftEvents, RouteEntity route, ILocationManager locationManager, IDialogService dialogService);
    }
}
