/*
 * Settable bag of what lift-event processing reads: vehicle code and id, route, logged-in user
 * name, processing and auto-accept intervals in seconds, the processing scheme and the
 * MappedLiftHelper, with no logic.
 */
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.HardwareIntegration
{
    public class LiftEventProcessingContext
    {
        public string VehicleCode { get; set; }

        public int VehicleId { get; set; }

        public RouteEntity Route { get; set; }

        public string LoggedInUserName { get; set; }

        public int ProcessingFrequencyInSeconds { get; set; }

        public int AutoAcceptTimeInSeconds { get; set; }

        public HardwareEventProcessingScheme HardwareEventProcessingScheme { get; set; }

        public MappedLiftHelper MappedLiftHelper { get; set; }
    }
}
