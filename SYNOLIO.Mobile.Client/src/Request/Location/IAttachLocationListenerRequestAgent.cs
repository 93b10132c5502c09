/*
 * Registers onLocationChanged, with a flag for receiving only valid locations; keep that same
 * delegate, because detaching takes it as a parameter.
 */
namespace SYNOLIO.Mobile.Client.Request.Location
{
    public interface IAttachLocationListenerRequestAgent : IRequestAgent<AttachLocationListenerRequest>
    {
        void AttachLocationListener(object owner, bool onlyValidLocations, Action<Location> onLocationChanged,
            Action onAttached);
    }
}
