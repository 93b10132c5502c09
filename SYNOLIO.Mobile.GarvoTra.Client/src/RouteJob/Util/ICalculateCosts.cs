/*
 * Internal contract that turns a route job, its charges and its consumables into a charge
 * breakdown list.
 */
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.RouteJob.Util
{
    internal interface ICalculateCosts
    {
        List<ChargeBreakdownEntity> CalculateCosts(RouteJobEntity routeJob, List<RouteJobCharge> charges, List<RouteJobConsumable> consumables);
    }
}
