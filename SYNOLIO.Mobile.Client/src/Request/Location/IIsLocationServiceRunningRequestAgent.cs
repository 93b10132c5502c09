/*
 * Reports through a bool callback whether the location service is running.
 */
namespace SYNOLIO.Mobile.Client.Request.Location
{
    public interface IIsLocationServiceRunningRequestAgent : IRequestAgent<IsLocationServiceRunningRequest>
    {
        void IsLocationServiceRunning(object owner, Action<bool> isLocationServiceRunningCallback);
    }
}
