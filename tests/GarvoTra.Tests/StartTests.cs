/*
 * Runs the app once from a clean start through the startup wizard, a failed and then a successful
 * login, the sync and the choice of vehicle, and checks the screens and data printed on the way.
 */
using System.Diagnostics;
using System.IO;
using Xunit;

namespace GarvoTra.Tests
{
    // The app from launch to the home screen, under the Android host, against the server stand-in.
    public class StartTests
    {
        [Fact]
        public void PersonReachesTheHomeScreenThroughWizardLoginSyncAndVehicle()
        {
            using (var server = new ServerStandIn(ServerStandIn.ExampleData))
            {
                // An empty login tap and a wrong password come before the right one; the positive
                // button after the wrong password dismisses the login error that is asserted
                // below.
                var output = AndroidHost.Run(
                    $"type StartupWizardView_ServerAddress {server.Url}",
                    "tap StartupWizardView_ServerAddress_Button_TestConnection", "wait 2", "button positive",
                    "tap StartupWizardView_Button_Next", "button positive", "wait 2",
                    "tap LoginView_btnLogin",
                    "type LoginView_txtUsername driver1", "type LoginView_txtPassword wrong", "tap LoginView_btnLogin", "wait 2",
                    "button positive", "type LoginView_txtPassword collect123", "tap LoginView_btnLogin", "wait 8", "wait 30 vehiclesListView",
                    "tap vehiclesListView 0", "tap okButton", "wait 8", "select tabs 1", "quit");

                Assert.Contains("== GarvoTraLoginView", output);
                Assert.Contains("Login error", output);
                Assert.Contains("== VehicleSelectorView", output);
                Assert.Contains("TRK01", output);
                Assert.Contains("TRK02", output);
                Assert.Contains("== WorkItemContainerSelectionView", output);
                Assert.Contains("Domestic collection North", output);
                Assert.Contains("Trade waste schedule", output);
            }
        }
    }
}
