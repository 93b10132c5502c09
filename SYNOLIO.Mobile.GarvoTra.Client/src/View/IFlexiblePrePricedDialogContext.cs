using System;
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.View
{
    /// <summary>
    /// Edits the three combination lists; removal passes the combination's Id.
    /// </summary>
    public interface IFlexiblePrePricedDialogContext
    {
        /// <summary>
        /// Action to remove a <see cref="JobContainerTypeMaterialCombination"/> 
        /// </summary>
        /// <remarks>Returns the Id</remarks>
        Action<int> RemoveCombination { get; set; }

        /// <summary>
        /// Action to update a <see cref="JobContainerTypeMaterialCombination"/> 
        /// </summary>
        Action<JobContainerTypeMaterialCombination> UpdateCombination { get; set; }

        /// <summary>
        /// Action to remove a <see cref="JobContainerTypeMaterialCombination"/> from the uncollected list
        /// </summary>
        /// <remarks>Returns the Id</remarks>
        Action<int> RemoveUncollectedCombination { get; set; }

        /// <summary>
        /// Action to update a <see cref="JobContainerTypeMaterialCombination"/> from the uncollected list
        /// </summary>
        Action<JobContainerTypeMaterialCombination> UpdateUncollectedCombination { get; set; }

        /// <summary>
        /// Action to remove a <see cref="JobContainerTypeMaterialCombination"/> from the delivery list
        /// </summary>
        /// <remarks>Returns the Id</remarks>
        Action<int> RemoveDeliveryCombination { get; set; }

        /// <summary>
        /// Action to update a <see cref="JobContainerTypeMaterialCombination"/> from the delivery list
        /// </summary>
        Action<JobContainerTypeMaterialCombination> UpdateDeliveryCombination { get; set; }

    }
}
