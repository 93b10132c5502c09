/*
 * Holds one charge's expected quantity, keyed by ChargeId, next to an actual quantity that stays
 * null until it is set.
 */
using System;

namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    [Serializable]
    public class ExpectedChargeEntity
    {
        public int ChargeId { get; set; }
        public bool IsExpected { get; set; }
        public decimal ExpectedQuantity { get; set; }
        public decimal? ActualQuantity { get; set; }
    }
}
