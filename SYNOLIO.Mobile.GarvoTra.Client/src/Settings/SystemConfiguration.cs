using SYNOLIO.Mobile.Entity;
using System.Linq;

namespace SYNOLIO.Mobile.GarvoTra.Client.Settings
{
    /// <summary>
    /// System-wide switches and limits for the app; defaults apply to values the source does not
    /// supply.
    /// </summary>
    public class SystemConfiguration
    {
        /// <summary>
        /// Used when no count is configured: five callouts are accepted on moving to the next job.
        /// </summary>
        private const int DefaultAutoAcceptCalloutCount = 5;

        /// <summary>
        /// ERP identifier used when none is configured.
        /// </summary>
        private const string DefaultERPIdentifier = "Default";

        public bool EnableVehicleChecks { get; set; }

        /// <summary>
        /// How long after completing a queued job should it be displayed in the queue view
        /// </summary>
        public int QueuedItemGracePeriod { get; set; }

        /// <summary>
        /// Determines what information from the identification settings should be shown in the top bar banner
        /// </summary>
        public VehicleIdentifier VehicleIdentifier { get; set; }

        public bool FilterVehiclesByLinkedOutlets { get; set; }

        public bool FilterDisposalSitesByLinkedOutlets { get; set; }

        public int MaxExpectedNetWeight { get; set; }

        public bool HelperMobileAppsEnabled { get; set; }

        public bool MobileGeoFenceEnabled { get; set; }

        public int MobileGeoFenceDefaultCustomerRadiusMetres { get; set; }

        public int MobileGeoFenceDwellSeconds { get; set; }

        public bool ShowCrewMembersOnVehicleCheck { get; set; }

        public bool PreventOverwriteOfWeight { get; set; }

        /// <summary>
        /// If true, the auto generated callouts will be set to pending in the mobile app
        /// </summary>
        public bool SendCalloutsToPendingListInMobile { get; set; }

        public bool AttachSignatureToRouteVisit { get; set; }


        public bool LockPhotoCaptureAfterSignatureCapture { get; set; }

        /// <summary>
        /// Determines how many callouts are automatically accepted on move to next job
        /// </summary>
        public int AutoAcceptCalloutCount { get; set; } = DefaultAutoAcceptCalloutCount;

        /// <summary>
        /// Determines which RFID tag is used when performing operations in the helper app
        /// </summary>
        public string ERPIdentifier { get; set; } = DefaultERPIdentifier;

        public bool WakeUpCalvariaEnabled { get; set; }

        /// <summary>
        /// Always use the serviceLocation for container deliveries, never use of the deliveryLocation even if it has a value
        /// </summary>
        public bool UseServiceLocationForContainerDeliveries { get; set; } = true;

        public bool HelperAppPhotoOnly { get; set; }

        /// <summary>
        /// When true, routing profile distances are read as inches.
        /// </summary>
        public bool RoutingProfileDistanceIsInInches { get; set; }

    }
}
