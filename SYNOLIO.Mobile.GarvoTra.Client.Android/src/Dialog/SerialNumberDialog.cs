/*
 * Declares the context that gives a dialog the current route visit.
 */
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Dialog
{
    public class SerialNumberDialog
    {
        public interface ISerialNumberDialogContext
        {
            RouteVisitEntity GetRouteVisit();
        }
    }
}
