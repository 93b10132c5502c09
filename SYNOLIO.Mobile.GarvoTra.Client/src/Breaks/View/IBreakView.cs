/*
 * View contract for a break screen: shows break type and start time, and reports closing and
 * ending through callbacks.
 */
using SYNOLIO.Mobile.Client.View;
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.Breaks.View
{
    public interface IBreakView : IView
    {
        Action OnViewClosed { get; set; }
        Action OnBreakEnd { get; set; }
        void SetTitle(BreakTypeEnum breakType);
        void SetStartTime(DateTime time);
    }
}
