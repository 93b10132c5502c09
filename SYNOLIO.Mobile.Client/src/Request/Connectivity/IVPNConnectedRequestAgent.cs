/*
 * Checks the VPN connection; the callback gets a bool and a string with it.
 */
namespace SYNOLIO.Mobile.Client.Request.Connectivity
{
    public interface IVPNConnectedRequestAgent : IRequestAgent<VPNConnectedRequest>
    {
        void IsVPNConnected(object owner, Action<bool, string> callback);
    }
}
