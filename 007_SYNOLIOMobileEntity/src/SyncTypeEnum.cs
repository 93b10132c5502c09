namespace SYNOLIO.Mobile.Entity
{
    /// <summary>
    /// The sync type enum.
    /// </summary>
    public enum SyncTypeEnum
    {
        /// <summary>
        /// The in one time.
        /// </summary>
        InOneTime,

        /// <summary>
        /// The in.
        /// </summary>
        In,

        /// <summary>
        /// The out.
        /// </summary>
        Out,

        /// <summary>
        /// InOut has no comment. The values are implicit, so InOut is 3.
        /// </summary>
        InOut
    }
}
