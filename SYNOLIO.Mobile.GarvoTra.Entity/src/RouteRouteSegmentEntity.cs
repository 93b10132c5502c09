/*
 * Links a route to a route segment by their integer ids. It is a mobile entity keyed by
 * RouteRouteSegmentId that is persisted, raises arrival notifications and syncs under the
 * WorkItemManager sync type.
 */
using SYNOLIO.Mobile.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    public class RouteRouteSegmentEntity : MobileEntity
    {
        public int RouteRouteSegmentId { get; set; }
        
        public int RouteId { get; set; }
        public int RouteSegmentId { get; set; }


        public override int GetId()
        {
            return RouteRouteSegmentId;
        }

        public override void SetId(int id)
        {
            RouteRouteSegmentId = id;
        }

        public override SyncTypeEnum GetSyncType()
        {
            return SyncTypeEnum.WorkItemManager;
        }

        public override bool NotifyOnArrival()
        {
            return true;
        }

        public override bool Persist()
        {
            return true;
        }

    }
}
