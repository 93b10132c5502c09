/*
 * View contract through which a controller shows the active count and the pending, retrying, sent
 * and blocked outbound counts, and hears entity-browser requests through OpenEntityBrowser.
 */
namespace SYNOLIO.Mobile.Client.View
{
    public interface IDiagnosticOverviewView : IView
    {
        Action<OpenEntityBrowserOption> OpenEntityBrowser { get; set; }
        void SetActiveCount(int count);
        void SetOutboundPendingCount(int count);
        void SetOutboundRetryingCount(int count);
        void SetOutboundSentCount(int count);
        void SetOutboundBlockedCount(int count);
    }
}
