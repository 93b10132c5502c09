using System.IO;
using Xunit;

namespace GarvoTra.Tests
{
    // Schedule jobs: manifest labels scanned, edited and printed; a container job completed and sent to the server.
    public class ScheduleJobTests
    {
        /// <summary>
        /// The home-screen script is followed by the steps that open schedule row `row`, start it
        /// and open its first job, with waits between the steps.
        /// </summary>
        private static string[] OpenSchedule(ServerStandIn server, int row) => AndroidHost.ToHomeScreen(server.Url)
            .Concat(new[] { "select tabs 1", "wait 2", $"tap scheduleListView {row}", "wait 3", "menu menu_start", "wait 2", "tap lvJobs 0", "wait 4" }).ToArray();

        [Fact]
        public void CrewScansEditsAndPrintsManifestLabels()
        {
            using (var server = ServerStandIn.WithTestData("Schedules"))
            {
                // The printer paired in the settings: the stand-in's paired printer.
                var device = AndroidHost.DeviceAtLogin(server.Url, ("BluetoothPrinterDevice", "StandIn Printer"),
                    ("BluetoothPrinterDeviceAddress", "00:11:22:33:44:55"), ("BluetoothPrinterDeviceType", "Both"));
                // The first block scans one label and types a second by hand in lower case, the
                // second sets row 0's tracking quantity to 2.5, and the third prints two copies.
                var output = AndroidHost.RunIn(device, OpenSchedule(server, 2).Skip(7)
                    .Concat(new[] { "scan LBL-A1", "tap joe_LabelScanner", "wait 4", "tap joe_OpenLabelManualInput", "type - lbl-b1", "button positive", "wait 4" })
                    .Concat(new[] { "tap joe_row_edit 0", "wait 3", "type tracking_quantity 2.5", "tap save", "wait 3" })
                    .Concat(new[] { "tap joe_PrintLabels", "wait 4", "type ManifestPrintView_Count 2", "tap ManifestPrintView_PrintButton", "wait 8", "screen", "quit" }).ToArray());

                // The summary line is checked after scanning and again at the end, where it must
                // read "2 5" instead of "2 3" once the quantity is 2.5.
                Assert.Contains("Manifest label total summary 2 3", output);
                Assert.Contains("== ManifestEditView", output);
                Assert.Contains("2.5", output.Substring(output.IndexOf("> tap save")));
                // The last screen dump begins at the final "\n== " header, so this checks that
                // printing returns to the job editor.
                var last = output.Substring(output.LastIndexOf("\n== ") + 1);
                Assert.StartsWith("== ManifestJobEditorView", last);
                Assert.Contains("Manifest label total summary 2 5", last);
                // The printer output is read from the single file under the device folder named
                // after the paired address, with ":" turned into "-"; the customer name appears
                // twice because a count of 2 was typed.
                var printed = File.ReadAllText(Directory.GetFiles(device, "00-11-22-33-44-55.bin", SearchOption.AllDirectories).Single());
                Assert.Equal(2, printed.Split("Garvo Dental Clinic").Length - 1);
            }
        }

        [Fact]
        public void CrewPreviewsAndPrintsAJobDocketAndOpensItsImages()
        {
            using (var server = ServerStandIn.WithTestData("Schedules"))
            {
                var device = AndroidHost.DeviceAtLogin(server.Url, ("BluetoothPrinterDevice", "StandIn Printer"),
                    ("BluetoothPrinterDeviceAddress", "00:11:22:33:44:55"), ("BluetoothPrinterDeviceType", "Both"));
                // SkipLast(2) drops "tap lvJobs 0" and its wait, so the context menu is opened
                // from the job list, not from inside the job.
                var output = AndroidHost.RunIn(device, OpenSchedule(server, 2).Skip(7).SkipLast(2)
                    .Concat(new[] { "tap ibtnRejectPendingJob 0", "wait 2", "tap ContextMenu_Button_Print", "wait 2", "tap Print", "wait 6" })
                    .Concat(new[] { "tap ibtnRejectPendingJob 0", "wait 2", "tap ContextMenu_Button_Images", "wait 4", "screen", "quit" }).ToArray());

                Assert.Contains("Show docket", output);
                var printed = File.ReadAllText(Directory.GetFiles(device, "00-11-22-33-44-55.bin", SearchOption.AllDirectories).Single());
                Assert.Contains("vehicle reg: TRK01", printed);
                Assert.Contains("12 Hospital Road", printed);
                // After the docket is printed, the print entry of the context menu shows the
                // reprint text.
                Assert.Contains("ContextMenu_Button_Print_Text TextView \"Show context menu reprint text\"", output);
                var last = output.Substring(output.LastIndexOf("\n== ") + 1);
                Assert.StartsWith("== ManifestJobEditorView", last);
                Assert.Contains("jobEditorImages", last);
            }
        }

        [Fact]
        public void CrewCompletesAContainerJobAndItReachesTheServer()
        {
            using (var server = ServerStandIn.WithTestData("Schedules"))
            {
                // Row 1 opens a container job; the steps enter a new serial, pass both signature
                // pages and complete, then go back and force a sync so the job is uploaded.
                var output = AndroidHost.Run(OpenSchedule(server, 1)
                    .Concat(new[] { "tap container_overview_next_button", "wait 2", "type barcodeSerialNumberEditText SK-NEW-77", "tap containerNextButton", "wait 2" })
                    .Concat(new[] { "tap containerSignatureNextButton", "wait 2", "tap containerSignatureNextButton", "wait 2", "tap containerReviewCompleteButton", "wait 3", "screen", "back", "wait 2", "menu action_force_sync", "wait 10", "quit" }).ToArray());

                var schedule = output.Substring(output.LastIndexOf("== StreetScheduleView"));
                // The completed job's customer must be gone from the schedule list shown before
                // "back"; the uploads check passes the whole output as its message, so a failure
                // shows the session.
                Assert.DoesNotContain("Builders Yard Ltd", schedule.Substring(0, schedule.IndexOf("> back")));
                var uploads = Path.Combine(server.DataFolder, "uploads");
                Assert.True(Directory.Exists(uploads), output);
                Assert.Contains(Directory.GetFiles(uploads).Select(File.ReadAllText), xml =>
                    xml.Contains("<ContainerJobEntity>") && xml.Contains("<SendStatus>Complete</SendStatus>") && xml.Contains("SK-NEW-77"));
            }
        }

        [Fact]
        public void CrewReclassifiesAnExchangeJobItReopensWithTheActionAndReachesTheServer()
        {
            // The files from Schedules/Reclassify are added on top of the Schedules data.
            using (var server = ServerStandIn.WithTestData("Schedules", "Schedules/Reclassify"))
            {
                // Reclassifying picks spinner entry 1, and the editor that reopens then takes two
                // serials in turn before the signature pages.
                var output = AndroidHost.Run(OpenSchedule(server, 1)
                    .Concat(new[] { "tap reclassifyContainerJobButton", "wait 2", "select reclassifyDialog_spinner 1", "tap Ok", "wait 4", "screen" })
                    .Concat(new[] { "tap container_overview_next_button", "wait 2", "type barcodeSerialNumberEditText SK-6301", "tap containerNextButton", "wait 2", "type barcodeSerialNumberEditText SK-NEW-78", "tap containerNextButton", "wait 2" })
                    .Concat(new[] { "tap containerSignatureNextButton", "wait 2", "tap containerSignatureNextButton", "wait 2", "tap containerReviewCompleteButton", "wait 3" })
                    // The repair job (6302) next: its editor offers the Reclassify action (22) and reopens with it.
                    .Concat(new[] { "tap lvJobs 0", "wait 4", "tap reclassifyContainerJobButton", "wait 2", "select reclassifyDialog_spinner 1", "tap Ok", "wait 4", "screen" })
                    .Concat(new[] { "back", "wait 2", "back", "wait 2", "menu action_force_sync", "wait 10", "quit" }).ToArray());

                // IndexOf finds the first screen dump, taken right after the first reclassify; the
                // line after its command echo must be the exchange editor's header.
                var reopened = output.Substring(output.IndexOf("> screen"));
                Assert.StartsWith("== ExchangeContainerJobEditorView", reopened.Substring(reopened.IndexOf('\n') + 1));
                Assert.Contains("action_description TextView \"Wait and load\"", reopened);
                // Uploads joins every uploaded file, so these check that the job and its new
                // action reached the server, not that they are in the same file.
                Assert.Contains("<JobId>6301</JobId>", server.Uploads);
                Assert.Contains("<ActionId>19</ActionId>", server.Uploads);
                // The last dump shows the repair job after its own reclassify, and no "Select
                // action" prompt may appear before it is left.
                var repair = output.Substring(output.LastIndexOf("> screen"));
                Assert.Matches("^== RepairContainerJobEditorView\n[^=]*action_description TextView \"Reclass: unrepairable, remove\"", repair.Substring(repair.IndexOf('\n') + 1));
                Assert.DoesNotContain("Select action", repair.Substring(0, repair.IndexOf("> back")));
            }
        }
    }
}
