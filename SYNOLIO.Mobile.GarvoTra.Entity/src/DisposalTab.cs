namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    /// <summary>
    /// The disposal tab to display (Weight, Volume)
    /// </summary>
    public enum DisposalTab
    {
        /// <summary>
        /// Weight Tab
        /// </summary>
        Weight = 0,
        /// <summary>
        /// Volume Tab
        /// </summary>
        Volume
    }
}
