using System.Threading.Tasks;
using SYNOLIO.Mobile.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.Services
{
    /// <summary>
    /// Settings loaded from the server; the value of MobileSettings is current as of the last
    /// Refresh.
    /// </summary>
    public interface ISettingsService
    {
        MobileSettings MobileSettings { get; }

        /// <summary>
        /// Reloads MobileSettings.
        /// </summary>
        Task Refresh();
        /// <summary>
        /// The result tells whether the settings were saved.
        /// </summary>
        Task<bool> SaveSettings();

        /// <summary>
        /// Checks if a feature is enabled
        /// </summary>
        /// <param name="feature">The name of the feature to check</param>
        /// <returns>True if the feature is enabled, false otherwise</returns>
        bool IsFeatureEnabled(string feature);
    }
}
