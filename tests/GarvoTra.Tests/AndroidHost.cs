using System.Diagnostics;
using System.IO;
using Xunit;

namespace GarvoTra.Tests
{
    // Runs the app under the Android host (a process of its own) with the given commands and returns what it printed.
    internal static class AndroidHost
    {
        // From launch to the home screen with vehicle TRK01 chosen.
        public static string[] ToHomeScreen(string serverUrl) => new[]
        {
            $"type StartupWizardView_ServerAddress {serverUrl}",
            "tap StartupWizardView_ServerAddress_Button_TestConnection", "wait 2", "button positive",
            "tap StartupWizardView_Button_Next", "button positive", "wait 2",
            "type LoginView_txtUsername driver1", "type LoginView_txtPassword collect123", "tap LoginView_btnLogin", "wait 8", "wait 30 vehiclesListView",
            "tap vehiclesListView 0", "tap okButton", "wait 8"
        };

        // A device taken through the startup wizard to the login screen, with settings of its application.config set
        // as a person sets them in Settings.
        public static string DeviceAtLogin(string serverUrl, params (string Key, string Value)[] settings)
        {
            var device = Directory.CreateTempSubdirectory("gt-app-").FullName;
            RunIn(device, ToHomeScreen(serverUrl).Take(7).Append("quit").ToArray());
            var config = Path.Combine(device, "external/files/mobile/application.config");
            var text = File.ReadAllText(config);
            foreach (var (key, value) in settings)
                text = System.Text.RegularExpressions.Regex.Replace(text, $"key=\"{key}\" value=\"[^\"]*\"", $"key=\"{key}\" value=\"{value}\"");
            File.WriteAllText(config, text);
            return device;
        }

        public static string Run(params string[] commands) => RunIn(Directory.CreateTempSubdirectory("gt-app-").FullName, commands);

        public static string RunIn(string data, params string[] commands) => RunIn(data, 0, commands);

        // As Run, on the device data folder given (a restart of the same device), ending with the exit code given (1: the app crashed).
        public static string RunIn(string data, int exitCode, params string[] commands)
        {
            var folder = AppContext.BaseDirectory;
            var start = new ProcessStartInfo("dotnet",
                $"\"{Path.Combine(folder, "AndroidHost.dll")}\" --app \"{folder}\" --data \"{data}\" --assembly \"{Path.Combine(folder, "SYNOLIO.Mobile.GarvoTra.Client.Android.dll")}\"")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true
            };
            using (var host = Process.Start(start))
            {
                var output = host.StandardOutput.ReadToEndAsync();
                foreach (var command in commands)
                    host.StandardInput.WriteLine(command);
                host.StandardInput.Close();
                Assert.True(host.WaitForExit(180000), "the host did not finish");
                Assert.True(host.ExitCode == exitCode, output.Result);
                return output.Result;
            }
        }
    }
}
