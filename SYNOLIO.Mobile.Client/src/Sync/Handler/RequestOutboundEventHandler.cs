/*
 * Event delegate with the same RequestInboundEventArgs payload as RequestInboundEventHandler.
 */
namespace SYNOLIO.Mobile.Client.Sync.Handler
{
    public delegate void RequestOutboundEventHandler(object sender, RequestInboundEventArgs e);
}
