/*
 * Combines the collection job context with the flexible pre-priced dialog context. It adds setters
 * for the allowed container types and materials and for the job's container type and material
 * combinations, both normal and extra. It also reads the combinations back, shows one in a dialog
 * and exposes a CombinationsChanged hook.
 */
using SYNOLIO.Mobile.GarvoTra.Client.View;
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.Collection.View
{
    public interface IFlexiblePrePricedJobContext : ICollectionJobContext, IFlexiblePrePricedDialogContext
    {
        Action CombinationsChanged { get; set; }
        void SetFlexiblePrePricedContainerTypes(List<ContainerTypeEntity> flexiblePrePricedContainerTypes);
        void SetFlexiblePrePricedMaterials(List<MaterialEntity> flexiblePrePricedMaterials);

        void SetCombinations(List<JobContainerTypeMaterialCombination> combinations);
        void SetExtraCombinations(List<JobContainerTypeMaterialCombination> extraCombinations);
        List<JobContainerTypeMaterialCombination> GetContainerJobCombinations();
        void ShowCombinationDialog(JobContainerTypeMaterialCombination combination);
    }
}
