namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    /// <summary>
    /// Zero means no type was given, so consumers must not assume an image or PDF.
    /// </summary>
    public enum MimeType : int
    {
        /// <summary>
        /// Unspecified MimeType
        /// </summary>
        UnSpecified = 0,

        /// <summary>
        /// Image File
        /// </summary>
        Image = 1,
        /// <summary>
        /// PDF file
        /// </summary>
        PDF = 2,
    }
}
