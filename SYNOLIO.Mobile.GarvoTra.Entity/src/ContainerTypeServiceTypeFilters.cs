using System;

namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    /// <summary>
    /// A set of values for determining if a container type can be used for a specific service type.
    /// </summary>
    [Serializable]
    public class ContainerTypeServiceTypeFilters
    {
        /// <summary>
        /// Null means do not filter on this service type. True or false must match the
        /// corresponding ServiceIs* flag.
        /// </summary>
        public bool? IsUnScheduledMaterial { get; set; }

        public bool? IsMaterialOut { get; set; }

        public bool? IsCollection { get; set; }

        public bool? IsScheduled { get; set; }

        public bool? IsWorkOrder { get; set; }

        public bool? IsRouteWeighing { get; set; }

        public bool? IsTransferOut { get; set; }

        public bool? IsBrokerageOnly { get; set; }
        /// <summary>
        /// Filter for the Management service type.
        /// </summary>
        public bool? IsManagement { get; set; }
    }
}
