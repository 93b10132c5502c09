/*
 * Checks the mobile data connection; the callback gets a bool and a string with it.
 */
namespace SYNOLIO.Mobile.Client.Request.Connectivity
{
    public interface IMobileDataConnectedRequestAgent : IRequestAgent<MobileDataConnectedRequest>
    {
        void IsMobileDataConnected(object owner, Action<bool, string> callback);
    }
}
