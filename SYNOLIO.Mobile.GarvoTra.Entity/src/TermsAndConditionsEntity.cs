/*
 * Holds a titled terms-and-conditions text for the mobile interface, keyed by TermsAndConditionsId
 * and deletable through IsDeleted. It syncs as ContainerData with arrival notification and
 * persistence on.
 */
using SYNOLIO.Mobile.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    /// <summary>
    /// Details of Terms and Conditions as transmitted over the mobile interface
    /// </summary>
    public class TermsAndConditionsEntity : MobileEntity, IDeletableEntity
    {
        public int TermsAndConditionsId { get; set; }

        public string Title { get; set; }

        public string Content { get; set; }

        public bool IsDeleted { get; set; }

        /// <summary>
        /// GetId and SetId both work on TermsAndConditionsId; there is no GetDescription override
        /// here, so display text is whatever MobileEntity supplies.
        /// </summary>
        public override int GetId()
        {
            return TermsAndConditionsId;
        }
        public override void SetId(int id)
        {
            this.TermsAndConditionsId = id;
        }
        public override SyncTypeEnum GetSyncType()
        {
            return SyncTypeEnum.ContainerData;
        }
        public override bool NotifyOnArrival()
        {
            return true;
        }
        public override bool Persist()
        {
            return true;
        }
    }
}
