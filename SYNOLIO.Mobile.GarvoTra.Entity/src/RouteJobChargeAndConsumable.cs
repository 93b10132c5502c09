/*
 * Two parallel subclasses add the same expected quantity, optional actual quantity and expected
 * flag to ChargeEntity and ConsumableEntity.
 */
namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    public class RouteJobCharge : ChargeEntity
    {
        public decimal ExpectedQuantity { get; set; }
        public decimal? ActualQuantity { get; set; }
        public bool IsExpected { get; set; }
    }

    public class RouteJobConsumable : ConsumableEntity
    {
        public decimal ExpectedQuantity { get; set; }
        public decimal? ActualQuantity { get; set; }
        public bool IsExpected { get; set; }
    }
}
