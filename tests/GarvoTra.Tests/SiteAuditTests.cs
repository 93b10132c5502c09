using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace GarvoTra.Tests
{
    // Ad-hoc site audit: a site no longer on the device is found on the server, opened, and a repair of its bin started; a new
    // order from the schedule screen.
    public class SiteAuditTests
    {
        private static ServerStandIn StartServer()
        {
            var server = new ServerStandIn(ServerStandIn.ExampleData);
            foreach (var file in Directory.GetFiles(Path.Combine(ServerStandIn.RepositoryRoot, "tests/GarvoTra.Tests/Data/SiteAudit")))
                File.Copy(file, Path.Combine(server.DataFolder, "entities", Path.GetFileName(file)));
            return server;
        }

        [Fact]
        public void SiteClearedFromTheDeviceIsFoundOnTheServerAndItsBinRepairStarted()
        {
            using (var server = StartServer())
            {
                var output = AndroidHost.Run(AndroidHost.ToHomeScreen(server.Url).Concat(new[]
                {
                    "menu action_start_adhoc", "wait 3", "type editSearchText Market", "tap btnSearch", "wait 3",
                    "menu menu_item_clear_local_audit", "wait 5", "screen",
                    "tap listViewSiteResults 0", "wait 8", "screen", "tap listViewSiteResults 0", "wait 4",
                    "tap notification_layout 1", "menu repairAsset", "wait 4", "quit"
                }).ToArray());

                var cleared = output.IndexOf("> menu menu_item_clear_local_audit");
                var serverSearch = output.IndexOf("> tap listViewSiteResults 0");
                Assert.True(cleared > 0 && serverSearch > cleared, output);
                Assert.Contains("Market Butchers", output.Substring(0, cleared));
                Assert.DoesNotContain("Market Butchers", output.Substring(cleared, serverSearch - cleared));
                var detail = output.IndexOf("== CustomerSiteAuditDetailView", serverSearch);
                Assert.True(detail > 0, output);
                Assert.Contains("Market Butchers", output.Substring(serverSearch, detail - serverSearch));
                var repair = output.IndexOf("== RepairContainerJobEditorView", detail);
                Assert.True(repair > 0, output);
                Assert.Contains("1100L bin | General waste | SN-9201", output.Substring(detail, repair - detail));
                Assert.Contains("site_name TextView \"Market Butchers\"", output.Substring(repair));
            }
        }

        [Fact]
        public void NewOrderStartsForASiteFoundFromTheScheduleScreen()
        {
            using (var server = StartServer())
            {
                // New orders are on in the device's settings, with the ids an order needs.
                var data = Directory.CreateTempSubdirectory("gt-app-").FullName;
                var config = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Assets/application.config"));
                foreach (var (key, value) in new[] { ("NewOrderEnabled", "True"), ("CompanyOutletId", "1"), ("DestinationId", "1"), ("MaterialClassId", "1"), ("MaterialId", "1") })
                    config = Regex.Replace(config, $"key=\"{key}\" value=\"[^\"]*\"", $"key=\"{key}\" value=\"{value}\"");
                Directory.CreateDirectory(Path.Combine(data, "external/files/mobile"));
                File.WriteAllText(Path.Combine(data, "external/files/mobile/application.config"), config);

                var vehicleCheck = new[]
                {
                    "tap vehicle_check_next", "wait 1", "tap vehicle_check_signature_capture_button", "wait 2", "tap SignatureCaptureView_sigArea",
                    "tap SignatureCaptureView_btnSave", "wait 2", "tap vehicle_check_submit", "wait 5"
                };
                var output = AndroidHost.RunIn(data, AndroidHost.ToHomeScreen(server.Url)
                    .Concat(new[] { "select tabs 1", "wait 2", "tap scheduleListView 1", "wait 3" }).Concat(vehicleCheck)
                    .Concat(new[]
                    {
                        "tap scheduleListView 1", "wait 3", "menu neworder", "wait 3", "location 51.506 -0.145", "wait 2",
                        "type editSearch Quay", "enter editSearch search", "wait 3", "tap searchResults 0", "wait 1", "tap buttonSelect", "wait 5", "quit"
                    }).ToArray());

                var browser = output.IndexOf("== CustomerBrowserView");
                Assert.True(browser > 0, output);
                var order = output.IndexOf("== OrderView", browser);
                Assert.True(order > 0, output);
                Assert.Contains("Quay Street", output.Substring(order));
            }
        }
    }
}
