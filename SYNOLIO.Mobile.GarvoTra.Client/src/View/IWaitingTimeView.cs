/*
 * Adds SetWaitingTime to the timed-event view's five handlers.
 */
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.View
{
    public interface IWaitingTimeView : ITimedEventView
    {
        void SetWaitingTime(WaitingTimeEntity waitingTime);
    }
}
