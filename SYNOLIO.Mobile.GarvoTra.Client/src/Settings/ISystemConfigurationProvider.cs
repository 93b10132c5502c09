using System.Threading.Tasks;

namespace SYNOLIO.Mobile.GarvoTra.Client.Settings;

/// <summary>
/// Describes the service to help with the system settings
/// </summary>
public interface ISystemConfigurationProvider
{
    /// <summary>
    /// Returns the system configuration
    /// </summary>
    /// <returns>A system configuration</returns>
    Task<SystemConfiguration> GetConfigurationAsync();
}
