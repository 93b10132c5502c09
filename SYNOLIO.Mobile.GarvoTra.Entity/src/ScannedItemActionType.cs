namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    /// <summary>
    /// Indicates what happened to a scanned item.
    /// </summary>
    public enum ScannedItemActionType : int
    {
        /// <summary>
        /// Collected is zero, so an unset value reads as collected.
        /// </summary>
        Collected = 0,
        Delivery = 1,
        LeftOnSite = 2,
        Pick = 3,
        PrePriced = 4,
        Step = Pick,
        Load = Step
    }
}
