/*
 * Reports connectivity: Wi-Fi state, a connected flag, and the connection type as text.
 */
namespace SYNOLIO.Mobile.Client
{
    public interface IConnectivityService
    {
        StateInfo IsWifiConnected();
        bool IsConnected();
        string GetConnectionType(object owner);
    }
}
