/*
 * Starts the location service with a check interval in milliseconds; a bool callback reports the
 * start.
 */
namespace SYNOLIO.Mobile.Client.Request.Location
{
    public interface IStartLocationServiceRequestAgent : IRequestAgent<StartLocationServiceRequest>
    {
        void StartLocationService(object owner, int checkLocationMilliseconds, Action<bool> locationServiceStartedCallback);
    }
}
