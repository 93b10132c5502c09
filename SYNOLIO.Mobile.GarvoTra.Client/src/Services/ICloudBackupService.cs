using System.Threading.Tasks;

namespace SYNOLIO.Mobile.GarvoTra.Client.Services
{
    /// <summary>
    /// Copies the local database off the device.
    /// </summary>
    public interface ICloudBackupService
    {
        /// <summary>
        /// Backup the database
        /// </summary>
        Task<bool> Backup();
    }
}
