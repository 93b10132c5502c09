/*
 * Declares callbacks for a route group with unaccepted callouts: open them, or complete anyway.
 */
using System.Threading.Tasks;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Dialog
{
    public class UnacceptedGroupCalloutsDialog
    {
        public interface IUnacceptedGroupCalloutsDialogContext
        {
            void GoToCallouts(int routeGroupId);

            Task CompleteAnyway(int routeGroupId);
        }
    }
}
