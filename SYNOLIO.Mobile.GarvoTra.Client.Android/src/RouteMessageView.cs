/*
 * Exposes the inherited MessageView as an IRouteMessageView; the only added member is an empty
 * constructor.
 */
using SYNOLIO.Mobile.GarvoTra.Client.Android;
using SYNOLIO.Mobile.GarvoTra.Client.View;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android
{
    public class RouteMessageView : MessageView, IRouteMessageView
    {
        public RouteMessageView()
        {
        }
    }
}
