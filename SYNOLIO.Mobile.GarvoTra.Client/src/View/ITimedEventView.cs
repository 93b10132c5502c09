/*
 * Contract for a screen that edits a start and end time through five handlers assigned from
 * outside.
 */
using SYNOLIO.Mobile.Client.View;

namespace SYNOLIO.Mobile.GarvoTra.Client.View
{
    public interface ITimedEventView : IView
    {
        Action Save { get; set; }
        Action Cancel { get; set; }
        Action SetStartTimeNow { get; set; }
        Action SetEndTimeNow { get; set; }
        Action Reset { get; set; }
    }
}
