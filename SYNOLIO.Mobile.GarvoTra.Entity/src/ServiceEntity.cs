/*
 * Describes a service by id, description and short name, with an IsDeleted flag. Unlike the
 * agreement entities it reports the TablePriority sync type and asks for no notification on
 * arrival, though it is still persisted. GetDescription returns the full Description, not
 * ShortName.
 */
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    public class ServiceEntity : SYNOLIO.Mobile.Entity.MobileEntity
    {
        public int ServiceId { get; set; }

        public string Description { get; set; }

        public string ShortName { get; set; }


        public bool IsDeleted { get; set; }

        public override int GetId()
        {
            return ServiceId;
        }

        public override SyncTypeEnum GetSyncType()
        {
            return SyncTypeEnum.TablePriority;
        }

        public override bool NotifyOnArrival()
        {
            return false;
        }

        public override bool Persist()
        {
            return true;
        }

        public override void SetId(int id)
        {
            ServiceId = id;
        }

        public override string GetDescription()
        {
            return Description;
        }
    }
}
