/*
 * Holds one line of a charge breakdown: the quantity and rate inputs, plus the stored amount, tax
 * and surcharge.
 */
using System;

namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    [Serializable]
    public class ChargeBreakdownEntity
    {
        public string Name { get; set; }

        public string Description { get; set; }

        public decimal Quantity { get; set; }

        public decimal Rate { get; set; }

        public string RateTypeDescription { get; set; }

        public decimal MinimumCharge { get; set; }

        public decimal Amount { get; set; }

        public decimal TaxAmount { get; set; }

        public decimal SurchargeAmount { get; set; }

        public decimal TotalAmount
        {
            // Computed on each read from the three stored parts only, e.g. 10 + 2 + 1 gives 13.
            // Quantity, Rate and MinimumCharge take no part.
            get { return Amount + TaxAmount + SurchargeAmount; }
        }
    }
}
