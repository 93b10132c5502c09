/*
 * Declares a collection schedule type that adds no members to ScheduleEntity.
 */
namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    public class CollectionScheduleEntity : ScheduleEntity
    {
    }
}
