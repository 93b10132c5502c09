/*
 * Carries payment figures: the total charged and received, up to two cheques with amounts and
 * numbers, and a cash amount.
 */
namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    public class PaymentDetails
    {
        public decimal TotalCharge { get; set; }
        public decimal TotalReceived { get; set; }

        public decimal ChequeOneAmount { get; set; }
        public string ChequeOneNumber { get; set; }

        public decimal ChequeTwoAmount { get; set; }
        public string ChequeTwoNumber { get; set; }

        public decimal CashAmount { get; set; }
    }
}
