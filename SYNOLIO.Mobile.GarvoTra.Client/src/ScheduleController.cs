namespace SYNOLIO.Mobile.GarvoTra.Client
{
    using SYNOLIO.Broadcast;
    using SYNOLIO.Mobile.GarvoTra.Client.View;
    using SYNOLIO.Mobile.Client;

    /// <summary>
    /// Controls interaction between View and Model
    /// </summary>
    public abstract class ScheduleController : ScheduleController<IScheduleView>
    {
        /// <summary>
        /// Primary constructor for this controller.
        /// </summary>
        /// <param name="broadcastController">Provides access to broadcast methods for sending and recieving updates on the Broadcast Id's that we are interested in.</param>
        /// <param name="toaster">Used to send messages to user that are authorative.</param>
        protected ScheduleController(IBroadcastController broadcastController, IToaster toaster)
            : base(broadcastController, toaster)
        {
        }
    }
}
