using System.IO;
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
                // The vehicle check runs twice in the first script, once after the route is opened
                // and again after the route is completed, so its steps live in one array that is
                // concatenated at both points.
                var vehicleCheck = new[]
                {
                    "tap vehicle_check_next", "wait 1", "tap imgbtn_check_pass 0", "tap imgbtn_check_pass 1",
                    "tap vehicle_check_signature_capture_button", "wait 2", "tap SignatureCaptureView_sigArea",
                    "tap SignatureCaptureView_btnSave", "wait 2", "tap vehicle_check_submit", "wait 5"
                };
                var output = AndroidHost.Run(AndroidHost.ToHomeScreen(server.Url)
                    .Concat(new[] { "tap routeListView 0", "wait 8" }).Concat(vehicleCheck)
                    .Concat(new[] { "tap work_items_list 2", "wait 2", "tap AcceptDefault", "wait 3", "screen" })
                    .Concat(new[] { "menu action_messages", "wait 3", "tap messages_listview 0", "wait 2", "back", "wait 2", "back", "wait 2" })
                    .Concat(new[] { "back", "hold completeButton 4", "wait 2", "tap reasonSelector_ListView 0", "wait 5" }).Concat(vehicleCheck)
                    .Concat(new[] { "menu action_force_sync", "wait 10", "quit" }).ToArray());

                var route = output.IndexOf("== CollectionRouteView");
                var completed = output.IndexOf("> tap AcceptDefault");
                Assert.True(route > 0, output);
                // The visit's address must appear between the route screen and the accepted visit,
                // but not between the accepted visit and the messages menu, so the visit leaves
                // the list once it is completed.
                Assert.Contains("1 Mill Lane", output.Substring(route, completed - route));
                Assert.DoesNotContain("1 Mill Lane", output.Substring(completed, output.IndexOf("> menu action_messages") - completed));
                Assert.Contains("Church Street is closed", output);
                Assert.Contains("== ReasonSelectorView", output);
                // LastIndexOf finds the final screen header, and adding one skips its newline so
                // that the slice starts at "==" for StartsWith.
                var last = output.Substring(output.LastIndexOf("\n== ") + 1);
                Assert.StartsWith("== WorkItemContainerSelectionView", last);
                Assert.DoesNotContain("Domestic collection North", last);
                // Reason 0 of the reason selector, chosen when the route is completed, is expected
                // in the upload as this description.
                Assert.Contains("<RejectReasonDescription>Out of time</RejectReasonDescription>", server.Uploads);
            }
        }

        [Fact]
        public void TimesBeingTypedStayInTheVehicleCheckTimeFields()
        {
            using (var server = new ServerStandIn(ServerStandIn.ExampleData))
            {
                // Driver time edits allowed and the shift captured: the checks open on their shift and route time pages.
                File.WriteAllText(Path.Combine(server.DataFolder, "mobile-settings.json"), "{\"TurnByTurnMapProvider\":0,\"AllowDriverTimeEdit\":true}");
                var route = Path.Combine(server.DataFolder, "entities/SYNOLIO.Mobile.GarvoTra.Entity.CollectionRouteEntity.xml");
                // Adding the element right after the closing IsCollectionRoute tag turns shift
                // capture on for the served routes without a separate data file.
                File.WriteAllText(route, File.ReadAllText(route).Replace("</IsCollectionRoute>", "</IsCollectionRoute><IsShiftCaptureEnabled>true</IsShiftCaptureEnabled>"));
                var output = AndroidHost.Run(AndroidHost.ToHomeScreen(server.Url)
                    .Concat(new[] { "tap routeListView 0", "wait 8", "type vehicle_check_start_shift_time_value 1", "tap vehicle_check_next", "type vehicle_check_start_route_time_value 1" })
                    .Concat(new[] { "tap vehicle_check_next", "tap vehicle_check_next", "wait 1", "tap imgbtn_check_pass 0", "tap imgbtn_check_pass 1", "tap vehicle_check_signature_capture_button", "wait 2" })
                    .Concat(new[] { "tap SignatureCaptureView_sigArea", "tap SignatureCaptureView_btnSave", "wait 2", "tap vehicle_check_submit", "wait 5", "back", "hold completeButton 4", "wait 2" })
                    .Concat(new[] { "tap reasonSelector_ListView 0", "wait 5", "type textDriverRouteEndTime 1", "tap vehicle_check_next", "type textDriverRouteEndTime 1", "quit" }).ToArray());

                Assert.Contains("vehicle_check_start_shift_time_value EditText \"1\"", output);
                Assert.Contains("vehicle_check_start_route_time_value EditText \"1\"", output);
                var endShift = output.Substring(output.IndexOf("> type textDriverRouteEndTime"));
                // The first end-time check is limited to the output before the next tap, and the
                // one below to the output after the last type, so each page keeps its own typed
                // value.
                Assert.Contains("textDriverRouteEndTime EditText \"1\"", endShift.Substring(0, endShift.IndexOf("> tap vehicle_check_next")));
                Assert.Contains("textDriverRouteEndTime EditText \"1\"", output.Substring(output.LastIndexOf("> type textDriverRouteEndTime")));
            }
        }
    }
}
