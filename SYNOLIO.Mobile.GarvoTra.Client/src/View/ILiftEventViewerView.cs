/*
 * Pages through lift events one at a time through next, previous and manual-lift callbacks. Link
 * and unlink pass the lift together with the match affected. SetLiftEvent shows a lift with its
 * matched visit and its position within the total count.
 */
using SYNOLIO.Mobile.Client.View;
using SYNOLIO.Mobile.GarvoTra.Client.HardwareIntegration;
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.View
{
    public interface ILiftEventViewerView : IView
    {
        void ShowManualLiftButton(bool showButton);
        void SetTitle(string title);
        Action ShowNextLiftEvent { get; set; }
        Action ShowPreviousLiftEvent { get; set; }
        Action CreateManualLiftEvent { get; set; }
        Action<LiftEventEntity, LiftEventItemMatchEntity> UnLinkLiftEvent { get; set; }
        Action<LiftEventEntity, LiftEventItemMatchEntity> LinkLiftEvent { get; set; }
        void SetLiftEvent(LiftEventEntity liftEvent, RouteVisitEntity matchedRouteVisit, int liftPosition, int totalCount, bool liftDistributionEnabled);
    }
}
