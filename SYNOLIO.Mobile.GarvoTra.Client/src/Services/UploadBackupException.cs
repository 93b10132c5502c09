/*
 * Upload failure exception that carries the backup size. A size of -1 marks an unknown size, which
 * is shown as a localized placeholder instead of a byte count formatted by FileUtils.
 */
using SYNOLIO.Mobile.GarvoTra.Client.Util;
using SYNOLIO.Mobile.GarvoTra.Client.Resources;
using SYNOLIO.Mobile.GarvoTra.Client;

namespace SYNOLIO.Mobile.GarvoTra.Client.Services
{
    public class UploadBackupException : Exception
    {
        public UploadBackupException(string message, long BackupSize) : base(message)
        {
            this.BackupSize = BackupSize;
        }

        public long BackupSize { get; set; }

        public string BackupSizeFormatted => BackupSize != -1L
            ? FileUtils.ConvertBytes(BackupSize) : Resources.strings.BackupNotObtained;
    }
}
