/*
 * Stops the location service and reports the outcome through a bool callback.
 */
namespace SYNOLIO.Mobile.Client.Request.Location
{
    public interface IStopLocationServiceRequestAgent : IRequestAgent<StopLocationServiceRequest>
    {
        void StopLocationService(object owner, Action<bool> locationServiceStoppedCallback);
    }
}
