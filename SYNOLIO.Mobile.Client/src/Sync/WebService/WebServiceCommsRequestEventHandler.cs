/*
 * Event delegate that carries WebServiceCommsRequestEventArgs.
 */
using SYNOLIO.Mobile.Client.ServiceRef;

namespace SYNOLIO.Mobile.Client.Sync.WebService
{
    public delegate void WebServiceCommsRequestEventHandler(object sender, WebServiceCommsRequestEventArgs e);
}
