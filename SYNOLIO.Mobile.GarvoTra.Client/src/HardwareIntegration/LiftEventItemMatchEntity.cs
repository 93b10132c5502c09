using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.HardwareIntegration
{
    /// <summary>
    /// A light weight collection entity used to match a hardware event to a physical container
    /// </summary>
    public class LiftEventItemMatchEntity
    {
        public string Tag { get; set; }

        public string CustomerDetails { get; set; }

        public string ContainerDetails { get; set; }

        /// <summary>
        /// RouteVisitId and JobId default to 0 when unset. The nullable ids distinguish absent from
        /// zero.
        /// </summary>
        public int RouteVisitId { get; set; }

        public int JobId { get; set; }

        public int? ContainerId { get; set; }

        public int? ContainerTypeId { get; set; }

        public int? SiteOrderItemId { get; set; }

        public MatchTypeEnum MatchType { get; set; }

        public int Position { get; set; }
    }
}
