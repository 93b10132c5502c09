/*
 * Installation screen listing charges, consumables and payments set by the caller. Add hooks take
 * integer lists, and update hooks take an integer and an optional decimal. Charge and consumable
 * removal take an integer, payment removal takes a Guid, and payment update passes a whole
 * RouteJobPayment.
 */
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.RouteJob.View
{
    public interface IRouteJobInstallationView : IRouteJobView
    {
        Action<List<int>> AddRouteJobCharges { get; set; }
        Action<List<int>> AddRouteJobConsumables { get; set; }
        Action<int, decimal?> UpdateRouteJobCharge { get; set; }
        Action<int> RemoveRouteJobCharge { get; set; }
        Action<int> RemoveRouteJobConsumable { get; set; }
        Action<int, decimal?> UpdateRouteJobConsumable { get; set; }
        Action CalculateCosts { get; set; }
        Action<RouteJobPayment> UpdateRouteJobPayment { get; set; }
        Action<Guid> RemoveRouteJobPayment { get; set; }
        void SetCharges(List<RouteJobCharge> charges);
        void SetConsumables(List<RouteJobConsumable> consumables);
        void SetPayments(List<RouteJobPayment> payments);
    }
}
