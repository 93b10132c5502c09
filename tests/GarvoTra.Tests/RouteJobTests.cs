/*
 * Drives the Android app through scripted command lists run by AndroidHost, then checks the text
 * the host prints and the XML that ServerStandIn keeps in Uploads. Each test seeds a ServerStandIn
 * with entity XML files and walks from ToHomeScreen's commands into the first route. It then opens
 * a work item by its row and steps through that job's pages. Most tests finish with a sync, so the
 * completed job is uploaded before asserting. Screen checks usually read the text after the last
 * "> screen" command, so earlier screens cannot satisfy them. The using blocks dispose the server
 * once the asserts have run.
 */
using System.IO;
using Xunit;

namespace GarvoTra.Tests
{
    // Route jobs from open to complete, and the route-item gallery, as the server stand-in receives them.
    public class RouteJobTests
    {
        /// <summary>
        /// With no extra entity files the first route row opens job J8001, which is shown as
        /// RouteJobCollectionView. The signature pad is tapped twice: first with a printed name,
        /// which the uploads record as the Customer picture, then without one, recorded as the
        /// Driver picture. "button positive" confirms the dialog shown after the first signature
        /// page.
        /// </summary>
        [Fact]
        public void DriverCompletesACollectionJobWithSignaturesAndItReachesTheServer()
        {
            using (var server = ServerStandIn.WithTestData("RouteJobs/SYNOLIO.Mobile.GarvoTra.Entity.SystemConfigurationEntity.xml"))
            {
                // The commands are added after ToHomeScreen's list and run in order. "wait n"
                // gives the app time to load a view before the next tap; "menu action_sync"
                // followed by a long wait lets the upload finish before the host quits.
                var output = AndroidHost.Run(AndroidHost.ToHomeScreen(server.Url).Concat(new[]
                {
                    "tap routeListView 0", "wait 10", "tap Open", "wait 5",
                    "type driverNotesInputText Bins behind the gate", "tap bottom_order_details_next_button", "wait 2",
                    "tap signaturePadView", "type editTextPrintedName Jane Baker", "tap button_routejob_details_next", "wait 2", "button positive",
                    "tap productivityCompleteButton", "wait 2",
                    "tap signaturePadView", "tap button_routejob_details_next", "wait 3",
                    "tap button_complete", "wait 5", "menu action_sync", "wait 15", "quit"
                }).ToArray());

                Assert.Contains("== RouteJobCollectionView", output);
                Assert.Contains("*Review", output);
                // Uploads is searched as one string, so each Contains only proves that the element
                // appears in some upload, not which upload holds it.
                var uploads = server.Uploads;
                Assert.Contains("<JobReference>J8001</JobReference>", uploads);
                Assert.Contains("<DriverNotes>Bins behind the gate</DriverNotes>", uploads);
                Assert.Contains("<CustomerSignatureName>Jane Baker</CustomerSignatureName>", uploads);
                Assert.Contains("<PictureSource>Customer</PictureSource>", uploads);
                Assert.Contains("<PictureSource>Driver</PictureSource>", uploads);
            }
        }

        // A selected job with no work item extras shows no extras button.
        [Fact]
        public void SelectedJobWithoutExtrasHasNoExtrasButton()
        {
            // Row 1 of work_items_list is J8002, which has no extras, so tapping the extras button
            // in that row must fail in the host instead of opening AdditionalExtrasView.
            using (var server = ServerStandIn.WithTestData("RouteJobs/SYNOLIO.Mobile.GarvoTra.Entity.SystemConfigurationEntity.xml"))
            {
                var output = AndroidHost.Run(AndroidHost.ToHomeScreen(server.Url).Concat(new[]
                {
                    "tap routeListView 0", "wait 10", "tap work_items_list 1", "wait 3", "tap workitem_extrasButton_layout 1", "wait 3", "quit"
                }).ToArray());

                Assert.Contains("1: J8002 | Exchange", output);
                // The host reports a tap on a view that is not in the row with a line starting "!"
                // and keeps going, so the run still reaches "quit".
                Assert.Contains("! workitem_extrasButton_layout is not in row 1", output);
                Assert.DoesNotContain("== AdditionalExtrasView", output);
            }
        }

        /// <summary>
        /// Adding RouteJobEntity.xml gives the first route job J8003, a scan job. BAG001 is scanned
        /// first and the barcode button is tapped before BAG101, and only BAG101 is required in the
        /// uploads. The first signature-page next tap comes before any signature is drawn, so it
        /// must raise the empty-signature toast. The page is then retried with a signature and a
        /// name.
        /// </summary>
        [Fact]
        public void DriverScansItemsOfAScanJobIsRefusedWithoutASignatureAndCompletesIt()
        {
            using (var server = ServerStandIn.WithTestData("RouteJobs/SYNOLIO.Mobile.GarvoTra.Entity.SystemConfigurationEntity.xml", "RouteJobs/SYNOLIO.Mobile.GarvoTra.Entity.RouteJobEntity.xml"))
            {
                var output = AndroidHost.Run(AndroidHost.ToHomeScreen(server.Url).Concat(new[]
                {
                    "tap routeListView 0", "wait 10", "tap Open", "wait 5", "tap bottom_order_details_next_button", "wait 2",
                    "tap addItem", "wait 3", "scan BAG001", "tap btnBarcode", "wait 3", "scan BAG101", "wait 5", "tap saveButton", "wait 3",
                    "tap page_move_next_button", "wait 2", "tap button_routejob_details_next", "wait 1",
                    "tap signaturePadView", "type editTextPrintedName Jane Baker", "tap button_routejob_details_next", "wait 2", "button positive",
                    "tap productivityCompleteButton", "wait 2",
                    "tap signaturePadView", "tap button_routejob_details_next", "wait 3",
                    "tap button_complete", "wait 5", "menu action_sync", "wait 15", "quit"
                }).ToArray());

                Assert.Contains("== ScannedItemView", output);
                // The toast text is matched exactly as the app prints it, including its case and
                // wording.
                Assert.Contains("toast \"Empty signature reason message signaturepage\"", output);
                var uploads = server.Uploads;
                Assert.Contains("<JobReference>J8003</JobReference>", uploads);
                Assert.Contains("<Barcode>BAG101</Barcode>", uploads);
                Assert.Contains("<PictureSource>Customer</PictureSource>", uploads);
            }
        }

        /// <summary>
        /// Row 1 opens J8005. Two bins, GW0001 and GW0002, are scanned into the combination at list
        /// row 0 and saved. The later screen dump must count them as 2 against "240L wheelie bin",
        /// and the upload must carry ActualQuantity 2 and the second barcode.
        /// </summary>
        [Fact]
        public void DriverScansBinsOfAFlexiblePrePricedCombinationAndTheyAreCounted()
        {
            using (var server = ServerStandIn.WithTestData("RouteJobs/SYNOLIO.Mobile.GarvoTra.Entity.SystemConfigurationEntity.xml", "RouteJobs/SYNOLIO.Mobile.GarvoTra.Entity.RouteJobEntity.xml"))
            {
                var output = AndroidHost.Run(AndroidHost.ToHomeScreen(server.Url).Concat(new[]
                {
                    "tap routeListView 0", "wait 10", "tap work_items_list 1", "wait 3", "tap Open", "wait 5",
                    "tap bottom_order_details_next_button", "wait 2", "tap list 0", "wait 4",
                    "scan GW0001", "wait 5", "scan GW0002", "wait 5", "tap saveComboButton", "wait 3", "screen",
                    "tap next", "wait 2", "tap productivityCompleteButton", "wait 2", "tap button_complete", "wait 5",
                    "menu action_sync", "wait 15", "quit"
                }).ToArray());

                // Only the dump made by the one "screen" command is kept, so the "0: 2 | ..." row
                // must come from the combinations page after saving.
                var combinations = output.Substring(output.LastIndexOf("> screen"));
                Assert.Contains("0: 2 | 240L wheelie bin", combinations);
                var uploads = server.Uploads;
                Assert.Contains("<JobReference>J8005</JobReference>", uploads);
                Assert.Contains("<Barcode>GW0002</Barcode>", uploads);
                Assert.Contains("<ActualQuantity>2</ActualQuantity>", uploads);
            }
        }

        // The collected dialog offers the job's collected container types, though the job has no uncollected ones.
        [Fact]
        public void DriverAddsACollectedCombinationOfAFlexiblePrePricedJobFromItsContainerTypes()
        {
            // Stops at the dialog opened by addNewItem. Its first row must be the 240L wheelie
            // bin, even though that job has nothing left to collect.
            using (var server = ServerStandIn.WithTestData("RouteJobs/SYNOLIO.Mobile.GarvoTra.Entity.SystemConfigurationEntity.xml", "RouteJobs/SYNOLIO.Mobile.GarvoTra.Entity.RouteJobEntity.xml"))
            {
                var output = AndroidHost.Run(AndroidHost.ToHomeScreen(server.Url).Concat(new[]
                {
                    "tap routeListView 0", "wait 10", "tap work_items_list 1", "wait 3", "tap Open", "wait 5",
                    "tap bottom_order_details_next_button", "wait 2", "tap addNewItem", "wait 2", "screen", "quit"
                }).ToArray());

                Assert.Contains("0: 240L wheelie bin", output.Substring(output.LastIndexOf("> screen")));
            }
        }

        /// <summary>
        /// Runs the app twice in one temporary device folder, so the second run starts from the
        /// data the first run saved. The first run adds a combination and taps Add1 twice, giving a
        /// quantity of 2. The second run opens the same page again and must still list that entry
        /// with 2.
        /// </summary>
        [Fact]
        public void DriverEntersADeliveryQuantityOfAFlexiblePrePricedJobAndItIsKeptOverARestart()
        {
            using (var server = ServerStandIn.WithTestData("RouteJobs/SYNOLIO.Mobile.GarvoTra.Entity.SystemConfigurationEntity.xml", "Delivery/SYNOLIO.Mobile.GarvoTra.Entity.RouteJobEntity.xml"))
            {
                // CreateTempSubdirectory makes a new folder for each run of the test, so data from
                // an earlier test run cannot leak in.
                var device = Directory.CreateTempSubdirectory("gt-app-").FullName;
                var toDelivery = new[] { "tap routeListView 0", "wait 10", "tap Open", "wait 5", "tap bottom_order_details_next_button", "wait 2" };
                AndroidHost.RunIn(device, AndroidHost.ToHomeScreen(server.Url).Concat(toDelivery).Concat(new[]
                {
                    "tap addNewItem", "wait 2", "tap flexiblePrePriceComboListView1 0", "tap flexiblePrePriceComboListView2 0",
                    "tap flexiblePrepriceComboRemainingAdd1Button", "tap flexiblePrepriceComboRemainingAdd1Button", "tap OK", "wait 3", "quit"
                }).ToArray());
                // The second run leaves out the first seven commands of ToHomeScreen's list. It
                // then repeats the steps to the delivery page and dumps it.
                var output = AndroidHost.RunIn(device, AndroidHost.ToHomeScreen(server.Url).Skip(7).Concat(toDelivery).Append("screen").Append("quit").ToArray());

                Assert.Contains("0: [ContainerMaterialDiscrepancy] | 240L wheelie bin | General waste | 2", output.Substring(output.LastIndexOf("> screen")));
            }
        }

        /// <summary>
        /// Loads ChargeEntity and ConsumableEntity so the charges list has rows. Tapping list rows
        /// 0 and 1 adds two charges; the dump must show row 1 as "Extra bag charge" with 2. A
        /// payment of 25 is then added. The upload must carry ChargeId 12 and Amount 25.
        /// </summary>
        [Fact]
        public void DriverAddsChargesAndAPaymentToAnInstallationJobAndCompletesIt()
        {
            using (var server = ServerStandIn.WithTestData("RouteJobs/SYNOLIO.Mobile.GarvoTra.Entity.SystemConfigurationEntity.xml", "RouteJobs/SYNOLIO.Mobile.GarvoTra.Entity.RouteJobEntity.xml",
                "RouteJobs/SYNOLIO.Mobile.GarvoTra.Entity.ChargeEntity.xml", "RouteJobs/SYNOLIO.Mobile.GarvoTra.Entity.ConsumableEntity.xml"))
            {
                var output = AndroidHost.Run(AndroidHost.ToHomeScreen(server.Url).Concat(new[]
                {
                    "tap routeListView 0", "wait 10", "tap work_items_list 2", "wait 3", "tap Open", "wait 5",
                    "tap bottom_order_details_next_button", "wait 2", "tap charges_add_button", "wait 2",
                    "tap list 0", "tap list 1", "tap Close button text", "wait 2", "screen",
                    "tap page_move_next_button", "wait 2", "tap nextButton", "wait 2",
                    "tap fragmentrouteJobPayments_addButton", "wait 2", "type jobPaymentAmountEditText 25", "tap Ok", "wait 2",
                    "tap fragmentrouteJobPayments_next", "wait 2", "tap productivityCompleteButton", "wait 2", "tap button_complete", "wait 5",
                    "menu action_sync", "wait 15", "quit"
                }).ToArray());

                var charges = output.Substring(output.LastIndexOf("> screen"));
                Assert.Contains("1: Extra bag charge | 2", charges);
                var uploads = server.Uploads;
                Assert.Contains("<JobReference>J8004</JobReference>", uploads);
                Assert.Contains("<ChargeId>12</ChargeId>", uploads);
                Assert.Contains("<Amount>25</Amount>", uploads);
            }
        }

        // The payments page's totals show the charge total as charged and the payments as the paid amount.
        [Fact]
        public void PaymentsPageShowsTheChargeTotalAsChargedAndAPaymentAsPaid()
        {
            // The same installation job, but without charge data, so no charges are added before
            // the payment of 25.
            using (var server = ServerStandIn.WithTestData("RouteJobs/SYNOLIO.Mobile.GarvoTra.Entity.SystemConfigurationEntity.xml", "RouteJobs/SYNOLIO.Mobile.GarvoTra.Entity.RouteJobEntity.xml"))
            {
                var output = AndroidHost.Run(AndroidHost.ToHomeScreen(server.Url).Concat(new[]
                {
                    "tap routeListView 0", "wait 10", "tap work_items_list 2", "wait 3", "tap Open", "wait 5",
                    "tap bottom_order_details_next_button", "wait 2", "tap page_move_next_button", "wait 2", "tap nextButton", "wait 2",
                    "tap fragmentrouteJobPayments_addButton", "wait 2", "type jobPaymentAmountEditText 25", "tap Ok", "wait 2", "screen", "quit"
                }).ToArray());

                var totals = output.Substring(output.LastIndexOf("> screen"));
                // The class [^"\d]* allows any prefix without digits before the number, so "0.00"
                // or a symbol followed by "0.00" matches, but "10.00" does not.
                Assert.Matches("fragmentroutejobPayments_amountCharged TextView \"[^\"\\d]*0\\.00\"", totals);
                // With a payment of 25 and no charges, the amountDue field must read 25.00.
                Assert.Matches("fragmentroutejobPayments_amountDue TextView \"[^\"\\d]*25\\.00\"", totals);
            }
        }

        /// <summary>
        /// Row 3 opens nested job J8008. The serial SN4101 and the notes "Lid broken" are entered
        /// on the first service item and that item is completed. The second item is then completed
        /// too. Somewhere along the way, moving on with an open item must raise the
        /// incomplete-items toast.
        /// </summary>
        [Fact]
        public void DriverCompletesTheServiceItemsOfANestedJobIsRefusedWhileOneIsOpenAndItReachesTheServer()
        {
            using (var server = ServerStandIn.WithTestData("RouteJobs/SYNOLIO.Mobile.GarvoTra.Entity.SystemConfigurationEntity.xml", "RouteJobs/SYNOLIO.Mobile.GarvoTra.Entity.RouteJobEntity.xml"))
            {
                var output = AndroidHost.Run(AndroidHost.ToHomeScreen(server.Url).Concat(new[]
                {
                    "tap routeListView 0", "wait 10", "tap work_items_list 3", "wait 3", "tap Open", "wait 5",
                    "tap bottom_order_details_next_button", "wait 2", "tap routejob_details_service_page_next", "wait 2",
                    "tap routejob_details_arrival_of_products_listview 1", "tap ImageInfo", "wait 3",
                    "type txt_serialValue SN4101", "type txt_notesValue Lid broken", "tap done", "wait 3", "tap ImageComplete", "wait 2",
                    "tap routejob_details_arrival_of_products_listview 2", "tap ImageComplete", "wait 2", "screen",
                    "tap routejob_details_service_page_next", "wait 2", "tap nextButton", "wait 2",
                    "tap productivityCompleteButton", "wait 2", "tap button_complete", "wait 5",
                    "menu action_sync", "wait 15", "quit"
                }).ToArray());

                Assert.Contains("toast \"Routejob details incomplete work items moveon prompt\"", output);
                // The window runs from the first ImageComplete tap to the tap on item 2. In it the
                // progress must read "1 / 2", one of the two items done.
                var firstComplete = output.Substring(output.IndexOf("> tap ImageComplete"));
                Assert.Contains("| 1 / 2", firstComplete.Substring(0, firstComplete.IndexOf("> tap routejob_details_arrival_of_products_listview 2")));
                Assert.Contains("2: CW42", output.Substring(output.LastIndexOf("> screen")));
                var uploads = server.Uploads;
                Assert.Contains("<JobReference>J8008</JobReference>", uploads);
                Assert.Contains("<SerialNumber>SN4101</SerialNumber><Notes>Lid broken</Notes>", uploads);
                // Split returns one more piece than there are separators, so Length - 1 counts
                // matches: two completed items give three pieces, and 3 - 1 = 2.
                Assert.Equal(2, uploads.Split("<IsComplete>true</IsComplete><CompletedTimestamp>").Length - 1);
            }
        }

        [Fact]
        public void DriverTypesTheSerialsOfAnExchangeJobWhoseContainerTypeIsKnownAndTheyReachTheServer()
        {
            // ContainerTypeEntity.xml lets row 4's job J8009 show its container type by name ("6yd
            // skip"). The new serial is typed on the first page and the old one on the next. Both
            // serials must appear in the uploads.
            using (var server = ServerStandIn.WithTestData("RouteJobs/SYNOLIO.Mobile.GarvoTra.Entity.SystemConfigurationEntity.xml", "RouteJobs/SYNOLIO.Mobile.GarvoTra.Entity.RouteJobEntity.xml",
                "RouteJobs/SYNOLIO.Mobile.GarvoTra.Entity.ContainerTypeEntity.xml"))
            {
                var output = AndroidHost.Run(AndroidHost.ToHomeScreen(server.Url).Concat(new[]
                {
                    "tap routeListView 0", "wait 10", "tap work_items_list 4", "wait 3", "tap Open", "wait 5", "tap bottom_order_details_next_button", "wait 2",
                    "type containerSerialNo SN-NEW-1", "tap next", "wait 2", "type editTextSerialNumber SN-OLD-2", "tap button_next", "wait 2",
                    "tap productivityCompleteButton", "wait 2", "tap button_complete", "wait 5", "menu action_sync", "wait 15", "quit"
                }).ToArray());

                Assert.Contains("RouteJobCollection_Container TextView \"6yd skip\"", output);
                var uploads = server.Uploads;
                Assert.Contains("<JobReference>J8009</JobReference>", uploads);
                Assert.Contains("<SerialNumber>SN-NEW-1</SerialNumber>", uploads);
                Assert.Contains("<SerialNumber>SN-OLD-2</SerialNumber>", uploads);
            }
        }

        /// <summary>
        /// The device is created at the login step with VisitPhotoLimitPerQuantity set to 3, which
        /// allows two captures. The run then continues from the route list, leaving out the first
        /// seven commands of ToHomeScreen's list. AcceptDefault on row 2 leads to the route item
        /// gallery.
        /// </summary>
        [Fact]
        public void DriverTakesAPhotoInTheRouteItemGalleryAndItReachesTheServer()
        {
            using (var server = ServerStandIn.WithTestData("RouteJobs/SYNOLIO.Mobile.GarvoTra.Entity.SystemConfigurationEntity.xml",
                "RouteJobs/SYNOLIO.Mobile.GarvoTra.Entity.WorkItemActionBarButtonEntity.xml", "RouteJobs/SYNOLIO.Mobile.GarvoTra.Entity.CollectionRouteEntity.xml"))
            {
                var device = AndroidHost.DeviceAtLogin(server.Url, ("VisitPhotoLimitPerQuantity", "3"));
                var output = AndroidHost.RunIn(device, AndroidHost.ToHomeScreen(server.Url).Skip(7).Concat(new[]
                {
                    "tap routeListView 0", "wait 10", "tap work_items_list 2", "wait 3", "tap AcceptDefault", "wait 4",
                    "tap routeItemImageGalleryView_captureButton", "wait 4", "tap routeItemImageGalleryView_captureButton", "wait 4", "screen",
                    "tap routeItemImageGalleryView_doneButton", "wait 4", "menu action_sync", "wait 15", "quit"
                }).ToArray());

                var gallery = output.Substring(output.LastIndexOf("> screen"));
                // After two captures the pager lists pages 0 and 1, so each capture added a page.
                Assert.Contains("routeItemImageGalleryView_imagePager ViewPager pages: *0 | 1", gallery);
                // Only the output after the done tap is searched, so the route view must be shown
                // again after the gallery closes.
                Assert.Contains("== CollectionRouteView", output.Substring(output.LastIndexOf("> tap routeItemImageGalleryView_doneButton")));
                var uploads = server.Uploads;
                // Each capture must give one upload with PictureSource Camera. The photos are
                // owned by the route visit, not by a job.
                Assert.Equal(2, uploads.Split("<PictureSource>Camera</PictureSource>").Length - 1);
                Assert.Contains("<OwnerTypeName>RouteVisitEntity</OwnerTypeName>", uploads);
            }
        }

        /// <summary>
        /// Job start time is typed as 00:05 and stepped back ten minutes, which gives 23:55. The
        /// uploaded StartTime must be 23:55 on the day before the test ran. It must not wrap to
        /// 23:55 on the same day.
        /// </summary>
        [Fact]
        public void DriverStepsTheTimeOnBackPastMidnightAndTheJobKeepsThePreviousDay()
        {
            using (var server = ServerStandIn.WithTestData("RouteJobs/SYNOLIO.Mobile.GarvoTra.Entity.SystemConfigurationEntity.xml"))
            {
                // Taken before the run starts, and only the date part is used in the assert.
                var yesterday = DateTime.Now.AddDays(-1);
                AndroidHost.Run(AndroidHost.ToHomeScreen(server.Url).Concat(new[]
                {
                    "tap routeListView 0", "wait 10", "tap Open", "wait 5", "tap bottom_order_details_next_button", "wait 2",
                    "tap signaturePadView", "type editTextPrintedName Jane Baker", "tap button_routejob_details_next", "wait 2", "button positive",
                    "tap timeonsite", "wait 2", "type editText_routejob_time 00:05", "tap button_time_minus_ten", "tap Save", "wait 2",
                    "tap productivityCompleteButton", "wait 2",
                    "tap signaturePadView", "tap button_routejob_details_next", "wait 3",
                    "tap button_complete", "wait 5", "menu action_sync", "wait 15", "quit"
                }).ToArray());

                Assert.Contains($"<StartTime>{yesterday:yyyy-MM-dd}T23:55:00", server.Uploads);
            }
        }
    }
}
