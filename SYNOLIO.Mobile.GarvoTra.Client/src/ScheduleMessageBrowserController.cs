/*
 * Lists and opens the messages that belong to one schedule by sending requests over the broadcast
 * controller. GetMessages asks for every ScheduleMessageEntity and passes on only those whose
 * ScheduleId matches this controller's. OpenMessage shows a ScheduleMessageController with an
 * "IsNew" flag and the message, and SendMessage posts a copy of a schedule message. ScheduleId
 * should be set before these calls, because both the filter and new messages use it.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.GarvoTra.Client.View;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Broadcast.Controller;
using SYNOLIO.Mobile.Client.Broadcast.Entity;
using SYNOLIO.Mobile.Client.Controller;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SYNOLIO.Mobile.GarvoTra.Client
{
    public class ScheduleMessageBrowserController : MessageBrowserController<IScheduleMessageBrowserView>
    {
        #region Properties

        /// <summary>
        /// Defaults to 0 until it is assigned, so the list would then show only entities whose
        /// ScheduleId is 0.
        /// </summary>
        public int ScheduleId { get; set; }

        #endregion

        #region Constructors

        public ScheduleMessageBrowserController(
            IBroadcastController controller,
            IToaster toaster)
            : base(controller, toaster)
        {

        }

        #endregion

        #region methods

        protected override void GetMessages(Action<IList<IMessage>> callback)
        {
            // With a null callback no request is broadcast at all.
            if(callback != null)
            {
                BroadcastController.BroadcastMessage(new GetAllEntitiesMessage<ScheduleMessageEntity>((scheduleMessages) =>
                {
                    // Filtering happens after all entities arrive; with ScheduleId 5, only
                    // entities whose ScheduleId is 5 are kept.
                    IEnumerable<ScheduleMessageEntity> scheduleMessageEntities = scheduleMessages.Where(sm => sm.ScheduleId==this.ScheduleId);
                    callback(scheduleMessageEntities.Cast<IMessage>().ToList());
                }));
            }
        }

        protected override void OpenMessage(IMessage message, bool isNew)
        {
            if(message == null && isNew)
            {
                // Builds a new message only when none was given and isNew is true; it is outbound,
                // tied to this schedule, and gets a fresh GUID.
                message = new ScheduleMessageEntity() { MessageDirection = MessageDirectionEnum.Outbound, ScheduleId = ScheduleId, GUID = Guid.NewGuid()};
            }

            var args = new Dictionary<string, object>
            {
                {"IsNew", isNew},
                {"Message", message}
            };

            BroadcastController.BroadcastMessage(new ShowControllerMessage<ScheduleMessageController>(this, args));
            
        }

        protected override void SendMessage(IMessage message)
        {
            // Messages of any other type are dropped without being sent.
            var scheduleMessage = message as ScheduleMessageEntity;
            if (scheduleMessage != null)
            {
                BroadcastController.BroadcastMessage(new PostCopyEntityMessage<ScheduleMessageEntity>(scheduleMessage));
            }
        }
        #endregion
    }
}
