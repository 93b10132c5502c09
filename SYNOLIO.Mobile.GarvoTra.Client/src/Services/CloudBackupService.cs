/*
 * Backs up the local database in steps. It copies the database into a working directory, has the
 * device service create a device info file, zips the whole working directory, and uploads the zip
 * to a blob container at a URL obtained from the mobile entity service. Backup's finally block
 * deletes the copied database and the zip whether the backup succeeds or fails. On failure it
 * writes a text log beside the zips and rethrows as UploadBackupException, carrying the zip size
 * or -1 when the size is unknown.
 */
namespace SYNOLIO.Mobile.GarvoTra.Client.Services;

using System.IO;
using System.IO.Compression;
using System.Threading.Tasks;
using SYNOLIO.Mobile.GarvoTra.Client.Util;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.DeviceInformation;
using SYNOLIO.Mobile.Client.Persistance;

public class CloudBackupService : ICloudBackupService
{
    private IAppStorageAccess appStorageAccess;
    private readonly IDeviceService deviceService;
    private readonly string environmentUrl;
    private readonly IHttpClient httpClient;
    private readonly IUserService userService;

    /// <summary>
    /// A non-null environmentUrl overrides the configured ServerAddress for both the backup name
    /// prefix and the mobile service. With the four-argument overload it stays null, and the
    /// configuration is read each time it is needed.
    /// </summary>
    public CloudBackupService(IDeviceService deviceService, IAppStorageAccess appStorageAccess, string environmentUrl, IHttpClient httpClient, IUserService userService)
        : this(deviceService, appStorageAccess, httpClient, userService)
    {
        this.environmentUrl = environmentUrl;
    }



    public CloudBackupService(IDeviceService deviceService,IAppStorageAccess appStorageAccess, IHttpClient httpClient, IUserService userService)
    {
        this.appStorageAccess = appStorageAccess;
        this.httpClient = httpClient;
        this.userService = userService;
        this.deviceService = deviceService;
    }

    public IMobileEntityServiceCommunicator TestMobileService { get; set; }

    public async Task<bool> Backup()
    {
        // Stays -1 unless the zip was created and measured, so failures before that point report
        // -1.
        long backupSize = -1;
        var databaseDestinationPath = string.Empty;
        var zipLocation = string.Empty;

        try
        {
            var server = this.environmentUrl ?? SYNOLIO.Mobile.Client.ApplicationManager.Instance.GetConfiguration().ServerAddress;
            var serverPrefix = GetEnvPrefix(server);
            var deviceName = ApplicationManager.Instance.DeviceName;

            // The name has the form prefix_user_device_date_guid.zip; the GUID keeps backups made
            // on the same day by the same user and device from colliding.
            var backupName = $"{serverPrefix}_{GetLastLoginUser()}_{deviceName}_{DateTime.Now:dd.MM.yyyy}_{Guid.NewGuid()}.zip";
            var localDbPath = Path.Combine(this.appStorageAccess.InternalStoragePath, "SYNOLIO.db");

            databaseDestinationPath = Path.Combine(this.appStorageAccess.WorkingDirectoryPath, "SYNOLIO.db");

            this.EnsureBackupDirectoryExists();
            this.EnsureZipFileDirectoryExists();

            await FileUtils.CopyAsync(localDbPath, databaseDestinationPath);
            await deviceService.CreateDeviceInfoFile();

            zipLocation = Path.Combine(this.appStorageAccess.ZipFileDirPath, backupName);

            await Task.Run(() =>
            {
                // Zips everything in the working directory, not only the copied database.
                // ZipFile.CreateFromDirectory is synchronous, so it runs on the thread pool.
                ZipFile.CreateFromDirectory(this.appStorageAccess.WorkingDirectoryPath, zipLocation);
            });

            try
            {
                backupSize = new FileInfo(zipLocation).Length;
            }
            catch
            {
                backupSize = -1;
            }

            await this.UploadFileToBlob(backupName, zipLocation);

            return true;
        }
        catch (Exception e)
        {
            Console.WriteLine($"#BackupIssue: {e}");
            var logFileName = "log_" + DateTime.Now.ToString("dd_MM_yyyy_hh_mm_ss") + ".txt";
            var logFilePath = Path.Combine(this.appStorageAccess.ZipFileDirPath, logFileName);
            var logContent = $"{DateTime.Now}\nError: {e.Message}\nStackTrace: {e.StackTrace}\n";
            File.WriteAllText(logFilePath, logContent);
            // The original exception is reduced to its message; the stack trace survives only in
            // the console output and the log file.
            throw new UploadBackupException(e.Message, backupSize);
        }
        finally
        {
            // Runs on success and failure alike, deleting the working copy of the database and the
            // zip.
            FileUtils.SafeDelete(databaseDestinationPath, zipLocation);
        }
    }

    private void EnsureDirectoryExists(string dirPath)
    {
        if (!Directory.Exists(dirPath))
        {
            Directory.CreateDirectory(dirPath);
        }
    }

    private void EnsureBackupDirectoryExists()
    {
        this.EnsureDirectoryExists(this.appStorageAccess.BackupLocationPath);
    }

    private void EnsureZipFileDirectoryExists()
    {
        this.EnsureDirectoryExists(this.appStorageAccess.ZipFileDirPath);
    }

    private async Task UploadFileToBlob(string backupName, string filePath)
    {
        // GetUploadUrl is called synchronously on the thread pool, and the service instance is
        // disposed before the upload starts.
        var uploadUrl = await Task.Run(() =>
        {
            using (var mobileService = this.GetMobileServiceInstance())
            {
                return mobileService.GetUploadUrl(backupName);
            }
        });

            await this.httpClient.UploadToBlobContainer(filePath, uploadUrl);
    }

    private IMobileEntityServiceCommunicator GetMobileServiceInstance()
    {
        return this.TestMobileService ?? new MobileEntityService(this.environmentUrl ?? SYNOLIO.Mobile.Client.ApplicationManager.Instance.GetConfiguration().ServerAddress);
    }

    /// <summary>
    /// Deletes only top-level files in the backup location, so subdirectories remain. The first
    /// failing delete stops the loop and is written to the console.
    /// </summary>
    public void PerformCleanup()
    {
        try
        {
            if (Directory.Exists(this.appStorageAccess.BackupLocationPath))
            {
                foreach (var filePath in Directory.EnumerateFiles(this.appStorageAccess.BackupLocationPath))
                {
                    File.Delete(filePath);
                }
            }
        }
        catch (Exception e)
        {
            Console.WriteLine(e);
        }
    }

    private static string GetEnvPrefix(string serviceAddress)
    {
        var hostAddress = serviceAddress;

        if (serviceAddress.Contains("://"))
        {
            hostAddress = serviceAddress.Split(new[] {"://"}, StringSplitOptions.None)[1];
        }

        return hostAddress.Split('.').FirstOrDefault();
    }

    private string GetLastLoginUser()
    {
        if (!string.IsNullOrEmpty(this.userService.LoggedInUser))
        {
            return this.userService.LoggedInUser;
        }

        return "UNKNOWN";
    }
}
