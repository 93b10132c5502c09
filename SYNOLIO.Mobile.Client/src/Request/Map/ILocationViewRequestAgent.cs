/*
 * Requests a location view built from NavigationRequestOptions; the callback takes no arguments.
 */
namespace SYNOLIO.Mobile.Client.Request.Map
{
    public interface ILocationViewRequestAgent : IRequestAgent<LocationViewRequest>
    {
        void RequestLocationView(object owner, NavigationRequestOptions options, Action callBack);
    }
}
