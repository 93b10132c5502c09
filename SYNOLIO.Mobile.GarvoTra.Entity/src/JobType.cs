namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    /// <summary>
    /// Indicates the type of job.
    /// </summary>
    public enum JobType : int
    {
        /// <summary>
        /// Indicates that the job type is unspecified.
        /// </summary>
        Unspecified = 0,

        /// <summary>
        /// Indicates that the job type is a delivery.
        /// </summary>
        Delivery = 1,

        /// <summary>
        /// Indicates that the job type is a removal.
        /// </summary>
        Removal = 2,

        /// <summary>
        /// Indicates that the job type is an exchange.
        /// </summary>
        Exchange = 3,

        /// <summary>
        /// Indicates that the job type is a repair.
        /// </summary>
        Repair = 4,

        /// <summary>
        /// Indicates that the job type is an installation.
        /// </summary>
        Installation = 5,

        /// <summary>
        /// Indicates that the job type is a collection.
        /// </summary>
        Collection = 6,

        /// <summary>
        /// Indicates that the job type is a flexible pre priced work item.
        /// </summary>
        FlexiblePrePriced = 7,

        /// <summary>
        /// Indicates that the job type represents a scan.
        /// </summary>
        Scan = 8,

        /// <summary>
        /// Indicates that the job type is a nested job.
        /// </summary>
        Nested = 9,

        /// <summary>
        /// Indicates that the job type is a transfer job.
        /// </summary>
        Transfer = 10,

        /// <summary>
        /// Indicates that the job type is a material sale.
        /// </summary>
        MaterialSale = 11,

        /// <summary>
        /// Added at the end so the integer values already in use keep their meaning.
        /// </summary>
        GateArrival = 12,
        BrokerageTransfer = 13,
        Buy = 14,
        Charge = 15,
        CollectionDuringVisit = 16,
        ConOut = 17,
        ContainerEmpty = 18,
        ContainerReturn = 19,
        Out = 20,
        TruckloadOfBuy = 21,
        TruckloadOfNothing = 22,
        Tyre = 23,
        Drop = Delivery,
        ContainerDelivery = Delivery,
        ScannedItem = Scan,
        Cash = 24,
        CollectAndDeliver = 25,
        CollectionDelivery = 26,
        Empty = 27,
        EmptyAndReplace = 28,
        FlexiblePrePricedCombination = 29,
        ItemScanned = 30,
        LMT_OnTheFly = 31,
        LMT_PrePicked = 32,
        MultiCollect = 33,
        New = 34,
        Other = 35,
        Pickup = 36,
        RWMT_OnTheFly = 37,
        RWMT_PrePicked = 38,
        Recycling = 39,
        Return = 40,
        Swap = 41,
        SwapAndRemove = 42,
        WalkBy = 43,
        Waste = 44,
        Yard = 45,
        YardToSite = 46,
        Open = 47,
        UnscheduledSwap = 48,
        UnscheduledExchange = 49,
        COLLECTION = Collection,
        DELIVERY = Delivery,
        REMOVAL = Removal,
        EXCHANGE = Exchange,
        REPAIR = Repair,
        INSTALLATION = Installation,
        FLEXIBLE = FlexiblePrePriced,
        SCAN = Scan,
        MATERIALSALE = MaterialSale,
        Collect = Collection,
        CHECKLIST = 50,
        KEYPAD = 51,
        LiftStack = 52,
        LiftPan = 53,
        FillLocation = 54,
        SortBin = 55,
        Station = 56,
        Standby = 57,
        Reset = 58,
        Withdraw = 59,
        ReplaceBag = 60,
        Move = 61,
        Deliver = Delivery,
        ExchangeIn = Exchange,
        Bulk = 62,
        Tip = 63,
        ExchangeOut = 64,
        Skip = 65,
        Toilet = 66,
        Cleansing = 67,
        BulkTip = 68,
        Stockpile = 69,
        Replenishment = 70
    }
}
