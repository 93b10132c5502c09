/*
 * Adds nothing to ContainerTypeMaterialCombinationEntity; it gives the same data a separate,
 * job-specific type.
 */
namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    public class JobContainerTypeMaterialCombination : ContainerTypeMaterialCombinationEntity
    {
    }
}
