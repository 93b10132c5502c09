namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    /// <summary>
    /// The source of the completion or rejection of a <code>RouteVisitEntity</code>. Used to identify who has been on the customer site.
    /// </summary>
    public enum RouteVisitActionSource : int
    {
        /// <summary>
        /// The source is not specified.
        /// </summary>
        Unknown = 0,
        /// <summary>
        /// The source is the driver.
        /// </summary>
        Driver = 1,
        /// <summary>
        /// The source is the helper.
        /// </summary>
        Helper = 2,
        NonCustomerPortal = 3,
        OperatorApp = 4
    }
}
