/*
 * Editor view contract for flexible pre-priced collection jobs. The presenter fills the container
 * types, materials and combination lists. The view reports removing a combination by an integer,
 * and updating one, through callbacks.
 */
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.Collection.View
{
    public interface IFlexiblePrePricedJobEditorView : ICollectionJobEditorView
    {
        Action<int> RemoveCombination { get; set; }
        Action<JobContainerTypeMaterialCombination> UpdateCombination { get; set; }
        void SetFlexiblePrePricedContainerTypes(List<ContainerTypeEntity> flexiblePrePricedContainerTypes);
        void SetFlexiblePrePricedMaterials(List<MaterialEntity> flexiblePrePricedMaterials);
        void SetExtraCombinations(List<JobContainerTypeMaterialCombination> extraCombinations);
        void SetCombinations(List<JobContainerTypeMaterialCombination> combinations);
    }
}
