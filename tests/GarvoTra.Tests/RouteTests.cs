using Xunit;

namespace GarvoTra.Tests
{
    // A crew runs the collection route: vehicle check, a visit completed, the route message read, the route completed.
    public class RouteTests
    {
        [Fact]
        public void CrewCompletesAVisitReadsTheMessageAndCompletesTheRoute()
        {
            using (var server = new ServerStandIn(ServerStandIn.ExampleData))
            {
                var vehicleCheck = new[]
                {
                    "tap vehicle_check_next", "wait 1", "tap imgbtn_check_pass 0", "tap imgbtn_check_pass 1",
                    "tap vehicle_check_signature_capture_button", "wait 2", "tap SignatureCaptureView_sigArea",
                    "tap SignatureCaptureView_btnSave", "wait 2", "tap vehicle_check_submit", "wait 5"
                };
                // The vehicle check runs twice: once after the route is opened and again after the
                // route is completed with a reason.
                var output = AndroidHost.Run(AndroidHost.ToHomeScreen(server.Url)
                    .Concat(new[] { "tap routeListView 0", "wait 8" }).Concat(vehicleCheck)
                    .Concat(new[] { "tap work_items_list 2", "wait 2", "tap AcceptDefault", "wait 3", "screen" })
                    .Concat(new[] { "menu action_messages", "wait 3", "tap messages_listview 0", "wait 2", "back", "wait 2", "back", "wait 2" })
                    .Concat(new[] { "back", "hold completeButton 4", "wait 2", "tap reasonSelector_ListView 0", "wait 5" }).Concat(vehicleCheck)
                    .Concat(new[] { "menu action_force_sync", "wait 10", "quit" }).ToArray());

                var route = output.IndexOf("== CollectionRouteView");
                // The address must show on the route before the visit is accepted, and be gone
                // from there up to the messages menu.
                var completed = output.IndexOf("> tap AcceptDefault");
                Assert.True(route > 0, output);
                Assert.Contains("1 Mill Lane", output.Substring(route, completed - route));
                Assert.DoesNotContain("1 Mill Lane", output.Substring(completed, output.IndexOf("> menu action_messages") - completed));
                Assert.Contains("Church Street is closed", output);
                Assert.Contains("== ReasonSelectorView", output);
                // The last screen dump is the text after the final header line; the +1 skips that
                // line's newline.
                var last = output.Substring(output.LastIndexOf("\n== ") + 1);
                Assert.StartsWith("== WorkItemContainerSelectionView", last);
                Assert.DoesNotContain("Domestic collection North", last);
                // The reason chosen at row 0 of the reason list must reach the server.
                Assert.Contains("<RejectReasonDescription>Out of time</RejectReasonDescription>", server.Uploads);
            }
        }
    }
}
