
/*
 * Ways of processing hardware events; Attached is an alias equal to Route.
 */
namespace SYNOLIO.Mobile.GarvoTra.Client.HardwareIntegration
{
    public enum HardwareEventProcessingScheme
    {
        Unattached,
        Route,
        Schedule,
        Attached = Route
    }
}
