using System.IO;
using System.Text.RegularExpressions;
using SYNOLIO.Mobile.Client.GPS;
using SYNOLIO.Mobile.Entity.Mapping;
using Xunit;

namespace GarvoTra.Tests
{
    // Ad-hoc site audit: a site no longer on the device is found on the server, opened, its bin repaired and a new bin delivered,
    // both jobs sent to the server; a bin delivered to an audited bin's order; a new order from the schedule screen, saved and
    // sent to the server.
    public class SiteAuditTests
    {
        [Fact]
        public void SiteAtTheSearchedPositionIsNoDistanceAway()
        {
            // Assert.Equal compares the doubles exactly, so two identical coordinates must give
            // exactly zero.
            Assert.Equal(0, GPSMaths.DistanceInKM(new GPSCoordinate(51.0, -2.58), new GPSCoordinate(51.0, -2.58)));
        }

        [Fact]
        public void SiteClearedFromTheDeviceIsFoundOnTheServerAuditedAndItsJobsReachTheServer()
        {
            using (var server = ServerStandIn.WithTestData("SiteAudit"))
            {
                // The wizard of an ad-hoc job, from its action through the pages given to Complete.
                string[] Wizard(params string[] pages) => new[] { "wait 4", "tap container_overview_next_button", "wait 2" }.Concat(pages)
                    .Concat(new[] { "tap containerSignatureNextButton", "wait 2", "tap containerSignatureNextButton", "wait 2", "tap containerReviewCompleteButton", "wait 3" }).ToArray();
                // The local audit data is cleared after the first search, so the following taps on
                // the first result work from what the server returns; each screen command prints
                // the list for the checks below.
                var output = AndroidHost.Run(AndroidHost.ToHomeScreen(server.Url).Concat(new[]
                {
                    "menu action_start_adhoc", "wait 3", "type editSearchText Market", "tap btnSearch", "wait 3",
                    "menu menu_item_clear_local_audit", "wait 5", "screen",
                    "tap listViewSiteResults 0", "wait 8", "screen", "tap listViewSiteResults 0", "wait 4",
                    "tap notification_layout 1", "menu repairAsset"
                }).Concat(Wizard("tap containerNextButton", "wait 2", "tap partNextButton", "wait 2"))
                    .Concat(new[] { "tap NewBinButton" }).Concat(Wizard("type barcodeSerialNumberEditText SN-NEW-1", "tap containerNextButton", "wait 2"))
                    .Concat(new[] { "back", "wait 2", "back", "wait 2", "menu action_force_sync", "wait 10", "quit" }).ToArray());

                // Three windows are checked: before clearing, the site is listed; between clearing
                // and the server search, it is not; between the search and the detail view, it is
                // listed again.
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
                // The audited bin's line must show on the detail view before the repair editor
                // opens, and the editor must carry the site's name.
                Assert.Contains("1100L bin | General waste | SN-9201", output.Substring(detail, repair - detail));
                Assert.Contains("site_name TextView \"Market Butchers\"", output.Substring(repair));
                Assert.Contains("== DropContainerJobEditorView", output);

                // The repair of the audited bin and the new bin, completed, reach the server.
                var uploads = server.Uploads;
                // Lazy .*? stops each match at the first closing tag, so every job entity is its
                // own string; without RegexOptions.Singleline a dot does not cross a newline, so
                // each entity must sit on one line of the upload.
                var jobs = Regex.Matches(uploads, "<ContainerJobEntity>.*?</ContainerJobEntity>").Select(m => m.Value).ToList();
                Assert.Contains(jobs, job => job.Contains("<SendStatus>Complete</SendStatus>") && job.Contains("<ActionTypeEnum>Repair</ActionTypeEnum>") && job.Contains("<ContainerSerialNo>SN-9201</ContainerSerialNo>"));
                Assert.Contains(jobs, job => job.Contains("<SendStatus>Complete</SendStatus>") && job.Contains("<ActionTypeEnum>Drop</ActionTypeEnum>") && job.Contains("<DeliveredSerialNo>SN-NEW-1</DeliveredSerialNo>"));
                // Every uploaded job, not only the two checked above, must belong to site 902.
                Assert.True(jobs.All(job => job.Contains("<CustomerSiteId>902</CustomerSiteId>")), uploads);
            }
        }

        [Fact]
        public void DeliveryToAnAuditedBinReachesTheServerAsADrop()
        {
            using (var server = ServerStandIn.WithTestData("SiteAudit"))
            {
                // Only the uploads are checked here, so the printed output is not kept.
                AndroidHost.Run(AndroidHost.ToHomeScreen(server.Url).Concat(new[]
                {
                    "menu action_start_adhoc", "wait 3", "type editSearchText Market", "tap btnSearch", "wait 3", "tap listViewSiteResults 0", "wait 8",
                    "tap notification_layout 1", "menu newBin", "wait 4", "tap container_overview_next_button", "wait 2",
                    "type barcodeSerialNumberEditText SN-NEW-2", "tap containerNextButton", "wait 2", "tap containerSignatureNextButton", "wait 2",
                    "tap containerSignatureNextButton", "wait 2", "tap containerReviewCompleteButton", "wait 3",
                    "back", "wait 2", "back", "wait 2", "menu action_force_sync", "wait 10", "quit"
                }).ToArray());

                var jobs = Regex.Matches(server.Uploads, "<ContainerJobEntity>.*?</ContainerJobEntity>").Select(m => m.Value).ToList();
                // The delivery is started from the audited bin's notification, so the drop job
                // must carry that bin's order item id, 9201.
                Assert.Contains(jobs, job => job.Contains("<ActionTypeEnum>Drop</ActionTypeEnum>") && job.Contains("<DeliveredSerialNo>SN-NEW-2</DeliveredSerialNo>") && job.Contains("<SiteOrderItemId>9201</SiteOrderItemId>"));
            }
        }

        [Fact]
        public void SiteIsFoundByItsPostCodeAndShownWithItsHouseNumber()
        {
            using (var server = ServerStandIn.WithTestData("SiteAudit"))
            {
                // The sites are received and stored in a first run; the restarted app reads them from its store.
                var device = AndroidHost.DeviceAtLogin(server.Url, ("NewOrderEnabled", "True"));
                // DeviceAtLogin leaves the device at the login screen, so Skip(7) drops the seven
                // commands of ToHomeScreen that come before login, the same seven that ToLogin in
                // StartJobTests keeps.
                AndroidHost.RunIn(device, AndroidHost.ToHomeScreen(server.Url).Skip(7).Append("quit").ToArray());
                // This second run on the same device folder is the restarted app; a search by the
                // postcode prefix must list the site with its house number first.
                var output = AndroidHost.RunIn(device, AndroidHost.ToHomeScreen(server.Url).Skip(7).Concat(new[]
                {
                    "select tabs 1", "wait 2", "tap scheduleListView 1", "wait 3", "tap vehicle_check_next", "wait 1",
                    "tap vehicle_check_signature_capture_button", "wait 2", "tap SignatureCaptureView_sigArea", "tap SignatureCaptureView_btnSave", "wait 2",
                    "tap vehicle_check_submit", "wait 5", "tap scheduleListView 1", "wait 3", "menu neworder", "wait 3", "location 51.506 -0.145", "wait 2",
                    "type editSearch GV2", "enter editSearch search", "wait 3", "screen", "quit"
                }).ToArray());

                var browser = output.IndexOf("== CustomerBrowserView");
                Assert.True(browser > 0, output);
                Assert.Contains("2,Quay Street,GV2 1QS", output.Substring(browser));
            }
        }

        [Fact]
        public void NewOrderStartsForASiteFoundFromTheScheduleScreen()
        {
            using (var server = ServerStandIn.WithTestData("SiteAudit"))
            {
                // New orders and their prices are on in the device's settings, with the ids an order needs; a short sync
                // period sends the order soon after it is saved.
                var data = Directory.CreateTempSubdirectory("gt-app-").FullName;
                // The build's Assets configuration is edited and written into the device folder
                // before the app's first run on it.
                var config = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Assets/application.config"));
                // Each key's value attribute is rewritten where the key appears; a key missing
                // from the template is not added, because Regex.Replace then finds nothing to
                // change.
                foreach (var (key, value) in new[] { ("NewOrderEnabled", "True"), ("AdditionalJobEnabled", "True"), ("CompanyOutletId", "1"), ("DestinationId", "1"), ("MaterialClassId", "1"), ("MaterialId", "1"), ("PollingPeriod", "10000") })
                    config = Regex.Replace(config, $"key=\"{key}\" value=\"[^\"]*\"", $"key=\"{key}\" value=\"{value}\"");
                Directory.CreateDirectory(Path.Combine(data, "external/files/mobile"));
                File.WriteAllText(Path.Combine(data, "external/files/mobile/application.config"), config);

                var vehicleCheck = new[]
                {
                    "tap vehicle_check_next", "wait 1", "tap vehicle_check_signature_capture_button", "wait 2", "tap SignatureCaptureView_sigArea",
                    "tap SignatureCaptureView_btnSave", "wait 2", "tap vehicle_check_submit", "wait 5"
                };
                // The vehicle check is passed from the schedule tab before schedule item 1 is
                // opened again for the order; the location command places the device near the
                // searched sites, and the 30-second wait after saving gives the short polling
                // period set above time to send the order.
                var output = AndroidHost.RunIn(data, AndroidHost.ToHomeScreen(server.Url)
                    .Concat(new[] { "select tabs 1", "wait 2", "tap scheduleListView 1", "wait 3" }).Concat(vehicleCheck)
                    .Concat(new[]
                    {
                        "tap scheduleListView 1", "wait 3", "menu neworder", "wait 3", "location 51.506 -0.145", "wait 2",
                        "type editSearch Quay", "enter editSearch search", "wait 3", "tap searchResults 0", "wait 1", "tap buttonSelect", "wait 5",
                        "select view_order_service_agreement 1", "wait 3", "select view_order_service 1", "wait 3", "tap view_order_job_prices 0",
                        "type view_order_notes Side gate", "menu menu_order_local_save", "wait 2", "button positive", "wait 30", "quit"
                    }).ToArray());

                var browser = output.IndexOf("== CustomerBrowserView");
                Assert.True(browser > 0, output);
                // The order screen is looked up from the browser screen onward, and the following
                // assertions look only from the order screen to the end.
                var order = output.IndexOf("== OrderView", browser);
                Assert.True(order > 0, output);
                Assert.Contains("view_order_customer_site_name TextView \"Harbour Cafe\"", output.Substring(order));
                Assert.Contains("*0: Empty General waste 1100L bin", output.Substring(order));
                Assert.Contains("New order submitted: 1, Harbour Cafe Ltd", output.Substring(order));

                // The order for the site, with the agreement, service, notes and the chosen price, reaches the server.
                var uploads = server.Uploads;
                var siteOrder = Regex.Match(uploads, "<SiteOrderEntity>.*?</SiteOrderEntity>");
                Assert.True(siteOrder.Success, uploads);
                foreach (var value in new[] { "<CustomerSiteId>1601</CustomerSiteId>", "<ServiceAgreementId>1</ServiceAgreementId>", "<ServiceId>1</ServiceId>", "<Notes>Side gate</Notes>" })
                    Assert.Contains(value, siteOrder.Value);
                // The order's GUID ties it to its price entity; the pattern needs the price
                // entity, that GUID and price id 1 in this order within the uploads.
                var guid = Regex.Match(siteOrder.Value, "<GUID>(.*?)</GUID>").Groups[1].Value;
                Assert.Matches($"<ServiceAgreementPricesForNewJobsEntity>.*<SiteOrderGuid>{guid}</SiteOrderGuid>.*<ServiceAgreementPriceIds><int>1</int></ServiceAgreementPriceIds>", uploads);
            }
        }
    }
}
