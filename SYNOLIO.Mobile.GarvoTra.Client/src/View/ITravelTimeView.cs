/*
 * Contract for a travel-time screen: four handlers assigned from outside, and the entity pushed in
 * with SetTravelTime.
 */
using SYNOLIO.Mobile.Client.View;
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.View
{
    public interface ITravelTimeView : IView
    {
        Action Save { get; set; }
        Action Cancel { get; set; }
        Action SetStartTimeNow { get; set; }
        Action SetEndTimeNow { get; set; }
        void SetTravelTime(TravelTimeEntity travelTimeEntity);
    }
}
