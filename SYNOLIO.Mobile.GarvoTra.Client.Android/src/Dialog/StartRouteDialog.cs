/*
 * Declares the callback confirming that a route should start.
 */
namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Dialog
{
    public class StartRouteDialog
    {
        public interface IConfirmStartRouteContext
        {
            void ConfirmStartRoute();
        }
    }
}
