using SYNOLIO.Mobile.GarvoTra.Entity.LocalPersistence;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client;

namespace SYNOLIO.Mobile.GarvoTra.Client.Services
{
    /// <summary>
    /// Service for handling Auto Logon functionality
    /// </summary>
    public interface IAutoLogonService
    {
        /// <summary>
        /// Gets the Auto Logon using <paramref name="loadedData"/>
        /// </summary>
        AutoLogonSummary GetAutoLogon(string loadedData);

        /// <summary>
        /// Creates Auto Logon from selected Vehicle
        /// </summary>
        string CreateAutoLogon(AutoLogonSummary autoLogon, VehicleEntity selectedVehicle);
    }
}
