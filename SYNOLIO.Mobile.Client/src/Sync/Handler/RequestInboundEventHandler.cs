/*
 * Event delegate that carries RequestInboundEventArgs; ISyncController.RequestToRequestInbound is
 * declared with it.
 */
namespace SYNOLIO.Mobile.Client.Sync.Handler
{
    public delegate void RequestInboundEventHandler(object sender, RequestInboundEventArgs e);
}
