/*
 * Delivers one location to the callback; the flag says whether to wait for a valid location.
 */
namespace SYNOLIO.Mobile.Client.Request.Location
{
    public interface IGetCurrentLocationRequestAgent : IRequestAgent<GetCurrentLocationRequest>
    {
        void GetCurrentLocation(object owner, bool waitForValidLocation, Action<Location> locationGainedCallback);
    }
}
