using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client.View;

namespace SYNOLIO.Mobile.Client.Controller
{
    /// <summary>
    /// Closes the generic base over IDemoConfigurationView; all behaviour sits in the base class.
    /// </summary>
    public class DemoConfigurationController : DemoConfigurationController<IDemoConfigurationView>
    {
        public DemoConfigurationController(IBroadcastController broadcastController, IToaster toaster) : base(broadcastController, toaster)
        {
        }
    }
}
