/*
 * Connection states for hardware services; ConnectedWithError shares the value of
 * ConnectedWithIssues, so the two compare equal.
 */
namespace SYNOLIO.Mobile.Entity
{
    public enum HardwareServicesConnectionStatus
    {
        Default,
        Disconnected,
        Connected,
        ConnectedWithIssues,
        Connecting,
        Error,
        ConnectedWithError = ConnectedWithIssues
    }
}
