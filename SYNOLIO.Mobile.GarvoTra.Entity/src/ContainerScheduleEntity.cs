/*
 * Declares a container schedule type that adds no members to ScheduleEntity.
 */
namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    public class ContainerScheduleEntity : ScheduleEntity
    {

    }
}
