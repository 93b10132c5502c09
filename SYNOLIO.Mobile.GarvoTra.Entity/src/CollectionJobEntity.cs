/*
 * Declares a collection job type that adds no members to JobEntity.
 */
namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    public class CollectionJobEntity : JobEntity
    {
    }
}
