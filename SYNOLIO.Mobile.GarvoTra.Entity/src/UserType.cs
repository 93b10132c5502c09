namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    /// <summary>
    /// Indicates the type of user - driver or helper, or unspecified is for internal testing.
    /// </summary>
    public enum UserType : int
    {
        /// <summary>
        /// Indicates that the type is unspecified (maybe for testing?)
        /// </summary>
        UnSpecified = 0,
        /// <summary>
        /// Indicates the the user is a driver.
        /// </summary>
        Driver = 1,
        /// <summary>
        /// Indicates that the user is a helper.
        /// </summary>
        Helper = 2,
        User = 3
    }
}
