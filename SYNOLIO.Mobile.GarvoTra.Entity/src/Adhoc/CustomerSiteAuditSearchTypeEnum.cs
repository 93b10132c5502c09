/*
 * Lists the kinds of customer site audit search; later names reuse earlier values.
 */
namespace SYNOLIO.Mobile.GarvoTra.Entity.Adhoc
{
    public enum CustomerSiteAuditSearchTypeEnum
    {
        Customer = 0,
        Tag = 1,
        SerialNumber = 2,
        GPS = 3,
        PreloadedStreets = 4,
        StandardSync = 5,
        All = 6,
        BarcodeNumber = 7,
        ClearAuditDataForDevice = 8,
        CustomerId = 9,
        ForSpecificVehicle = 10,
        Postcode = 11,
        Telephone = 12,
        /// <summary>
        /// From here each name aliases a member above, so SiteID, Name and Customer all equal 0.
        /// </summary>
        Serial = SerialNumber,
        Location = GPS,
        Street = PreloadedStreets,
        Name = Customer,
        SiteID = Customer,
        SiteName = Tag,
        SiteNumber = SerialNumber,
        ByDistanceToCurrentVehicle = GPS,
        SiteStreet = PreloadedStreets
    }
}
