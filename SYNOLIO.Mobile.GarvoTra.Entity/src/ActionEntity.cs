/*
 * Holds a synced action record with its id, description and type, exposed through the MobileEntity
 * overrides. ActionId is both read by GetId and written by SetId. Sync runs Once, arrival
 * notification and persistence are on, and Description doubles as the list description.
 */
using SYNOLIO.Mobile.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    public class ActionEntity : MobileEntity, IDeletableEntity, IListableEntity
    {
        public enum ActionTypeEnum
        {
            Unspecified = 0,
            Drop,
            Remove,
            Exchange,
            Repair,
            Installation,
            FlexiblePrePriced,
            Transfer,
            /// <summary>
            /// The names from here on that point at other members share that member's value, so
            /// they compare equal and print alike once stored. Collection, Removal and Collect are
            /// 2 like Remove, Delivery is 1, BusinessSpecific and DeliveryAndCollection are 3, and
            /// Reclassify is 4.
            /// </summary>
            Collection = Remove,
            BusinessSpecific = Exchange,
            DeliveryAndCollection = Exchange,
            ExchangeExisting = 11,
            Reclassify = Repair,
            Tip = 13,
            TransferAssetNo = 14,
            Removal = Remove,
            Delivery = Drop,
            Collect = Collection
        }

        public int ActionId { get; set; }

        public string Description { get; set; }

        public ActionTypeEnum ActionType { get; set; }

        public bool IsDeleted { get; set; }

        public override void SetId(int id)
        {
            ActionId = id;
        }

        public override int GetId()
        {
            return ActionId;
        }

        public override SyncTypeEnum GetSyncType()
        {
            return SyncTypeEnum.Once;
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
