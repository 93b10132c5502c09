namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    /// <summary>
    /// Indicates the source for a Job Group
    /// </summary>
    public enum JobGroupType : int
    {
        /// <summary>
        /// The
        /// group
        /// is
        /// for
        /// a
        /// Brokerage
        /// item
        /// </summary>
        Brokerage = 1,
        ManualWeight = 2,
        RunGroupForPickUp = 3,
        Transfer = 4,
        Trip = 5,
        MaterialSale = 6,
        NoDisposalPicking = 7
    }
}
