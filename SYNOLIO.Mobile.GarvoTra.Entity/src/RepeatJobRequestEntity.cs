/*
 * Models a request to repeat a job, linking an action, a container type and a route job by id. The
 * overrides give RepeatJobRequestId as the id, the SystemParent sync type, and false for both
 * arrival notification and persistence.
 */
namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    public class RepeatJobRequestEntity : SYNOLIO.Mobile.Entity.MobileEntity
    {
        public int RepeatJobRequestId { get; set; }

        public int ActionId { get; set; }

        public int ContainerTypeId { get; set; }
        public int RouteJobId { get; set; }

        public override int GetId()
        {
            return RepeatJobRequestId;
        }

        public override SYNOLIO.Mobile.Entity.SyncTypeEnum GetSyncType()
        {
            return SYNOLIO.Mobile.Entity.SyncTypeEnum.SystemParent;
        }

        public override bool NotifyOnArrival()
        {
            return false;
        }

        public override bool Persist()
        {
            return false;
        }

        public override void SetId(int id)
        {
            RepeatJobRequestId = id;
        }
    }
}
