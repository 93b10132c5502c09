namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    /// <summary>
    /// Indicates the level of the information flag.
    /// </summary>
    public enum FlagLevel : int
    {
        /// <summary>
        /// Indicates the flag is an information flag.
        /// </summary>
        Information = 0,
        /// <summary>
        /// Indicates the flag is important.
        /// </summary>
        Important = 1,
        /// <summary>
        /// Indicates the flag is critical.
        /// </summary>
        Critical = 2,
        Orange = Important,
        Red = Critical,
        Possible = Information,
        Informational = Information
    }
}
