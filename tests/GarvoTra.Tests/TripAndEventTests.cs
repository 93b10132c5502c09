/*
 * Each test starts a ServerStandIn with named test data or its example data, drives the app under
 * AndroidHost with a script of step strings (taps, typing, menu picks, waits, screen dumps), then
 * checks the host's text output and what the server collected in Uploads. Scripts are built from
 * AndroidHost.ToHomeScreen for the server URL, usually followed by the shared RouteAfterCheck
 * steps and then the test's own steps. Most scripts end with "menu action_sync" and a wait before
 * "quit", so uploads can be read afterwards. The using block limits each server to one test.
 */
using System.IO;
using Xunit;

namespace GarvoTra.Tests
{
    // Disposal trip (also one weighed when the server has only volume units), time events and a break, a vehicle check with
    // photos before its schedule (and in the viewer), and a load inspection, run under the host; each asserts on what reaches
    // the server stand-in.
    public class TripAndEventTests
    {
        /// <summary>
        /// Shared prefix: opens the first route, passes check items 0 and 1, signs and submits the
        /// vehicle check, so each trip or event test starts on a route whose check is done. The
        /// waits give each screen time to load before the next step.
        /// </summary>
        private static readonly string[] RouteAfterCheck =
        {
            "tap routeListView 0", "wait 8", "tap vehicle_check_next", "wait 1", "tap imgbtn_check_pass 0",
            "tap imgbtn_check_pass 1", "tap vehicle_check_signature_capture_button", "wait 2",
            "tap SignatureCaptureView_sigArea", "tap SignatureCaptureView_btnSave", "wait 2", "tap vehicle_check_submit", "wait 8"
        };

        [Fact]
        public void DisposalTripRefusesATareAboveTheGrossThenReachesTheServer()
        {
            using (var server = ServerStandIn.WithTestData("Trips"))
            {

                // Gross 5000 with tare 8000 is refused, and "button positive" dismisses the error
                // dialog. The tare is then retyped as 3000, which is below 5000, and the trip
                // completes before the sync.
                var output = AndroidHost.Run(AndroidHost.ToHomeScreen(server.Url).Concat(RouteAfterCheck).Concat(new[]
                {
                    "menu disposal_record", "wait 4", "tap disposal_searchbutton", "wait 2", "tap siteList 0", "tap materialList 0",
                    "tap saveButton", "wait 2", "type disposal_grossweighttextview 5000", "type disposal_tareweighttextview 8000",
                    "tap disposal_completebutton", "wait 3", "button positive", "type disposal_tareweighttextview 3000",
                    "tap disposal_completebutton", "wait 4", "menu action_sync", "wait 10", "quit"
                }).ToArray());

                Assert.Contains("== DisposalEventView", output);
                // The error text must reach the output, proving the first completion was refused
                // and not silently accepted.
                Assert.Contains("Error tare weight is lesser", output);
                var uploads = server.Uploads;
                Assert.Contains("<DisposalTripEntity", uploads);
                Assert.Contains("<GrossWeight>5000</GrossWeight>", uploads);
                Assert.Contains("<TareWeight>3000</TareWeight>", uploads);
                // The refused tare of 8000 must never be uploaded; only the corrected 3000 is.
                Assert.DoesNotContain("<TareWeight>8000</TareWeight>", uploads);
            }
        }

        [Fact]
        public void DisposalTripIsWeighedWhenTheServerHasOnlyVolumeUnits()
        {
            // Adds a second data set name to "Trips" and takes only the accepted path from the
            // test above, with no refused tare.
            using (var server = ServerStandIn.WithTestData("Trips", "TripVolumeUnits"))
            {
                AndroidHost.Run(AndroidHost.ToHomeScreen(server.Url).Concat(RouteAfterCheck).Concat(new[]
                {
                    "menu disposal_record", "wait 4", "tap disposal_searchbutton", "wait 2", "tap siteList 0", "tap materialList 0",
                    "tap saveButton", "wait 2", "type disposal_grossweighttextview 5000", "type disposal_tareweighttextview 3000",
                    "tap disposal_completebutton", "wait 4", "menu action_sync", "wait 10", "quit"
                }).ToArray());

                // Only the gross weight is checked here, enough to show a weight is uploaded with
                // this data.
                Assert.Contains("<GrossWeight>5000</GrossWeight>", server.Uploads);
            }
        }

        [Fact]
        public void RejectingATripRejectsOnlyItsJobs()
        {
            using (var server = ServerStandIn.WithTestData("TripReject"))
            {
                // Starts the trip at list position 3, confirms, then rejects that same trip and
                // picks the first reason in the list.
                AndroidHost.Run(AndroidHost.ToHomeScreen(server.Url).Concat(RouteAfterCheck).Concat(new[]
                {
                    "tap trip_start_button 3", "wait 2", "button positive", "wait 3", "tap trip_reject_button 3", "wait 3",
                    "tap reasonSelector_ListView 0", "wait 5", "menu action_sync", "wait 10", "quit"
                }).ToArray());

                var uploads = server.Uploads;
                // Occurrences are counted by splitting: n matches give n + 1 pieces, so two
                // rejected records give three pieces and Length - 1 = 2.
                Assert.Equal(2, uploads.Split("<RejectReasonDescription>Tip site closed</RejectReasonDescription>").Length - 1);
                Assert.Equal(2, uploads.Split("<RejectReasonId>5</RejectReasonId><CanDrillDown>").Length - 1);
                // No route visit may be uploaded, and exactly one ScheduleGroup owner and no
                // RouteGroup owner may appear.
                Assert.DoesNotContain("<RouteVisitEntity>", uploads);
                Assert.Equal(1, uploads.Split("<OwnerType>ScheduleGroup</OwnerType>").Length - 1);
                Assert.DoesNotContain("<OwnerType>RouteGroup</OwnerType>", uploads);
            }
        }

        [Fact]
        public void MiscellaneousEventWaitingTimeAndABreakAtTheTypedLocationReachTheServer()
        {
            using (var server = new ServerStandIn(ServerStandIn.ExampleData))
            {
                // Records a miscellaneous event with a description, picks work item 2, opens
                // waiting time and dumps the screen before saving, then sets a GPS fix before
                // starting and ending a break.
                var output = AndroidHost.Run(AndroidHost.ToHomeScreen(server.Url).Concat(RouteAfterCheck).Concat(new[]
                {
                    "menu recordMiscEvent", "wait 3", "type timed_event_description_box Bin lift jammed", "tap timedEventSaveButton", "wait 3",
                    "tap work_items_list 2", "wait 2", "menu waiting_time_record", "wait 3", "screen", "tap timedEventSaveButton", "wait 3",
                    "tap Unspecified", "wait 3", "back", "wait 2", "location 51.5005 -0.1415", "wait 2", "menu breaks_lunch", "wait 3",
                    "tap btn_end_break", "wait 3", "menu action_sync", "wait 10", "quit"
                }).ToArray());

                var waiting = output.IndexOf("== WaitingTimeEventView");
                // IndexOf gives -1 when the header is absent, so > 0 means found, and on failure
                // the whole output is the message.
                Assert.True(waiting > 0, output);
                // Searching only after the header ties the seconds label to the waiting-time
                // screen.
                Assert.Contains("timedEventLblSeconds", output.Substring(waiting));
                var uploads = server.Uploads;
                Assert.Contains("<MiscTimeSinkEntity", uploads);
                Assert.Contains("Bin lift jammed", uploads);
                Assert.Contains("<EventType>WaitingTimeEnd</EventType>", uploads);
                Assert.Contains("1 Mill Lane", uploads);
                // In .NET regex "." does not match a newline, so the break entity and both
                // coordinates must appear on one line.
                Assert.Matches("<SysUserBreakEntity>.*<Latitude>51.5005</Latitude><Longitude>-0.1415</Longitude>", uploads);
            }
        }

        [Fact]
        public void ABreakOnACollectionRouteIsOwnedByTheCollectionRoute()
        {
            using (var server = new ServerStandIn(ServerStandIn.ExampleData))
            {
                AndroidHost.Run(AndroidHost.ToHomeScreen(server.Url).Concat(RouteAfterCheck).Concat(new[]
                {
                    "menu breaks_lunch", "wait 3", "tap btn_end_break", "wait 3", "menu action_sync", "wait 10", "quit"
                }).ToArray());

                // The tempered pattern stops at the first closing tag, so OwnerType 9 must lie
                // inside the same break entity and not in a later element.
                Assert.Matches("<SysUserBreakEntity>((?!</SysUserBreakEntity>).)*<OwnerType>9</OwnerType>", server.Uploads);
            }
        }

        [Fact]
        public void VehicleCheckWithPhotosOpensItsScheduleAndShowsInTheViewer()
        {
            using (var server = new ServerStandIn(ServerStandIn.ExampleData))
            {
                // Goes to the schedule tab instead of a route, takes two photos, submits, dumps
                // the screen, goes back and opens the vehicle check viewer for a second dump.
                var output = AndroidHost.Run(AndroidHost.ToHomeScreen(server.Url).Concat(new[]
                {
                    "select tabs 1", "wait 3", "tap scheduleListView 1", "wait 5", "type vehicle_check_general_notes Schedule check",
                    "tap vehicle_check_next", "wait 1", "tap vehicle_check_take_photo", "wait 3", "tap vehicle_check_take_photo", "wait 3",
                    "tap vehicle_check_signature_capture_button", "wait 2", "tap SignatureCaptureView_sigArea", "tap SignatureCaptureView_btnSave",
                    "wait 2", "tap vehicle_check_submit", "wait 8", "screen", "back", "wait 3", "menu action_vehicle_check", "wait 4", "screen", "quit"
                }).ToArray());

                Assert.Contains("vehicle_check_photo_count TextView \"1\"", output);
                // The text after the first "> screen" echo is the dump taken right after
                // submitting.
                Assert.Contains("== StreetScheduleView", output.Substring(output.IndexOf("> screen")));
                // LastIndexOf selects the viewer dump, which lists two image pages and the
                // inspection name.
                var viewer = output.Substring(output.LastIndexOf("> screen"));
                Assert.Contains("imagesViewPager ViewPager pages: *0 | 1", viewer);
                Assert.Contains("vehicleCheckInspName TextView \"Vehicle check type routine supervisor\"", viewer);
                var uploads = server.Uploads;
                Assert.Contains("Schedule check", uploads);
                Assert.Contains("<Filename>Schedule_6001_MidCheck_101_driver1_Photo_0.vehiclecheckimage</Filename>", uploads);
            }
        }

        [Fact]
        public void LoadInspectionWithTwoPhotosReachesTheServer()
        {
            using (var server = new ServerStandIn(ServerStandIn.ExampleData))
            {
                // Written before the device logs in, so the inspection offers the two materials
                // Cardboard and Plastic film.
                File.WriteAllText(Path.Combine(server.DataFolder, "mobile-settings.json"),
                    "{\"TurnByTurnMapProvider\":0,\"InspectionMaterials\":[{\"Id\":1,\"Name\":\"Cardboard\"},{\"Id\":2,\"Name\":\"Plastic film\"}]}");

                var device = AndroidHost.DeviceAtLogin(server.Url, ("PerJobPhotoLimit", "3"));
                // Runs on the device DeviceAtLogin returned, with a photo limit of 3, and skips
                // the first seven steps of ToHomeScreen.
                var output = AndroidHost.RunIn(device, AndroidHost.ToHomeScreen(server.Url).Skip(7).Concat(RouteAfterCheck).Concat(new[]
                {
                    "tap work_items_list 2", "wait 1", "tap work_items_list 0", "wait 1", "menu recordInspectionEvent", "wait 3",
                    "tap routeItemImageGalleryView_captureButton", "wait 3", "tap routeItemImageGalleryView_captureButton", "wait 3", "screen", "tap routeItemImageGalleryView_doneButton", "wait 3",
                    "type LoadInspectionTextViewValue 0 40", "tap LoadinspectionButtonPlus 1", "menu saveBtn", "wait 3", "menu action_sync", "wait 10", "quit"
                }).ToArray());

                // The only "> screen" in this script is the gallery after two captures, so its
                // dump must list two pages.
                var wizard = output.IndexOf("> screen");
                Assert.True(wizard > 0, output);
                Assert.Contains("routeItemImageGalleryView_imagePager ViewPager pages: *0 | 1", output.Substring(wizard));
                var uploads = server.Uploads;
                Assert.Contains("<EventType>LoadInspection</EventType>", uploads);
                // Typing 40 in row 0 sets Cardboard to 40; one plus tap on row 1 shows as Plastic
                // film with Composition 1.
                Assert.Contains("\"Material\":\"Cardboard\",\"Composition\":40", uploads);
                Assert.Contains("\"Material\":\"Plastic film\",\"Composition\":1", uploads);
                // Each of the two photos is owned by a RouteJobEntity, so the owner tag is
                // expected exactly twice.
                Assert.Equal(2, uploads.Split("<OwnerTypeName>RouteJobEntity</OwnerTypeName>").Length - 1);
            }
        }
    }
}
