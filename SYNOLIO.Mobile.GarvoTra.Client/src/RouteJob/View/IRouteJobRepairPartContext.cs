using System.Collections.Generic;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.GarvoTra.Client.View;
using SYNOLIO.Mobile.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.RouteJob.View
{
    /// <summary>
    /// Repair part screen; parts are handled through IConsumable.
    /// </summary>
    public interface IRouteJobRepairPartContext : IRouteJobContext
    {
        /// <summary>
        /// Called when the view has a new part selected
        /// </summary>
        void PartSelected(IConsumable part);

        /// <summary>
        /// Populates the data on the view
        /// </summary>
        void SetParts(List<IConsumable> parts);

        /// <summary>
        /// Gets a list of parts
        /// </summary>
        /// <returns>List of parts</returns>
        List<IConsumable> GetParts();
    }
}
