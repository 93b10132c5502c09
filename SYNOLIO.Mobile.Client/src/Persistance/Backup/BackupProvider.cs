using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading.Tasks;

namespace SYNOLIO.Mobile.Client.Persistance.Backup
{
    /// <summary>
    /// Copies the source database into a Backup folder under the working directory and deletes
    /// backups older than the cleanup age, which defaults to 30 days.
    /// </summary>
    public class BackupProvider : IBackupProvider
    {
        private const string BackupIndicator = "_backup_";
        private const string BackupFolderPath = "Backup";
        private const string TimestampFormat = "yyyyMMddHHmmss";
        private const int DefaultDaysBeforeCleanup = 30;
        private readonly IFormatProvider formatProvider = CultureInfo.InvariantCulture;
        /// <summary>
        /// 30 days, 0 hours; used only when the constructor gets no explicit cleanup age.
        /// </summary>
        private readonly TimeSpan defaultTimeBeforeCleanupBackupDatabase = new TimeSpan(days: DefaultDaysBeforeCleanup, hours: 0, minutes: 0, seconds: 0);
        private readonly string backupDirectoryPath;
        private readonly string sourceDatabaseName;
        private readonly IAppStorageAccess internalAppStorageAccess;
        private readonly TimeSpan timeBeforeCleanupBackupDatabase;

        /// <summary>
        /// The source is read from internal app storage, while backups go under the working
        /// directory, so the two locations can differ.
        /// </summary>
        private string SourceFileAccessPath => Path.Combine(internalAppStorageAccess.InternalStoragePath, sourceDatabaseName);

        public BackupProvider(string workingDirPath, string sourceDatabaseName, IAppStorageAccess internalAppStorage, TimeSpan? timeBeforeCleanup = null)
        {
            backupDirectoryPath = Path.Combine(workingDirPath, BackupFolderPath);
            internalAppStorageAccess = internalAppStorage;
            this.sourceDatabaseName = sourceDatabaseName;
            timeBeforeCleanupBackupDatabase = timeBeforeCleanup ?? defaultTimeBeforeCleanupBackupDatabase;
        }

        public IAppStorageAccess InternalAppStorage => internalAppStorageAccess;

        /// <summary>
        /// Creates a backup file in the working directory
        /// </summary>
        /// <returns>True if a backup file was created</returns>
        public Task<bool> PerformBackup()
        {
            // The backup path is built first, which also creates the Backup folder before the copy
            // opens it.
            return CopyAsynchronous(SourceFileAccessPath, CreateBackupPath());
        }

        /// <summary>
        /// Creates a backup file in the working directory
        /// </summary>
        /// <returns>True if a backup file was created</returns>
        public bool PerformBackupSync()
        {
            return CopySynchronous(SourceFileAccessPath, CreateBackupPath());
        }

        /// <summary>
        /// Deletes any backup file in the working directory
        /// that has been created longer ago than the configured cleanup time.
        /// </summary>
        public void PerformCleanup()
        {
            if (!Directory.Exists(backupDirectoryPath))
            {
                return;
            }

            var files = Directory.EnumerateFiles(backupDirectoryPath);
            foreach (string file in files)
            {
                // Age is measured from the file creation time in UTC, not from the timestamp in
                // the file name.
                DateTime fileCreationTime = File.GetCreationTimeUtc(file);
                // A file exactly as old as the cleanup age is kept; only strictly older files are
                // removed.
                if (DateTime.UtcNow - fileCreationTime <= timeBeforeCleanupBackupDatabase)
                {
                    continue;
                }

                // Every file in the folder is a candidate, whether or not it carries the backup
                // indicator in its name.
                File.Delete(file);
            }
        }

        /// <summary>
        /// Prepare storage directory and generate a safe filename based on the source
        /// Database name
        /// </summary>
        /// <returns>Path to the new backup file</returns>
        private string CreateBackupPath()
        {
            if (!Directory.Exists(backupDirectoryPath))
            {
                Directory.CreateDirectory(backupDirectoryPath);
            }

            return Path.Combine(backupDirectoryPath, GenerateFileName());
        }

        /// <summary>
        /// A 2-step process, Open The source file and create a destination file.
        /// Then CopyTo the destination stream adding support for async task execution
        /// </summary>
        /// <param name="sourceFilePath">Path to the source database</param>
        /// <param name="destinationPath">Path to backup database</param>
        /// <returns>True if the copy succeeded</returns>
        private async Task<bool> CopyAsynchronous(string sourceFilePath, string destinationPath)
        {
            // Any open or copy failure, such as a missing source database, gives false instead of
            // throwing.
            try
            {
                using FileStream sourceStream = File.Open(sourceFilePath, FileMode.Open);
                using FileStream destinationStream = File.Create(destinationPath);

                await sourceStream.CopyToAsync(destinationStream);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private bool CopySynchronous(string sourceFilePath, string destinationPath)
        {
            try
            {
                using (FileStream sourceStream = File.Open(sourceFilePath, FileMode.Open))
                {
                    using (FileStream destinationStream = File.Create(destinationPath))
                    {
                        sourceStream.CopyTo(destinationStream);
                    }
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }


        /// <summary>
        /// Example: a backup of "app.db" taken at 2024-03-05 14:07:09 UTC is named
        /// "20240305140709_backup_app.db"; two backups in the same second share one name and the
        /// later overwrites the earlier.
        /// </summary>
        private string GenerateFileName()
        {
            StringBuilder fileName = new StringBuilder();
            string timestamp = GetTimestampFromDateTime(DateTime.UtcNow);
            fileName.Append(timestamp);
            fileName.Append(BackupIndicator);
            fileName.Append(sourceDatabaseName);
            return fileName.ToString();
        }
        private string GetTimestampFromDateTime(DateTime value)
        {
            // The format holds only digits, so the current culture does not change the result even
            // though the invariant format provider is not passed here.
            return value.ToString(TimestampFormat);
        }
    }
}
