using System.Collections.Generic;
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.RouteJob.Util
{
    /// <summary>
    /// This helper class calculate the amount for given route job's charges, consumables
    /// </summary>
    public class DefaultCostsHelper : ICalculateCosts
    {
        /// <summary>
        /// Calculates the amount for the given line charge and consumable items
        /// </summary>
        /// <param name="routeJob">Route Job entity</param>
        /// <param name="charges">Collection line charges</param>
        /// <param name="consumables">Collection of consumable items</param>       
        public List<ChargeBreakdownEntity> CalculateCosts(RouteJobEntity routeJob, List<RouteJobCharge> charges, List<RouteJobConsumable> consumables)
        {
            // Always returns null, so the "ELEMOS" and "Default" paths announce a total of 0 and
            // give callers a null list.
            return null;
        }

    }
}
