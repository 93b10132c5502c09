/*
 * Handles a single schedule message and sends it by broadcasting a request to post a copy of the
 * entity.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.GarvoTra.Client.View;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Broadcast.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client
{
    public class ScheduleMessageController : MessageController<IScheduleMessageView>
    {
        #region Constructors

        public ScheduleMessageController(
            IBroadcastController controller,
            IToaster toaster)
            : base(controller, toaster)
        {

        }

        #endregion

        #region Methods
        
        protected override void SendMessage(IMessage message)
        {
            // A message that is not a ScheduleMessageEntity yields null here and is not sent.
            var scheduleMessage = message as ScheduleMessageEntity;
            if (scheduleMessage != null)
            {
                BroadcastController.BroadcastMessage(new PostCopyEntityMessage<ScheduleMessageEntity>(scheduleMessage));
            }
        }
        #endregion
    }
}
