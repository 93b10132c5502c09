/*
 * Runs the route screen's other flows through AndroidHost and checks the printed screens, files in
 * the device folder, and what ServerStandIn received. Simple route completion, resequencing and
 * the disposal jump list go through AndroidHost's helpers. Lift tests instead start the host
 * process directly through RunWithHardware, next to a separate hardware process. The hardware
 * process is given lifts only after the login and route commands have been echoed. The device
 * folder is written before the host starts, so its configuration turns hardware integration on and
 * points it at the matching domain and password.
 */
using System.Diagnostics;
using System.IO;
using System.Text;
using Xunit;

namespace GarvoTra.Tests
{
    // The route screen's other paths: a simple route, resequencing the route's jobs, a disposal site picked from the map's
    // jump list, and lifts from the truck's hardware.
    public class RouteScreenTests
    {
        /// <summary>
        /// Completing the route asks "Are you sure". After confirming, the app must end on
        /// WorkItemContainerSelectionView with the route's name gone.
        /// </summary>
        [Fact]
        public void CrewOpensASimpleRouteAndCompletesIt()
        {
            using (var server = ServerStandIn.WithTestData("RouteScreen/SimpleRoute-SYNOLIO.Mobile.GarvoTra.Entity.CollectionRouteEntity.xml"))
            {
                var output = AndroidHost.Run(AndroidHost.ToHomeScreen(server.Url).Concat(new[]
                {
                    "tap routeListView 0", "wait 5", "menu complete_route", "wait 2", "button positive", "wait 5", "quit"
                }).ToArray());

                Assert.Contains("== RouteView \"Route number 2 Skip deliveries South\"", output);
                Assert.Contains("message \"Are you sure\"", output);
                // The part after the last line starting "== " is the most recent view header and
                // what follows it.
                var last = output.Substring(output.LastIndexOf("\n== ") + 1);
                Assert.StartsWith("== WorkItemContainerSelectionView", last);
                Assert.DoesNotContain("Skip deliveries South", last);
            }
        }

        [Fact]
        public void CrewResequencesTheRouteJobs()
        {
            using (var server = ServerStandIn.WithTestData("RouteJobs/SYNOLIO.Mobile.GarvoTra.Entity.SystemConfigurationEntity.xml"))
            {
                var output = AndroidHost.Run(AndroidHost.ToHomeScreen(server.Url).Concat(new[]
                {
                    "tap routeListView 0", "wait 10", "menu action_re_sequence", "wait 2", "button positive", "wait 3", "quit"
                }).ToArray());

                // IndexOf returns -1 when the view never appeared. The assert then fails and
                // prints the whole output.
                var screen = output.IndexOf("== ScheduleResequenceView");
                Assert.True(screen > 0, output);
                Assert.Contains("J8001", output.Substring(screen));
                Assert.Contains("J8002", output.Substring(screen));
            }
        }

        /// <summary>
        /// Map functionality is turned on at login and a location is set before opening the route.
        /// Tapping jump_icon_btn 1 picks the second site in the jump list.
        /// </summary>
        [Fact]
        public void CrewPicksTheSecondDisposalSiteOfTheMapsJumpList()
        {
            using (var server = ServerStandIn.WithTestData("RouteJobs/SYNOLIO.Mobile.GarvoTra.Entity.SystemConfigurationEntity.xml",
                       "RouteScreen/JumpList-SYNOLIO.Mobile.GarvoTra.Entity.DisposalSupplierSiteEntity.xml"))
            {
                var device = AndroidHost.DeviceAtLogin(server.Url, ("IsMapFunctionalityEnabledOnRoutes", "True"));
                var output = AndroidHost.RunIn(device, AndroidHost.ToHomeScreen(server.Url).Skip(7).Concat(new[]
                {
                    "location 51.5005 -0.1415", "tap routeListView 0", "wait 10", "tap filter_map_tab", "wait 4",
                    "menu navigation_jump_list", "wait 3", "tap jump_icon_btn 1", "wait 3", "quit"
                }).ToArray());

                var tapped = output.IndexOf("> tap jump_icon_btn 1");
                // The site's name must be on the button before the tap. After the tap no dialog
                // may appear, and the DisposalTrip file saved on the device must hold
                // SupplierSiteId 402.
                Assert.Contains("jump_icon_btn Button \"South Recycling Centre\"", output.Substring(0, tapped));
                Assert.DoesNotContain("\ndialog ", output.Substring(tapped));
                Assert.Contains("\"SupplierSiteId\":402", File.ReadAllText(Path.Combine(device, "external/files/mobile/AppData/DisposalTrip")));
            }
        }

        /// <summary>
        /// Three lifts are sent after the route opens. TAG7001 and TAG7002 must match visits and
        /// UNKNOWN99 must not, giving counts of 2 and 1. Opening the matched list must show
        /// TAG7001.
        /// </summary>
        [Fact]
        public void LiftsFromTheHardwareAreMatchedToTheirVisits()
        {
            using (var server = ServerStandIn.WithTestData("RouteJobs/SYNOLIO.Mobile.GarvoTra.Entity.SystemConfigurationEntity.xml",
                       "RouteScreen/Lifts-SYNOLIO.Mobile.GarvoTra.Entity.CollectionRouteEntity.xml",
                       "RouteScreen/Lifts-SYNOLIO.Mobile.GarvoTra.Entity.RouteVisitEntity.xml"))
            using (var hardware = new HardwareStandIn("12121212-1212-4212-8212-121212121212@hws.local", "hwpass1"))
            {
                var output = RunWithHardware(server.Url, hardware, "12121212-1212-4212-8212-121212121212",
                    new[]
                    {
                        "type LoginView_txtUsername driver1", "type LoginView_txtPassword collect123", "tap LoginView_btnLogin", "wait 10", "wait 30 vehiclesListView",
                        "tap vehiclesListView 0", "tap okButton", "wait 10", "tap routeListView 0", "wait 10"
                    },
                    new[] { "lift TAG7001 85.5", "lift TAG7002 60.2", "lift UNKNOWN99 40" },
                    new[] { "wait 10", "screen", "tap matchedLiftEvents", "wait 3", "quit" });

                var last = output.Substring(output.LastIndexOf("> screen"));
                Assert.Contains("matchedLiftEventsCount TextView \"2\"", last);
                Assert.Contains("unmatchedLiftEventsCount TextView \"1\"", last);
                Assert.Contains("== LiftEventViewerView", last);
                Assert.Contains("textview_tag TextView \"TAG7001\"", last);
            }
        }

        /// <summary>
        /// Route preview mode is on here, and a location is set before Agree is tapped. One lift
        /// for TAG7001 must count as matched before the manual lift screen opens. A manual lift on
        /// row 4 then completes the visit. The 75-second wait gives the upload time to finish, so
        /// the lift files can be read from the server's uploads folder.
        /// </summary>
        [Fact]
        public void ManualLiftCompletesTheVisitAndItsLiftsReachTheServer()
        {
            using (var server = ServerStandIn.WithTestData("RouteJobs/SYNOLIO.Mobile.GarvoTra.Entity.SystemConfigurationEntity.xml",
                       "RouteScreen/Lifts-SYNOLIO.Mobile.GarvoTra.Entity.CollectionRouteEntity.xml",
                       "RouteScreen/Lifts-SYNOLIO.Mobile.GarvoTra.Entity.RouteVisitEntity.xml"))
            using (var hardware = new HardwareStandIn("12121212-1212-4212-8212-121212121212@hws.local", "hwpass1"))
            {
                var output = RunWithHardware(server.Url, hardware, "12121212-1212-4212-8212-121212121212",
                    new[]
                    {
                        "type LoginView_txtUsername driver1", "type LoginView_txtPassword collect123", "tap LoginView_btnLogin", "wait 10", "wait 30 vehiclesListView",
                        "tap vehiclesListView 0", "tap okButton", "wait 10", "tap routeListView 0", "wait 10",
                        "location 51.5005 -0.1415", "tap Agree", "wait 3", "button positive", "wait 8"
                    },
                    new[] { "lift TAG7001 85.5" },
                    new[] { "wait 8", "screen", "tap work_items_list 4", "wait 3", "tap AcceptDefault", "wait 4", "tap ManualliftCalcButton", "wait 4", "screen", "tap btnComplete", "wait 75", "quit" },
                    true);

                var started = output.IndexOf("> screen");
                // The window runs from the first "screen" dump to the work item tap, so the count
                // is read before the manual lift.
                Assert.Contains("matchedLiftEventsCount TextView \"1\"", output.Substring(started, output.IndexOf("> tap work_items_list 4") - started));
                var dialog = output.Substring(output.LastIndexOf("> screen"));
                // Carriage returns are removed first, so the match works on both line-ending
                // styles. The btnComplete line must end straight after its type, with no text
                // after it.
                Assert.Contains("btnComplete Button\n", dialog.Replace("\r", ""));
                Assert.DoesNotContain("ManualLiftZero", dialog);
                // Reads every upload file that holds a LiftEventEntity. One of them must be a
                // manual lift for visit 7003.
                var lifts = Directory.GetFiles(Path.Combine(server.DataFolder, "uploads")).Select(File.ReadAllText).Where(u => u.Contains("<LiftEventEntity>")).ToList();
                Assert.Contains(lifts, u => u.Contains("<RouteVisitId>7003</RouteVisitId>") && u.Contains("<IsManual>true</IsManual>"));
            }
        }

        // Runs the host on a device folder already set up for the server and the hardware stand-in; the lifts are
        // published once the first commands have run, then the rest follow.
        private static string RunWithHardware(string serverUrl, HardwareStandIn hardware, string deviceGuid, string[] before, string[] lifts, string[] after, bool preview = false)
        {
            // The host assemblies and Assets/application.config are read from the test's output
            // folder.
            var folder = AppContext.BaseDirectory;
            var data = Directory.CreateTempSubdirectory("gt-app-").FullName;
            var mobile = Directory.CreateDirectory(Path.Combine(data, "external/files/mobile")).FullName;
            // Device.Guid is written into the device's mobile folder, the same folder the edited
            // configuration is saved to.
            File.WriteAllText(Path.Combine(mobile, "Device.Guid"), deviceGuid);
            var config = File.ReadAllText(Path.Combine(folder, "Assets/application.config"));
            // Each key's value is replaced where the line key="..." value="..." occurs. A key
            // missing from the file is left as it is, with no error.
            foreach (var (key, value) in new[]
                     {
                         ("ServerAddress", serverUrl), ("IsApplicationConfigured", "True"), ("IsHardwareIntegrationEnabled", "True"),
                         ("HardwareServicesLocation", "OnDevice"), ("HardwareIntegrationServerDomainName", "@hws.local"),
                         ("HardwareIntegrationServerUserPassword", "hwpass1"), ("RoutePreviewModeEnabled", preview ? "True" : "False")
                     })
                config = System.Text.RegularExpressions.Regex.Replace(config, $"key=\"{key}\" value=\"[^\"]*\"", $"key=\"{key}\" value=\"{value}\"");
            File.WriteAllText(Path.Combine(mobile, "application.config"), config);

            // Both output and input are redirected so the test can send commands as lines and
            // collect everything the host prints.
            var start = new ProcessStartInfo("dotnet",
                $"\"{Path.Combine(folder, "AndroidHost.dll")}\" --app \"{folder}\" --data \"{data}\" --assembly \"{Path.Combine(folder, "SYNOLIO.Mobile.GarvoTra.Client.Android.dll")}\"")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true
            };
            var output = new StringBuilder();
            using (var host = Process.Start(start))
            {
                // The handler runs on another thread, so every use of the builder takes a lock on
                // it.
                host.OutputDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
                host.BeginOutputReadLine();
                foreach (var command in before)
                    host.StandardInput.WriteLine(command);
                // Each command the host runs is echoed on a line starting "> ". This loop waits up
                // to 120 seconds until one echo per "before" command has appeared. The extra two
                // seconds give the last command time to settle.
                var until = DateTime.Now.AddSeconds(120);
                while (DateTime.Now < until && Count(output, "\n> ") < before.Length)
                    Thread.Sleep(500);
                Thread.Sleep(2000);
                // Lifts are sent three seconds apart, so each one reaches the app on its own.
                foreach (var lift in lifts)
                {
                    hardware.Send(lift);
                    Thread.Sleep(3000);
                }
                foreach (var command in after)
                    host.StandardInput.WriteLine(command);
                // Closing input lets the host finish once it has read the "after" commands.
                host.StandardInput.Close();
                // The timed wait fails the test after three minutes. The parameterless wait that
                // follows also waits for the asynchronous output reading to finish, so no output
                // lines are missed.
                Assert.True(host.WaitForExit(180000), "the host did not finish");
                host.WaitForExit();
                lock (output) return output.ToString();
            }
        }

        /// <summary>
        /// Counts matches that do not overlap, using ordinal comparison. The leading "\n" lets a
        /// match at the very start of the output count as a line start. For example, an output of
        /// "&gt; a\n&gt; b\n" with text "\n&gt; " gives 2.
        /// </summary>
        private static int Count(StringBuilder output, string text)
        {
            lock (output)
            {
                var s = "\n" + output;
                int count = 0, i = 0;
                while ((i = s.IndexOf(text, i, StringComparison.Ordinal)) >= 0) { count++; i += text.Length; }
                return count;
            }
        }

        // The hardware-services stand-in as a process of its own (port 65200), fed lifts on its standard input.
        private sealed class HardwareStandIn : IDisposable
        {
            private readonly Process process;

            public HardwareStandIn(string user, string password)
            {
                // The hardware process is started with the same user and password that
                // RunWithHardware writes into the app's configuration.
                var dll = Path.Combine(AppContext.BaseDirectory, "GarvoTra.HardwareServices.StandIn.dll");
                process = Process.Start(new ProcessStartInfo("dotnet", $"\"{dll}\" --user {user} --password {password}")
                {
                    RedirectStandardInput = true,
                    RedirectStandardOutput = true
                });
                // Blocks until the process prints its first line before the test goes on. After
                // that, the rest of the output is read in the background so the pipe never fills
                // up and blocks the process.
                process.StandardOutput.ReadLine();
                _ = process.StandardOutput.ReadToEndAsync();
            }

            /// <summary>
            /// Each command is written as one line to the process's input, such as "lift TAG7001
            /// 85.5".
            /// </summary>
            public void Send(string command) => process.StandardInput.WriteLine(command);

            /// <summary>
            /// The process does not stop on its own, so it is killed and then waited on before the
            /// test moves on.
            /// </summary>
            public void Dispose()
            {
                process.Kill();
                process.WaitForExit();
            }
        }
    }
}
