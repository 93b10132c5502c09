/*
 * Lists history owner kinds; CollectionRoute shares Route's value 1.
 */
namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    public enum HistoryOwnerType : int
    {
        Route = 1,
        CollectionSchedule = 2,
        ContainerSchedule = 3,
        CollectionRoute = Route
    }
}
