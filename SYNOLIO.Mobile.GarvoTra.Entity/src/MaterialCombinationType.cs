namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    /// <summary>
    /// Indicates the type of material combination.
    /// </summary>
    public enum MaterialCombinationType : int
    {
        /// <summary>
        /// Collect is zero, so an unset value reads as Collect.
        /// </summary>
        Collect = 0,
        Uncollected = 1,
        Delivery = 2,
        Booked = 3,
        Collected = Collect,
        PrePriced = 4
    }
}
