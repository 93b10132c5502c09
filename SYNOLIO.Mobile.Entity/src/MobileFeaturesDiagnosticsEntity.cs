/*
 * Six flags, each false by default, recording whether the data, schedule, route, manifest
 * schedule, ad hoc schedule and site audit services are implemented.
 */
namespace SYNOLIO.Mobile.Entity
{
    public class MobileFeaturesDiagnosticsEntity
    {
        public bool IsDataServiceImplemented { get; set; }

        public bool IsScheduleServiceImplemented { get; set; }

        public bool IsRouteServiceImplemented { get; set; }

        public bool IsManifestScheduleServiceImplemented { get; set; }

        public bool IsAdHocScheduleServiceImplemented { get; set; }

        public bool IsSiteAuditServiceImplemented { get; set; }
    }
}
