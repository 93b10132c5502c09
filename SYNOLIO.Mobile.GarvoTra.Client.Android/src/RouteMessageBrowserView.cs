/*
 * Exposes the inherited MessageBrowserView as an IRouteMessageBrowserView; its body holds only an
 * empty parameterless constructor.
 */
using SYNOLIO.Mobile.GarvoTra.Client.Android;
using SYNOLIO.Mobile.GarvoTra.Client.View;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android
{
    public class RouteMessageBrowserView : MessageBrowserView, IRouteMessageBrowserView
    {
        public RouteMessageBrowserView()
        {
        }
    }
}
