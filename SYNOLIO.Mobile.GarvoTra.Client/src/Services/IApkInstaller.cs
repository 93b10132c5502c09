using System.Threading.Tasks;

namespace SYNOLIO.Mobile.GarvoTra.Client.Services
{
    /// <summary>
    /// Provides service functionality to install and verify an installation of a given plugin app
    /// </summary>
    public interface IApkInstaller
    {
        /// <summary>
        /// Installs the plugin found at the given file path
        /// </summary>
        /// <returns><see langword="true"/> if the apk was successfully installed; otherwise, <see langword="false"/></returns>
        Task<bool> Install(string filePath);
    }
}
