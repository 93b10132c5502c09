/*
 * Adds a NewOrder callback to the schedule view contract.
 */
using SYNOLIO.Mobile.GarvoTra.Client.View;

namespace SYNOLIO.Mobile.GarvoTra.Client.Street.View
{
    public interface IStreetScheduleView : IScheduleView
    {
        Action NewOrder { get; set; }
    }
}
