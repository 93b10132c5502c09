using System;
using SYNOLIO.Mobile.GarvoTra.Client.View;
using System.Collections.Generic;
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.RouteJob.View
{
    /// <summary>
    /// Flexible pre-priced job screen; it keeps three separate lists (collected, uncollected and
    /// delivery), each with its own setter, getter and detail view.
    /// </summary>
    public interface IRouteJobFlexiblePrePricedContext : IRouteJobContext, IFlexiblePrePricedDialogContext
    {
        /// <summary>
        /// Occurs when the combinations are changed
        /// </summary>
        event EventHandler CombinationsChanged;

        /// <summary>
        /// Called when the view selects a combination's details to view
        /// </summary>
        Action<JobContainerTypeMaterialCombination> CombinationSelected { get; set; }

        /// <summary>
        /// Whether the delivery list is filled from scanned items.
        /// </summary>
        bool FillDeliveryScannedItems { get; set; }

        /// <summary>
        /// Populates the data on the view
        /// </summary>
        void SetFlexiblePrePricedContainerTypes(List<ContainerTypeEntity> flexiblePrePricedContainerTypes);

        /// <summary>
        /// Populates the data on the view
        /// </summary>
        void SetFlexiblePrePricedMaterials(List<MaterialEntity> flexiblePrePricedMaterials);

        /// <summary>
        /// Populates the data on the view
        /// </summary>
        void SetCombinations(List<JobContainerTypeMaterialCombination> combinations);

        /// <summary>
        /// Populates the data on the view
        /// </summary>
        void SetUncollectedCombinations(List<JobContainerTypeMaterialCombination> combinations);

        /// <summary>
        /// Populates the data on the view
        /// </summary>
        void SetDeliveryCombinations(List<JobContainerTypeMaterialCombination> combinations);

        /// <summary>
        /// Gets a list of combinations
        /// </summary>
        /// <returns>List of combinations</returns>
        List<JobContainerTypeMaterialCombination> GetCombinations();

        /// <summary>
        /// Gets a list of uncollected combinations
        /// </summary>
        /// <returns>List of uncollected combinations</returns>
        List<JobContainerTypeMaterialCombination> GetUncollectedCombinations();

        /// <summary>
        /// Gets a list of delivery combinations
        /// </summary>
        /// <returns>List of delivery combinations</returns>
        List<JobContainerTypeMaterialCombination> GetDeliveryCombinations();

        /// <summary>
        /// Shows the details of a given combination
        /// </summary>
        /// <param name="combination">combination to view</param>
        /// <param name="isRecordSummaryQuantity"></param>
        void ShowCombinationDetails(JobContainerTypeMaterialCombination combination, bool isRecordSummaryQuantity = false);

        /// <summary>
        /// Shows the details of a given uncollected combination
        /// </summary>
        /// <param name="combination">uncollected combination to view</param>
        void ShowUncollectedCombinationDetails(JobContainerTypeMaterialCombination combination);

        /// <summary>
        /// Shows the details of a given delivery combination
        /// </summary>
        /// <param name="combination">delivery combination to view</param>
        void ShowDeliveryCombinationDetails(JobContainerTypeMaterialCombination combination);
    }
}
