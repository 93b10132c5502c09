// Stand-in of the back-office server's SOAP service: users, entities and uploads are files in a data folder.
using System.IO;
using System.Text.Json;
using GarvoTra.Server.Wcf.ServiceReference;
using SYNOLIO.Mobile;
using SYNOLIO.Mobile.Client.GPS;
using SYNOLIO.Mobile.Entity;
using SYNOLIO.Mobile.Entity.Mapping;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.GarvoTra.Entity.Adhoc;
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
        // notified receipt gets nothing more until the file changes, except the sites a site-audit search asks for.
        public string GetEntitiesAsXml(AuthenticationToken authToken, GetRequestParameters getRequestParameters)
        {
            Authorise(authToken);
            var file = Path.Combine(dataFolder, "entities", getRequestParameters.TypeFullName + ".xml");
            var received = ReceiptFile(getRequestParameters.DeviceGuid, getRequestParameters.TypeFullName);
            var criteria = getRequestParameters.AdditionalIdentifier is string xml && xml.Contains("<" + nameof(CustomerSiteAuditSearchCriteria))
                ? (CustomerSiteAuditSearchCriteria)new CompactSerialiser(typeof(CustomerSiteAuditSearchCriteria)).DeserializeFromXmlString(xml) : null;
            // The device cleared its sites: the next request sends them all again.
            if (criteria?.SearchType == CustomerSiteAuditSearchTypeEnum.ClearAuditDataForDevice && File.Exists(received))
                File.Delete(received);
            if (!File.Exists(file) || criteria?.SearchType == CustomerSiteAuditSearchTypeEnum.ClearAuditDataForDevice)
                return null;
            var sites = criteria == null ? null : SearchSites((CustomerSiteAuditEntity[])new CompactSerialiser(typeof(CustomerSiteAuditEntity[])).DeserializeFromXmlString(File.ReadAllText(file)), criteria);
            if (sites != null)
                return new CompactSerialiser(typeof(CustomerSiteAuditEntity[])).SerialiseToXmlString(sites.Take(criteria.AdhocSearchResultMaxResults > 0 ? criteria.AdhocSearchResultMaxResults : int.MaxValue).ToArray());
            if (File.Exists(received) && File.GetLastWriteTimeUtc(received) >= File.GetLastWriteTimeUtc(file))
                return null;
            return File.ReadAllText(file);
        }

        // The sites a search asks for, matched as the client's own local search matches them; null for the requests
        // that ask for all of them (All, ForSpecificVehicle, StandardSync).
        private static IEnumerable<CustomerSiteAuditEntity> SearchSites(CustomerSiteAuditEntity[] sites, CustomerSiteAuditSearchCriteria criteria)
        {
            bool Has(string value, string text) => value != null && text != null && value.Contains(text, StringComparison.OrdinalIgnoreCase);
            switch (criteria.SearchType)
            {
                case CustomerSiteAuditSearchTypeEnum.Customer:
                    return sites.Where(s => Has(s.CustomerName, criteria.CustomerDetails) || Has(s.SiteName, criteria.CustomerDetails) || Has(s.AddressLine, criteria.CustomerDetails) || Has(s.AlternativeSearchReference, criteria.CustomerDetails));
                case CustomerSiteAuditSearchTypeEnum.Tag:
                    return sites.Where(s => Has(s.Tags, criteria.Tag));
                case CustomerSiteAuditSearchTypeEnum.SerialNumber:
                    return sites.Where(s => Has(s.SerialNumbers, criteria.SerialNumber));
                case CustomerSiteAuditSearchTypeEnum.GPS:
                    var here = new GPSCoordinate(criteria.GPSLocation_Latitude, criteria.GPSLocation_Longitude);
                    return sites.Where(s => s.Latitude.HasValue && s.Longitude.HasValue && criteria.GPSRadiusInMetres >= GPSMaths.DistanceInKM(here, new GPSCoordinate(s.Latitude.Value, s.Longitude.Value)) * 1000.0);
                case CustomerSiteAuditSearchTypeEnum.PreloadedStreets:
                    return sites.Where(s => s.StreetName == criteria.SearchText);
                default:
                    return null;
            }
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
                new SystemDiagnosticsTestEntity { Name = "Mobile service", ResultInformation = valid ? "Credentials accepted by the server" : "Credentials refused by the server", Result = valid ? TestResultEnum.PASS : TestResultEnum.FAIL, TestType = TestTypeEnum.OnDevice }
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
            // The client sends "user:N;device:M", the last user and device commands it ran ("0": none yet).
            var last = (lastCommandId ?? string.Empty).Split(';').Select(p => p.Split(':', 2)).Where(p => p.Length == 2).ToDictionary(p => p[0], p => p[1]);
            var commands = ReadJson("commands.json", new List<RemoteCommand>()).Where(c => c.DeviceId == null || c.DeviceId == deviceId).ToList();
            return After(commands.Where(c => c.IsDeviceCommand).ToList(), last.GetValueOrDefault("device"))
                .Concat(After(commands.Where(c => !c.IsDeviceCommand).ToList(), last.GetValueOrDefault("user"))).ToList();
        }

        private static IEnumerable<RemoteCommand> After(List<RemoteCommand> commands, string lastId)
        {
            return commands.Skip(commands.FindIndex(c => c.Id == lastId) + 1);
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
