namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    /// <summary>
    /// Indicates how a route job should be paid for.
    /// </summary>
    public enum RouteJobPaymentType : int
    {
        /// <summary>
        /// Payment will be collected by cash.
        /// </summary>
        Cash = 0,
        /// <summary>
        /// Payment will be collected by card.
        /// </summary>
        Card = 1,
        /// <summary>
        /// Payment will be collected by cheque.
        /// </summary>
        Cheque = 2,
        Other = 3
    }
}
