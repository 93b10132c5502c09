/*
 * Re-queues completed route visits and lift events for sending to the server again, but only those
 * whose timestamps fall inside a date window taken from the command payload.
 */
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Sync;
using SYNOLIO.Mobile.GarvoTra.Client.Sync.RemoteCommands;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Entity;
using SYNOLIO.Mobile.Entity.Util;
using System;
using System.Linq;

using DataEntity = SYNOLIO.Mobile.Entity;
namespace SYNOLIO.Mobile.GarvoTra.Client.Sync.RequestProcessors
{
    public class ResendRequestCommand : IRemoteCommand
    {
        private readonly IMobileEntityManager mobileEntityManager;
        private readonly DataEntity.RemoteCommand data;
        const string DateTimeFormat = "yyyy-MM-ddTHH:mm:ss.fffZ";
        public ResendRequestCommand(IMobileEntityManager mobileEntityManager, DataEntity.RemoteCommand data)
        {
            this.mobileEntityManager = mobileEntityManager;
            this.data = data;
        }
        public void Execute(object parameter)
        {
            var rawStartDate = data.Payload["StartDate"];
            // Text that DateTime.Parse cannot read throws here, before anything is resent.
            var startDate = DateTime.Parse(rawStartDate);

            // Without EndDate, the window runs to one day past the current local time, so
            // everything completed since StartDate is included.
            var endDate = data.Payload.ContainsKey("EndDate") ? DateTime.Parse(data.Payload["EndDate"]) : DateTime.Now.AddDays(1);

            var routeVisitEntities = mobileEntityManager.GetAll<RouteVisitEntity>(EntityQueue.Completed)
            .Where(p => p.CompletedTimestamp >= startDate && p.CompletedTimestamp <= endDate)
            .ToList();

            mobileEntityManager.ReSend(routeVisitEntities);

            // Route visits use inclusive bounds, but lift events use exclusive ones, so a lift
            // event stamped exactly at StartDate or EndDate is not resent.
            var liftEventEntities = mobileEntityManager.GetAll<LiftEventEntity>(EntityQueue.Completed)
            .Where(p => p.CollectionTimeStamp > startDate && p.CollectionTimeStamp < endDate)
            .ToList();

            mobileEntityManager.ReSend(liftEventEntities);
        }
    }
}
