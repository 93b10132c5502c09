/*
 * Context contracts for editing route job costs. The charge and consumable contexts mirror each
 * other: each extends the route job context and the shared CalculateCosts hook, and each takes a
 * list to display and returns the job's items and the extra ones. Each also has hooks to add items
 * by a list of IDs, remove one by ID, and update one by ID with an optional amount.
 */
using SYNOLIO.Mobile.GarvoTra.Client.View;
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.RouteJob.View
{
    public interface IRouteJobChargeContext : IRouteJobContext, IRouteJobCalculateCostsContext
    {
        Action ChargesChanged { get; set; }
        Action<List<int>> AddRouteJobCharges { get; set; }
        Action<int> RemoveRouteJobCharge { get; set; }
        Action<int, decimal?> UpdateRouteJobCharge { get; set; }

        void SetCharges(List<RouteJobCharge> charges);
        List<RouteJobCharge> GetRouteJobCharges();
        List<RouteJobCharge> GetExtraCharges();

        void ShowEditChargeDialog(RouteJobCharge charge);
    }

    public interface IRouteJobConsumablesContext : IRouteJobContext, IRouteJobCalculateCostsContext
    {
        Action ConsumablesChanged { get; set; }
        Action<List<int>> AddRouteJobConsumables { get; set; }
        Action<int, decimal?> UpdateRouteJobConsumable { get; set; }
        Action<int> RemoveRouteJobConsumable { get; set; }

        void SetConsumables(List<RouteJobConsumable> consumables);
        List<RouteJobConsumable> GetConsumables();
        List<RouteJobConsumable> GetExtraConsumables();
    }

    public interface IRouteJobCalculateCostsContext
    {
        Action CalculateCosts { get; set; }
    }

    /// <summary>
    /// A single hook that updates one consumable by ID with an optional amount, separate from the
    /// route job contexts.
    /// </summary>
    public interface IEditConsumableContext
    {
        Action<int, decimal?> UpdateConsumable { get; set; }
    }
}
