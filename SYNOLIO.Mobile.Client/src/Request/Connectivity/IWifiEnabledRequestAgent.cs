/*
 * Checks whether Wi-Fi is on; unlike the connection checks, the callback gets only a bool.
 */
namespace SYNOLIO.Mobile.Client.Request.Connectivity
{
    public interface IWifiEnabledRequestAgent : IRequestAgent<WifiEnabledRequest>
    {
        void IsWifiEnabled(object owner, Action<bool> callback);
    }
}
