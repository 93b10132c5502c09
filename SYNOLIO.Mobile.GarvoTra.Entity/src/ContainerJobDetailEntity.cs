/*
 * Declares a container job detail type that adds no members to JobDetailEntity.
 */
namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    public class ContainerJobDetailEntity : JobDetailEntity
    {

    }
}
