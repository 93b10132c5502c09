/*
 * Drives the Android host against the example server into the entity queue browser and checks that
 * choosing one entity type in its spinner filters the list down to that type.
 */
using Xunit;

namespace GarvoTra.Tests
{
    // The device's entity queues, browsed from the home screen's diagnostics under the host.
    public class DiagnosticsTests
    {
        [Fact]
        public void EntityQueueBrowserShowsOnlyTheTypeChosenInItsActionBar()
        {
            using (var server = new ServerStandIn(ServerStandIn.ExampleData))
            {
                var output = AndroidHost.Run(AndroidHost.ToHomeScreen(server.Url).Concat(new[]
                {
                    "menu action_legacy_diagnostics", "wait 3", "tap DiagnosticOverviewView_OnDevice", "wait 3",
                    "select EntityQueueBrowserView_Actions_EntityTypeSpinner 5", "wait 2", "screen", "quit"
                }).ToArray()).Replace("\r", "");

                // Only the text after the last screen dump is checked, so a list printed by an
                // earlier step can't satisfy the assertions; the "\r" strip lets the expected text
                // use "\n" alone.
                var shown = output.Substring(output.LastIndexOf("> screen"));
                Assert.Contains("*5: RouteJobEntity (2)", shown);
                Assert.Contains("EntityList ListView\n    0: Corner Bakery Ltd | 8001 | RouteJobEntity\n    1: Garvo Builders | 8002 | RouteJobEntity\n  EntityQueueBrowserView_Status", shown);
            }
        }
    }
}
