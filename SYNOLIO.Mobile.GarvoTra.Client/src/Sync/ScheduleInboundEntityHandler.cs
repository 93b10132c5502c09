/*
 * Pulls schedules from the server. Before returning them, it copies the historical job records of
 * each existing local schedule onto the incoming schedule with the same ScheduleId. Both pull
 * overloads run the base pull and then this merge, so local history is carried over on every
 * refresh. An incoming schedule with no local match keeps the HistoricalJobRecords it arrived
 * with.
 */
using System.Collections.Generic;
using System.Linq;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.GarvoTra.Client.Settings;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.Client.Broadcast.Entity;
using SYNOLIO.Mobile.Client.Sync.Handler.Wcf;
using SYNOLIO.Mobile.Client.Sync.Offline;
using SYNOLIO.Mobile.Entity;
using SYNOLIO.Security;

namespace SYNOLIO.Mobile.GarvoTra.Client.Sync
{
    public class ScheduleInboundEntityHandler<T> :
        InboundWcfEntityHandler<T> where T : ScheduleEntity,
        new()
    {
        public ScheduleInboundEntityHandler(IBroadcastController broadcastController, ILocalDataManager localDataManager,
             string webServiceUrl, string device, string appVersion, AuthenticationToken authToken, IStringEncryptor encryptor)
            : base(broadcastController, localDataManager, webServiceUrl, device, appVersion, authToken, encryptor, true)
        { }

        protected override IList<T> PullInboundEntities()
        {
            IList<T> newScheduleEntities = base.PullInboundEntities();
            IList<T> newSchedulesToSave = PersistLocalOnlyProperties(newScheduleEntities);
            return newSchedulesToSave;
        }

        public override IList<T> PullInboundEntities(object requestParams)
        {
            IList<T> newScheduleEntities = base.PullInboundEntities(requestParams);
            IList<T> newSchedulesToSave = PersistLocalOnlyProperties(newScheduleEntities);
            return newSchedulesToSave;
        }

        /// <summary>
        /// Changes the incoming entities in place and returns the same list. If either the existing
        /// or the new list is null, nothing is copied. Matching is by ScheduleId, and when several
        /// existing schedules share an id, the first one found is used.
        /// </summary>
        private IList<T> PersistLocalOnlyProperties(IList<T> newEntities)
        {
            Broadcast(new GetAllEntitiesMessage<T>(existingSchedules =>
            {
                if (existingSchedules != null && newEntities != null)
                    foreach (T newItem in newEntities)
                    {
                        ScheduleEntity existingSchedule = existingSchedules.FirstOrDefault(s => s.ScheduleId == newItem.ScheduleId);
                        if (existingSchedule != null)
                            //Historical jobs are managed locally
                            newItem.HistoricalJobRecords = existingSchedule.HistoricalJobRecords;
                    }
            }));
            return newEntities;
        }
    }
}
