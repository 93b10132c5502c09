using System.IO;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;

namespace GarvoTra.Tests
{
    // Starts the server stand-in on a free port with a copy of a data folder; stops it on dispose.
    public sealed class ServerStandIn : IDisposable
    {
        private readonly Process process;

        public ServerStandIn(string sourceData)
        {
            DataFolder = Directory.CreateTempSubdirectory("gt-server-").FullName;
            foreach (var file in Directory.GetFiles(sourceData, "*", SearchOption.AllDirectories))
            {
                var target = Path.Combine(DataFolder, Path.GetRelativePath(sourceData, file));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                CopyDated(file, target);
            }

            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            var dll = Path.Combine(AppContext.BaseDirectory, "GarvoTra.Server.StandIn.dll");
            process = Process.Start(new ProcessStartInfo("dotnet", $"\"{dll}\" --data \"{DataFolder}\" --port {port}") { RedirectStandardOutput = true });
            process.StandardOutput.ReadLine();
            Url = $"http://127.0.0.1:{port}/GarvoTraService.svc";
        }

        public static string RepositoryRoot => Path.GetFullPath(Path.Combine(Path.GetDirectoryName(SourceFile()), "../.."));

        public static string ExampleData => Path.Combine(RepositoryRoot, "stubs/Server/data");

        private static string SourceFile([CallerFilePath] string path = null) => path;

        public string Url { get; }

        // The example data with test data added to its entities: each path under tests/GarvoTra.Tests/Data names a file
        // or a folder of files; a file named "NAME-TYPE.xml" is served as TYPE.xml.
        public static ServerStandIn WithTestData(params string[] paths)
        {
            var server = new ServerStandIn(ExampleData);
            foreach (var path in paths)
            {
                var full = Path.Combine(RepositoryRoot, "tests/GarvoTra.Tests/Data", path);
                foreach (var file in Directory.Exists(full) ? Directory.GetFiles(full) : new[] { full })
                {
                    var name = Path.GetFileName(file);
                    CopyDated(file, Path.Combine(server.DataFolder, "entities", name.Substring(name.IndexOf('-') + 1)));
                }
            }
            return server;
        }

        // The data is written for 2026-12-13 (today's routes, jobs and schedules); it is served as of today.
        private static void CopyDated(string file, string target) =>
            File.WriteAllText(target, File.ReadAllText(file).Replace("2026-12-13", DateTime.Today.ToString("yyyy-MM-dd")));

        // What the app uploaded, in one text.
        public string Uploads => Directory.Exists(Path.Combine(DataFolder, "uploads"))
            ? string.Concat(Directory.GetFiles(Path.Combine(DataFolder, "uploads")).Select(File.ReadAllText)) : "";

        public string DataFolder { get; }

        public void Dispose()
        {
            process.Kill();
            process.WaitForExit();
        }
    }
}
