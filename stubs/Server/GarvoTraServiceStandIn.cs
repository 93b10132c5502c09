// Stand-in of the back-office server's SOAP service: users, entities and uploads are files in a data folder.
using System.IO;
using System.Text.Json;
using GarvoTra.Server.Wcf.ServiceReference;
using SYNOLIO.Mobile.Entity;
using SYNOLIO.Security;

namespace GarvoTra.Server.StandIn
{
    public class GarvoTraServiceStandIn : IGarvoTraService
    {
        private readonly string dataFolder;
        private readonly string backupBaseUrl;
        private readonly IStringEncryptor encryptor = new StringEncryptor();
        private readonly object gate = new object();

        public GarvoTraServiceStandIn(string dataFolder, string backupBaseUrl)
        {
            this.dataFolder = dataFolder;
            this.backupBaseUrl = backupBaseUrl;
        }

        // users.txt: one user a line, "name password".
        private bool IsValid(AuthenticationToken token)
        {
            if (token?.Username == null || token.EncryptedPassword == null)
                return false;
            var password = encryptor.Decrypt(token.EncryptedPassword);
            return File.ReadAllLines(Path.Combine(dataFolder, "users.txt"))
                .Select(l => l.Split((char[])null, 2, StringSplitOptions.RemoveEmptyEntries))
                .Any(u => u.Length == 2 && string.Equals(u[0], token.Username, StringComparison.OrdinalIgnoreCase) && u[1] == password);
        }

        private void Authorise(AuthenticationToken token)
        {
            if (!IsValid(token))
                throw new UnauthorizedAccessException("Invalid user name or password");
        }

        public bool IsAuthTokenValid(AuthenticationToken authToken, MobileRequestParameters mobileBaseParameters) => IsValid(authToken);

        public Tuple<bool, string, int> GetLoginResponse(AuthenticationToken authToken, MobileRequestParameters mobileBaseParameters)
        {
            return IsValid(authToken)
                ? Tuple.Create(true, string.Empty, 0)
                : Tuple.Create(false, "Invalid user name or password", 0);
        }

        // entities/TYPE.xml holds the entities of a type as the client's serialiser writes them. A device that has
        // notified receipt gets nothing more until the file changes.
        public string GetEntitiesAsXml(AuthenticationToken authToken, GetRequestParameters getRequestParameters)
        {
            Authorise(authToken);
            var file = Path.Combine(dataFolder, "entities", getRequestParameters.TypeFullName + ".xml");
            var received = ReceiptFile(getRequestParameters.DeviceGuid, getRequestParameters.TypeFullName);
            if (!File.Exists(file) || (File.Exists(received) && File.GetLastWriteTimeUtc(received) >= File.GetLastWriteTimeUtc(file)))
                return null;
            return File.ReadAllText(file);
        }

        public void NotifyReceived(AuthenticationToken authToken, NotifyRequestParameters notifyRequestParameters)
        {
            Authorise(authToken);
            var received = ReceiptFile(notifyRequestParameters.DeviceGuid, notifyRequestParameters.TypeFullName);
            Directory.CreateDirectory(Path.GetDirectoryName(received));
            File.AppendAllLines(received, (notifyRequestParameters.Identifiers ?? new object[0]).Select(i => Convert.ToString(i)));
        }

        private string ReceiptFile(string device, string typeFullName) => Path.Combine(dataFolder, "received", device ?? "unknown", typeFullName + ".txt");

        public void SaveEntities(AuthenticationToken authToken, SaveRequestParameters saveRequestParameters)
        {
            Authorise(authToken);
            Store("uploads", "entities.xml", saveRequestParameters.ObjectsAsXml);
        }

        public string SaveStatusFile(SaveFileRequestParameters saveFileRequestParameters)
        {
            return Store("status", saveFileRequestParameters.ApplicationName + ".txt", saveFileRequestParameters.FileContent);
        }

        private string Store(string folder, string name, string content) => Store(folder, name, System.Text.Encoding.UTF8.GetBytes(content ?? string.Empty));

        private string Store(string folder, string name, byte[] content)
        {
            lock (gate)
            {
                var directory = Path.Combine(dataFolder, folder);
                Directory.CreateDirectory(directory);
                var path = Path.Combine(directory, $"{DateTime.UtcNow:yyyyMMddHHmmssfff}-{Directory.GetFiles(directory).Length + 1}-{name}");
                File.WriteAllBytes(path, content ?? new byte[0]);
                return Path.GetFileName(path);
            }
        }

        public bool ProbeConnection() => true;

        public IList<SystemDiagnosticsTestEntity> PerformMobileServiceDiagnostics(AuthenticationToken authToken, MobileRequestParameters mobileRequestParameters)
        {
            var valid = IsValid(authToken);
            return new List<SystemDiagnosticsTestEntity>
            {
                new SystemDiagnosticsTestEntity { Name = "Mobile service", Description = "Credentials accepted by the server", Result = valid ? TestResultEnum.PASS : TestResultEnum.FAIL, TestType = TestTypeEnum.OnDevice }
            };
        }

        public IList<SystemDiagnosticsTestEntity> PerformERPDiagnostics(MobileRequestParameters mobileRequestParameters) => new List<SystemDiagnosticsTestEntity>();

        public IList<SystemDiagnosticsTestEntity> PerformFeaturesEnabledDiagnostics(MobileRequestParameters mobileRequestParameters) => new List<SystemDiagnosticsTestEntity>();

        public string GetMobileBackupUploadUrl(string fileName) => backupBaseUrl + Uri.EscapeDataString(Path.GetFileName(fileName));

        public bool IsApiAvailable(AuthenticationToken authToken, string device, string appVersion, bool v) => IsValid(authToken);

        // mobile-settings.json and commands.json are optional.
        public MobileSettings GetMobileSettings() => ReadJson("mobile-settings.json", new MobileSettings());

        public List<RemoteCommand> GetCommands(AuthenticationToken authToken, string deviceId, string lastCommandId)
        {
            Authorise(authToken);
            var commands = ReadJson("commands.json", new List<RemoteCommand>());
            var after = commands.FindIndex(c => c.Id == lastCommandId);
            return commands.Skip(after + 1).Where(c => c.DeviceId == null || c.DeviceId == deviceId).ToList();
        }

        private T ReadJson<T>(string name, T empty)
        {
            var path = Path.Combine(dataFolder, name);
            return File.Exists(path) ? JsonSerializer.Deserialize<T>(File.ReadAllText(path)) : empty;
        }

        // inventory/validation-list.xml carries its own version, which the client compares with its copy.
        public string GetInventoryValidationList(AuthenticationToken authToken, GetInventoryValidationRequestParameters requestParameters)
        {
            Authorise(authToken);
            var path = Path.Combine(dataFolder, "inventory", "validation-list.xml");
            return File.Exists(path) ? File.ReadAllText(path) : null;
        }

        public void NotifyInventoryValidationListReceived(AuthenticationToken authToken, NotifyInventoryValidationRequestParameters requestParameters)
        {
            Authorise(authToken);
        }
    }
}
