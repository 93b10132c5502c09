namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    /// <summary>
    /// An enumeration of the possible values for the <code>Picture</code> source.
    /// </summary>
    public enum PictureSourceEnum
    {
        /// <summary>
        /// The source was not set / unspecified.
        /// </summary>
        NotSet = 0,

        /// <summary>
        /// The source is the customer site itself.
        /// </summary>
        Customer = 1,

        /// <summary>
        /// The source is the driver.
        /// </summary>
        Driver = 2,
        Camera = 3,
        Manual = 4,
        Mobile = 5,
        CustomerSignature = Customer,
        DriverSignature = Driver,
        MobileCamera = Camera
    }
}
