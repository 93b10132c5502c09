/*
 * Gives the string resource ids used by the job review page as constants under one class, so
 * rendering code names them here rather than through Resource.String.
 */
namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Util
{
    /// <summary>
    /// String resources of the texts the job review page shows.
    /// </summary>
    public static class PlatformTextResource
    {
        /// <summary>
        /// Each value is a resource id, not the text; it has to be looked up, e.g. with GetString,
        /// to get the words.
        /// </summary>
        public const int UnknownItemDescription = Resource.String.UnknownItemDescription;
        public const int CustomerLabel = Resource.String.CustomerLabel;
        public const int CustomerSignature = Resource.String.CustomerSignature;
        public const int DriverLabel = Resource.String.DriverLabel;
        public const int DriverSignature = Resource.String.DriverSignature;
        public const int Delivered = Resource.String.Delivered;
        public const int Removed = Resource.String.Removed;
        public const int Repaired = Resource.String.Repaired;
        public const int ScannedItem = Resource.String.ScannedItem;
        public const int Quantity = Resource.String.Quantity;
        public const int Weight = Resource.String.Weight;
        public const int Reprint = Resource.String.Reprint;
        public const int Print = Resource.String.Print;
    }
}
