using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Entity;
using System;

namespace SYNOLIO.Mobile.GarvoTra.Entity.Adhoc
{
    /// <summary>
    /// Contains a request to search the address book for a given customer.
    /// </summary>
    [Serializable]
    public class CustomerSiteAuditSearchCriteria
    {
        /// <summary>
        /// The type of search.
        /// </summary>
        public CustomerSiteAuditSearchTypeEnum SearchType
        {
            get;
            set;
        }
        /// <summary>
        /// The name of the handheld device.
        /// </summary>
        public string HandheldDeviceName
        {
            // Which device asked for the search, so results and audit data can be matched to it.
            get;
            set;
        }
        /// <summary>
        /// Each criterion below is filled according to SearchType; the others are left at their
        /// defaults.
        /// </summary>
        public string CustomerDetails { get; set; }
        public string Tag { get; set; }
        public string SerialNumber { get; set; }
        /// <summary>
        /// Latitude and longitude are plain doubles, so an unset location reads as 0,0 rather than
        /// null.
        /// </summary>
        public double GPSLocation_Latitude { get; set; }
        public double GPSLocation_Longitude { get; set; }
        /// <summary>
        /// The radius is a whole number of metres around the GPS location, used when SearchType is
        /// GPS.
        /// </summary>
        public int GPSRadiusInMetres { get; set; }

        /// <summary>
        /// Gets or sets the maximum search results.
        /// </summary>
        /// <value>The maximum search results.</value>
        public int AdhocSearchResultMaxResults { get; set; }

        /// <summary>
        /// Gets or sets the adhoc search response timeout seconds.
        /// </summary>
        /// <value>The adhoc search response timeout seconds.</value>
        public int AdhocSearchResponseTimoutSeconds { get; set; }

        /// <summary>
        /// Free text for the search; it may be null when a structured criterion is used instead.
        /// </summary>
        public string SearchText { get; set; }

        public bool ServerSearch { get; set; }
        /// <summary>
        /// Asks for the audit data already held for this device to be cleared as part of the
        /// request.
        /// </summary>
        public bool ClearAuditDataForDevice { get; set; }
    }
}
