using SYNOLIO.Mobile.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    /// <summary>
    /// Global payment type. The id is nullable, unlike most entities.
    /// </summary>
    public class PaymentTypeEntity : MobileEntity, IDeletableEntity
    {
        public int? PaymentTypeId { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// Used when the description for this payment type is created by the system.
        /// This is used internally by the system to get around language restrictions
        /// issues, and should not be displayed to the user.
        /// </summary>
        public bool IsSystemPayment { get; set; }

        public bool IsDeleted { get; set; }

        public override int GetId()
        {
            // Throws InvalidOperationException if PaymentTypeId is null, so only call this once an
            // id has been set.
            return PaymentTypeId.Value;
        }

        public override void SetId(int id)
        {
            PaymentTypeId = id;
        }

        public override SyncTypeEnum GetSyncType()
        {
            return SyncTypeEnum.Global;
        }

        public override bool NotifyOnArrival()
        {
            return true;
        }

        public override bool Persist()
        {
            return true;
        }

        public override string GetDescription()
        {
            return Description;
        }
    }
}
