/*
 * Pairs a consumable's expected quantity with an actual quantity that remains null until one is
 * recorded.
 */
using System;

namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    [Serializable]
    public class ExpectedConsumableEntity
    {
        public int ExpectedConsumableEntityId { get; set; }
        public bool IsExpected { get; set; }
        public decimal ExpectedQuantity { get; set; }
        public decimal? ActualQuantity { get; set; }
    }
}
