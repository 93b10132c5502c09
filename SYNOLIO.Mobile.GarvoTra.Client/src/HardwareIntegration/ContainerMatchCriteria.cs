using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.GarvoTra.Entity.LocalPersistence;
using SYNOLIO.Mobile.Entity;
using System.Collections.Generic;

namespace SYNOLIO.Mobile.GarvoTra.Client.HardwareIntegration
{
    /// <summary>
    /// Models all criteria required to attempt to match a physical tag or Gps location to a route entity
    /// </summary>
    public class ContainerMatchCriteria
    {
        /// <summary>
        /// The value used to compare container value to, railtag, wheelie bin etc.
        /// </summary>
        public string Tag { get; set; }

        /// <summary>
        /// Is Gps matching enabled
        /// </summary>
        public bool GPSMatchingEnabled { get; set; }

        /// <summary>
        /// The available, low spin visits that can be matched to a renotified GPS location
        /// </summary>
        public List<RouteVisitEntity> GPSMatchableVisits { get; set; }

        /// <summary>
        /// GPS latitude coordinates at time of match
        /// </summary>
        public double? GPSLatitude { get; set; }

        /// <summary>
        /// GPS longitude coordinates at time of match
        /// </summary>
        public double? GPSLongitude { get; set; }

        /// <summary>
        ///  The key to lookup for in the mapped lifts dictionary
        /// </summary>
        public string MatchKey
        {
            // The lookup key is the tag itself, so criteria with equal tags resolve to the same
            // mapped entry.
            get { return Tag; }
        }
    }
}
