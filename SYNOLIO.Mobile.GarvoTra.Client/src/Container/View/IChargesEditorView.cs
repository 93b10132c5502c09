/*
 * Contract for a view that edits job charges and payment details. Both can be set and read back,
 * payment input can be allowed or blocked, and hooks carry recalculation and payment updates.
 */
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.Container.View
{
    public interface IChargesEditorView
    {
        /// <summary>
        /// Sets flag to allow/disallow payment input
        /// </summary>
        void SetIsAllowedPaymentInput(bool isAllowedPaymentInput);

        Action CalculateCharges { get; set; }
        List<JobChargeEntity> GetCharges();
        void SetCharges(List<JobChargeEntity> charges);
        PaymentDetails GetPaymentDetails();
        void SetPaymentDetails(PaymentDetails paymentDetails);

        Action<PaymentDetails> UpdatePaymentDetails { get; set; }
    }
}
