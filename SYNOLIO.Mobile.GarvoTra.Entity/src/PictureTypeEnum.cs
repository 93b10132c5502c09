namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    /// <summary>
    /// An enumeration of the possible values for the <code>Picture</code> type.
    /// </summary>
    public enum PictureTypeEnum
    {
        /// <summary>
        /// The type was not set / unspecified.
        /// </summary>
        NotSet = 0,

        /// <summary>
        /// The type is a photo.
        /// </summary>
        Photo = 1,

        /// <summary>
        /// The type is a signature.
        /// </summary>
        Signature = 2,

        /// <summary>
        /// The type is a barcode.
        /// </summary>
        Barcode = 3,

        /// <summary>
        /// The type is a profile picture (i.e., for display somewhere at the top of the driver application).
        /// </summary>
        ProfilePicture = 4,

        /// <summary>
        /// Later types are appended so earlier integer values keep their meaning across stored
        /// pictures.
        /// </summary>
        Document = 5,

        DriverPicture = 6,
        /// <summary>
        /// A signature taken at the destination, kept apart from the ordinary Signature value.
        /// </summary>
        DestinationSignature = 7,
        /// <summary>
        /// Keep this the last member; new picture types go after it with the next number.
        /// </summary>
        Anpr = 8,
    DriverSignature = 9,
    ResourceDisposalCustomerSignature = 10,
    UploadPicture = 11,
    VehicleCheckImage = 12,
    Picture = Photo,
    EventPicture = Photo
}
}
