/*
 * Checks the Wi-Fi connection; the callback gets a bool and a string with it.
 */
namespace SYNOLIO.Mobile.Client.Request.Connectivity
{
    public interface IWifiConnectedRequestAgent : IRequestAgent<WifiConnectedRequest>
    {
        void IsWifiConnected(object owner, Action<bool, string> callback);
    }
}
