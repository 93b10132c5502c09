namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    /// <summary>
    /// Indicates the type of action for an internal breakdown.
    /// </summary>
    public enum ActionType : int
    {
        /// <summary>
        /// Indicates that the action hasn't yet been specified.
        /// </summary>
        Unspecified = 0,
        /// <summary>
        /// Values are exchanged as integers between the device and the office, so existing numbers
        /// must not change.
        /// </summary>
        Drop = 1,
        Remove = 2,
        Exchange = 3,
        Repair = 4,
        Installation = 5,
        FlexiblePrePriced = 6,
        Transfer = 7,
        Collection = Remove,
        DeliveryAndCollection = Exchange,
        ExchangeExisting = Exchange,
        RemoveExisting = Remove,
        RepairExisting = Repair,
        TransferAssetNo = 13,
        SaveFile = 14,
        Removal = Remove,
        Delivery = Drop,
        Install = Installation,
        FlexiblePrePricedCollection = FlexiblePrePriced,
        Collect = Collection,
        Deliver = Drop,
        Pickup = Collection,
        PickupDelivery = 9,
        Medium = Unspecified,
        Tip = 15,
        Other = 16,
        WayPoint = 17,
        Refuel = 18,
        Move = 19,
        Job = 20
    }
}
