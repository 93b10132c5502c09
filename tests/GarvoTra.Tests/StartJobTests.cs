using System.IO;
using Xunit;

namespace GarvoTra.Tests
{
    // The start jobs beyond the first launch: a restart of a configured device, the helper list, the settings password,
    // settings saved from their screen, the crash-report screen and a demo set saved from the app.
    public class StartJobTests
    {
        /// <summary>
        /// These commands continue from the login screen, whether it was reached through ToLogin or
        /// opened by a restarted device.
        /// </summary>
        private static string[] Login => new[]
        {
            "type LoginView_txtUsername driver1", "type LoginView_txtPassword collect123", "tap LoginView_btnLogin", "wait 8", "wait 30 vehiclesListView"
        };

        /// <summary>
        /// Take(7) keeps the commands of ToHomeScreen that come before login, so a test can act on
        /// the login screen itself.
        /// </summary>
        private static string[] ToLogin(string serverUrl) => AndroidHost.ToHomeScreen(serverUrl).Take(7).ToArray();

        private static string DeviceFolder() => Directory.CreateTempSubdirectory("gt-app-").FullName;

        [Fact]
        public void ARestartedDeviceGoesStraightToLoginKeepingItsNameAndLogsInAgainToItsVehicles()
        {
            using (var server = new ServerStandIn(ServerStandIn.ExampleData))
            {
                var device = DeviceFolder();
                // The first run goes through setup to the home screen; the second run on the same
                // folder is given only login commands, so it works only if the app opens at login.
                var first = AndroidHost.RunIn(device, AndroidHost.ToHomeScreen(server.Url).Append("quit").ToArray());
                var second = AndroidHost.RunIn(device, Login.Concat(new[]
                {
                    "tap vehiclesListView 0", "tap okButton", "wait 8", "tap routeSelectVehicleButton", "wait 2", "quit"
                }).ToArray());

                // The friendly name is read from the file the first run left behind, and it must
                // show on the login screen in both runs.
                var name = File.ReadAllText(Path.Combine(device, "external/files/mobile/Device.FriendlyName"));
                Assert.Contains($"LoginView_TextView_DeviceFriendlyName TextView \"{name}\"", first);
                Assert.DoesNotContain("Settings saved", second);
                // The second run's first screen header must be the login view, with no settings
                // saved and no demo configuration shown on the way.
                Assert.StartsWith("== GarvoTraLoginView", second.Substring(second.IndexOf("== ")));
                Assert.Contains($"LoginView_TextView_DeviceFriendlyName TextView \"{name}\"", second);
                Assert.DoesNotContain("Demos_ConfigureDemo", second);
                // TRK01 is preselected in the vehicle list, and the dialog opened by
                // routeSelectVehicleButton lists TRK02 second.
                Assert.Contains("*0: TRK01", second.Substring(second.IndexOf("== VehicleSelectorView")));
                Assert.Contains("1: TRK02", second.Substring(second.IndexOf("dialog Dialog \"Select vehicle\"")));
            }
        }

        [Fact]
        public void TheDriverChoosesAHelperAndTheQrCodeScreenShowsThem()
        {
            using (var server = ServerStandIn.WithTestData("RouteJobs/SYNOLIO.Mobile.GarvoTra.Entity.SystemConfigurationEntity.xml"))
            {
                var output = AndroidHost.Run(AndroidHost.ToHomeScreen(server.Url).Concat(new[]
                {
                    "tap routeListView 0", "wait 8", "menu helper_list_view", "wait 2", "tap listViewHelper 0", "tap helperContainerOkButton", "wait 3", "quit"
                }).ToArray());

                Assert.Contains("== HelperShowQRCodeView", output);
                Assert.Contains("Helper show QR code view user name Dan Driver", output);
            }
        }

        [Fact]
        public void OkAndASearchOnTheHelperListBeforeAHelperIsChosenOrLoadedLeaveTheListAsItIs()
        {
            // The controller is built with three nulls and loads no helpers, so Ok and a filter
            // refresh must run without failing and leave the filtered list empty.
            var controller = new SYNOLIO.Mobile.GarvoTra.Client.HelperListController(null, null, null);

            controller.OkClickCommand.Execute(null);
            controller.SearchText = "Dan";
            controller.RefreshFilteredHelpers.Execute(null);

            Assert.Empty(controller.FilteredHelpers);
        }

        [Fact]
        public void TheSettingsPasswordOfTheShippedTemplateUnlocksTheSettings()
        {
            using (var server = new ServerStandIn(ServerStandIn.ExampleData))
            {
                // The settings password is typed into the dialog's field; the unlock button
                // showing as disabled afterwards is the sign that the unlock took effect.
                var output = AndroidHost.Run(ToLogin(server.Url).Concat(new[]
                {
                    "menu LoginView_ActionButton_Settings", "wait 2", "menu SettingsView_ActionButton_Unlock", "type - 1234", "tap Ok", "wait 1",
                    "tap SettingsView_List 0", "wait 1", "quit"
                }).ToArray());

                Assert.Contains("Settings view action button unlock disabled", output);
                Assert.Contains("| Unknown | Bluetooth printer device type", output);
            }
        }

        [Fact]
        public void SettingsEditedOnTheScreenAreSavedOnBackAndInForceAfterARestart()
        {
            using (var server = new ServerStandIn(ServerStandIn.ExampleData))
            {
                var device = DeviceFolder();
                // Application name (text), Auto open route (toggle), Default selected tab (list: Schedules).
                var settings = AndroidHost.RunIn(device, ToLogin(server.Url).Concat(new[]
                {
                    "menu LoginView_ActionButton_Settings", "wait 2", "menu SettingsView_ActionButton_Unlock", "type - 1234", "tap Ok", "wait 1",
                    "tap SettingsView_List 0", "wait 1", "tap SettingsView_List 5", "type - GarvoTra North", "button positive",
                    "tap SettingListItem_ToggleButton 7", "tap SettingsView_List 36", "select - 2", "button positive", "back", "wait 3", "quit"
                }).ToArray());
                // List rows 5, 7 and 36 are the three settings named above, and back from the
                // settings screen saves them; the restart checks them through the title, the
                // auto-open dialog and the preselected schedules tab.
                var home = AndroidHost.RunIn(device, Login.Concat(new[] { "tap vehiclesListView 0", "tap okButton", "wait 8", "quit" }).ToArray());

                Assert.Contains("toast \"Settings saved\"", settings);
                Assert.Contains("key=\"ApplicationName\" value=\"GarvoTra North\"", File.ReadAllText(Path.Combine(device, "external/files/mobile/application.config")));
                Assert.Contains("LoginView_lblTitle TextView \"GarvoTra North\"", home);
                Assert.Contains("dialog Dialog \"Auto open route title\"", home);
                Assert.Contains("| *Work item container schedule default title", home);
            }
        }

        [Fact]
        public void TheCrashReportScreenBacksUpTheDataAndClearsTheReport()
        {
            using (var server = ServerStandIn.WithTestData("RouteJobs/SYNOLIO.Mobile.GarvoTra.Entity.SystemConfigurationEntity.xml"))
            {
                var device = DeviceFolder();
                // Three crashes of one run away from home (which clears the report): two freezes, then a crash.
                var crashed = AndroidHost.RunIn(device, 1, AndroidHost.ToHomeScreen(server.Url).Concat(new[]
                {
                    "tap routeListView 0", "wait 8", "menu action_test_anr", "wait 14", "menu action_test_anr", "wait 14", "menu action_test_crash"
                }).ToArray());
                // The run above uses the RunIn overload taking 1 and ends on action_test_crash
                // with no quit; report is where the crash report sits on the device.
                var report = Path.Combine(device, "external/files/mobile/persist/lastCrashReport.txt");

                var output = AndroidHost.RunIn(device, "tap ClearCrashButton", "wait 6", "quit");

                Assert.Contains("!! the app crashed", crashed);
                Assert.Contains("== ErrorReportView", output);
                Assert.Contains("toast \"Backup successful\"", output);
                Assert.NotEmpty(Directory.GetFiles(Path.Combine(server.DataFolder, "backups")));
                Assert.False(File.Exists(report));
            }
        }

        [Fact]
        public void ADemoSetSavedFromTheAppStartsAndItsUserLogsInToItsData()
        {
            // The device folder is made outside the using block, so the demo set saved while the
            // server runs is still there after the server is stopped.
            var device = DeviceFolder();
            string url;
            using (var server = new ServerStandIn(ServerStandIn.ExampleData))
            {
                url = server.Url;
                AndroidHost.RunIn(device, AndroidHost.ToHomeScreen(server.Url).Append("quit").ToArray());
                var config = Path.Combine(device, "external/files/mobile/application.config");
                // Demo features are turned on by rewriting the saved configuration between runs,
                // so the next run opens on the demo configuration view.
                File.WriteAllText(config, File.ReadAllText(config).Replace("key=\"IsDemoFeaturesActive\" value=\"False\"", "key=\"IsDemoFeaturesActive\" value=\"True\""));
                AndroidHost.RunIn(device, new[] { "tap DemoConfigurationView_Button_StartNormal", "wait 2" }.Concat(Login).Concat(new[]
                {
                    "tap vehiclesListView 0", "tap okButton", "wait 8", "menu MobileActionBarActivity_ActionButton_Demos", "type - DemoX", "button positive", "wait 3", "quit"
                }).ToArray());
            }
            // The device's own data is gone after the save, and no server is there to fill it again.
            File.Delete(Path.Combine(device, "external/files/mobile/persist/SYNOLIO.db"));

            // Demo 1 is picked with the server stopped and the database deleted, so the vehicle
            // list can only come from the demo set's own data, whose configuration still holds the
            // old server address.
            var output = AndroidHost.RunIn(device, new[]
            {
                "select DemoConfigurationView_Spinner_Demo 1", "tap DemoConfigurationView_Button_StartDemo", "wait 8"
            }.Concat(Login).Append("quit").ToArray());

            Assert.Contains("1: DemoX", output);
            Assert.Contains(url, File.ReadAllText(Path.Combine(device, "external/files/mobile/AppDemos/__Current__/application.config")));
            Assert.Contains("*0: TRK01", output.Substring(output.IndexOf("== VehicleSelectorView")));
        }

        // Answers the vehicle list, the vehicle-code identifier mode and the configured fixed-mount vehicle.
        public class FixedMountStandIn : System.Reflection.DispatchProxy
        {
            /// <summary>
            /// Any other member returns the default of its return type, zero or false for value
            /// types and null otherwise.
            /// </summary>
            protected override object Invoke(System.Reflection.MethodInfo method, object[] args) => method.Name switch
            {
                "BroadcastAsync" => System.Threading.Tasks.Task.FromResult<System.Collections.Generic.IList<SYNOLIO.Mobile.GarvoTra.Entity.VehicleEntity>>(new[]
                {
                    new SYNOLIO.Mobile.GarvoTra.Entity.VehicleEntity { VehicleId = 1 },
                    new SYNOLIO.Mobile.GarvoTra.Entity.VehicleEntity { VehicleId = 2, VehicleCode = "TRK02" },
                }),
                "get_FixedMountVehicle" => "TRK02",
                _ => method.ReturnType.IsValueType ? System.Activator.CreateInstance(method.ReturnType) : null,
            };
        }

        [Fact]
        public void AFixedMountVehicleIsFoundPastAStoredVehicleWithoutACode()
        {
            // Each DispatchProxy.Create call makes a proxy for one interface, and every call on it
            // is answered by FixedMountStandIn.Invoke.
            T StandIn<T>() => System.Reflection.DispatchProxy.Create<T, FixedMountStandIn>();
            var vehicle = new SYNOLIO.Mobile.GarvoTra.Client.Services.VehicleService().LoadFixedMountVehicle(
                StandIn<SYNOLIO.Mobile.Client.Broadcast.IAsyncBroadcaster>(), StandIn<SYNOLIO.Mobile.Client.IApplicationManager>(),
                StandIn<SYNOLIO.Mobile.GarvoTra.Client.Services.IMobileConfiguration>()).Result;

            // The first listed vehicle has no code, so the lookup for TRK02 must pass over it to
            // reach id 2.
            Assert.Equal(2, vehicle.VehicleId);
        }
    }
}
