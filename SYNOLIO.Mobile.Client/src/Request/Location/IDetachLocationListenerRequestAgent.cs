/*
 * Removes a listener given the Action<Location> used when attaching; onDetached is a separate
 * callback with no arguments.
 */
namespace SYNOLIO.Mobile.Client.Request.Location
{
    public interface IDetachLocationListenerRequestAgent : IRequestAgent<DetachLocationListenerRequest>
    {
        void DetachLocationListener(object owner, Action<Location> onLocationChanged,
            Action onDetached);
    }
}
