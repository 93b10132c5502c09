/*
 * Shows a controller chosen by its Type, tagged with a request id that the caller supplies.
 */
using SYNOLIO.Mobile.Client.Controller;

namespace SYNOLIO.Mobile.Client.Request.Controller
{
    public interface IShowControllerRequestAgent : IRequestAgent<ShowControllerRequest>
    {
        void ShowController(object owner, int requestId, Type controllerType);
    }
}
