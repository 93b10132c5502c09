/*
 * Backs up the app's local database to cloud blob storage. Backup copies the database file from
 * internal storage into a working directory and has the device service write its info file. It
 * then zips the entire working directory into the zip folder and uploads that archive with an HTTP
 * PUT to an upload address obtained from the entity service. The archive name is built from an
 * environment prefix taken from the service address, the last logged-in user, the date and a GUID.
 * PerformCleanup is separate and empties the backup location folder.
 */
using SYNOLIO.Mobile.GarvoTra.Client.Util;
using SYNOLIO.Mobile.GarvoTra.Entity.LocalPersistence;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.DeviceInformation;
using SYNOLIO.Mobile.Client.Persistance;
using SYNOLIO.Mobile.Client.Resources;
using Newtonsoft.Json;
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Services
{
    public class CloudBackupManager 
    {
        private readonly IAppStorageAccess appStorageAccess;
        private readonly IDeviceService deviceService;
        private readonly string serviceAddress;

        public CloudBackupManager(IDeviceService deviceService, IAppStorageAccess appStorageAccess, string serviceAddress)
        {
            this.appStorageAccess = appStorageAccess;
            this.deviceService = deviceService;
            this.serviceAddress = serviceAddress;
        }

        /// <summary>
        /// Returns true on success and otherwise rethrows, so it never returns false. The copied
        /// database and the zip are deleted only after a successful upload; on failure they stay on
        /// disk next to an error log.
        /// </summary>
        public async Task<bool> Backup()
        {
            var databaseDestinationPath = string.Empty;
            var zipLocation = string.Empty;
            var succeed = false;

            try
            {
                // Gives a name like qa_jdoe_<dd.MM.yyyy>_<guid>.zip. The GUID keeps it unique,
                // which matters because ZipFile.CreateFromDirectory throws if the target file
                // already exists.
                var backupName = $"{GetEnvPrefix()}_{GetLastLoginUser()}_{DateTime.Now.ToString("dd.MM.yyyy")}_{Guid.NewGuid()}.zip";
                var databasePath = Path.Combine(appStorageAccess.InternalStoragePath, "SYNOLIO.db");
                 databaseDestinationPath = Path.Combine(appStorageAccess.WorkingDirectoryPath , "SYNOLIO.db");

                // Only the backup location and the zip folder are created here; the working
                // directory is used as it is.
                EnsureBackupDirectoryExists();
                EnsureZipFileDirectoryExists();

                await FileUtils.CopyAsync(databasePath, databaseDestinationPath);
                // Runs after the database copy and before zipping, so anything it writes into the
                // working directory is included in the archive.
                await deviceService.CreateDeviceInfoFile();

                zipLocation = Path.Combine(appStorageAccess.ZipFileDirPath, backupName);

                // The whole working directory is archived, not just the database copy, and the
                // work runs on a pool thread so the caller is not blocked.
                await Task.Run(() =>
                {
                    ZipFile.CreateFromDirectory(appStorageAccess.WorkingDirectoryPath, zipLocation);
                });

                // Any upload failure, including a non-success HTTP status, throws and is handled
                // by the catch below.
                await UploadFileToBlob(backupName, zipLocation);
                succeed = true;
                return succeed;
            }
            catch (Exception ex)
            {
                //Write it out to the console for logging
                Console.WriteLine($"#BackupIssue: {ex}");


                // Create a new text file with the error details
                string logFileName = "log_" + DateTime.Now.ToString("dd_MM_yyyy_hh_mm_ss") + ".txt";
                // The log goes into the zip folder, which the success-only cleanup in the finally
                // block never touches.
                string logPath = Path.Combine(appStorageAccess.ZipFileDirPath, logFileName);
                string logContent = $"{DateTime.Now}\nError: {ex.Message}\nStackTrace: {ex.StackTrace}\n";
                File.WriteAllText(logPath, logContent);

                // Rethrown after logging so callers still see the failure.
                throw;
            }
            finally
            {
                // Skipped on failure, so the files are left in place.
                if (succeed)
                {
                    FileUtils.SafeDelete(databaseDestinationPath, zipLocation);
                }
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
            EnsureDirectoryExists(appStorageAccess.BackupLocationPath);
        }

        private void EnsureZipFileDirectoryExists()
        {
            EnsureDirectoryExists(appStorageAccess.ZipFileDirPath);
        }

        /// <summary>
        /// Gets a pre-signed upload address from the entity service, then streams the zip file
        /// straight to it.
        /// </summary>
        private async Task UploadFileToBlob(string backupName, string filePath)
        {
            // GetUploadUrl is a blocking call, so it runs inside Task.Run, and the service client
            // is disposed as soon as the address is returned.
            var uploadSasUri = await Task.Run(() =>
            {
                using (var client = new MobileEntityService(serviceAddress))
                {
                    return client.GetUploadUrl(backupName);
                }
            });

            using (var fileStream = File.OpenRead(filePath))
            {
                var client = new HttpClient();
                var content = new StreamContent(fileStream);
                // Azure Blob Storage requires this header on a Put Blob request to create a block
                // blob.
                content.Headers.Add("x-ms-blob-type", "BlockBlob");
                var response = await client.PutAsync(new Uri(uploadSasUri), content);
                response.EnsureSuccessStatusCode();
            }
        }

        /// <summary>
        /// Deletes the files directly inside the backup location folder, not its subfolders. Any
        /// error is written to the console and swallowed.
        /// </summary>
        public void PerformCleanup()
        {
            try
            {
                if (Directory.Exists(appStorageAccess.BackupLocationPath))
                {
                    foreach (var filePath in Directory.EnumerateFiles(appStorageAccess.BackupLocationPath))
                    {
                        File.Delete(filePath);
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }

        /// <summary>
        /// Takes the text after "://" if present, then keeps the part before the first dot; for
        /// example, an address whose host part is qa.host/svc gives qa. An address with no dot is
        /// returned whole.
        /// </summary>
        private string GetEnvPrefix()
        {
            string result = serviceAddress;

            if (serviceAddress.Contains("://"))
            {
                result = serviceAddress.Split(new[] { "://" }, StringSplitOptions.None)[1];
            }

            return result.Split('.').FirstOrDefault();
        }

        /// <summary>
        /// Reads the last-known-user JSON from AppData under the file manager storage path. It
        /// returns "UNKNOWN" when the file is missing, cannot be parsed, or has an empty or null
        /// username.
        /// </summary>
        private string GetLastLoginUser()
        {
            var lastUserName = string.Empty;
            var lastUserJsonFilePath = Path.Combine(appStorageAccess.FileManagerStoragePath, "AppData", strings.LastKnownUser);

            if (File.Exists(lastUserJsonFilePath))
            {
                try
                {
                    var json = File.ReadAllText(lastUserJsonFilePath);
                    var lastOnlineSummaryInfo = JsonConvert.DeserializeObject<AutoLogonSummary>(json);
                    lastUserName = lastOnlineSummaryInfo?.Username;
                }
                catch (Exception ex)
                {
                    Console.WriteLine($"#BackupIssue: {ex}");
                }
            }

            if (!string.IsNullOrEmpty(lastUserName))
                return lastUserName;

            return "UNKNOWN";
        }
    }
}
