/*
 * Syncs schedules both ways together with their child jobs. Jobs go through the supplied job
 * handler, and inbound pulls go through a ScheduleInboundEntityHandler. When a schedule completes,
 * the base completion runs first, and then the schedule's message entities are looked up and each
 * one is deleted locally.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.Client.Broadcast.Entity;
using SYNOLIO.Mobile.Client.Sync.Handler.Wcf;
using SYNOLIO.Mobile.Entity;
using SYNOLIO.Mobile.Client.Sync.Offline;
using SYNOLIO.Security;
using SYNOLIO.Mobile.Client.IO;
using SYNOLIO.Mobile.Client.Broadcast.IO;

namespace SYNOLIO.Mobile.GarvoTra.Client.Sync
{
    public class ScheduleEntityHandler<ScheduleType, ChildJobType> : ParentStatusAwareTwoWayWcfEntityHandler<ScheduleType, ChildJobType>
        where ScheduleType : ScheduleEntity, new()
        where ChildJobType : JobEntity, new()
    {
        public ScheduleEntityHandler(IBroadcastController broadcastController, ILocalDataManager dataManager,
            string serverAddress, string deviceName, string applicationVersion, AuthenticationToken authToken,
            bool sendSeparately, IStringEncryptor stringEncrypter,
            StatusAwareTwoWayWcfEntityHandler<ChildJobType> jobHandler)
            : base(broadcastController, dataManager, serverAddress, deviceName, applicationVersion, authToken,
            sendSeparately, stringEncrypter, jobHandler, new ScheduleInboundEntityHandler<ScheduleType>(broadcastController,
                dataManager, serverAddress, deviceName, applicationVersion, authToken, stringEncrypter))
        { }

        /// <summary>
        /// Messages are cleared only after base.Complete has run for the schedule.
        /// </summary>
        public override void Complete(ScheduleType item)
        {
            base.Complete(item);
            RemoveMessages(item);
        }

        /// <summary>
        /// Finds the messages by using the schedule as their parent template, and deletes them one
        /// by one from inside the lookup callback.
        /// </summary>
        protected void RemoveMessages(ScheduleType schedule)
        {
            Broadcast(new GetEntitiesByParentTemplateMessage<ScheduleMessageEntity>(schedule, messages =>
            {
                foreach (ScheduleMessageEntity m in messages)
                    Broadcast(new DeleteEntityMessage<ScheduleMessageEntity>(m, false));
            }, null));
        }
    }
}
