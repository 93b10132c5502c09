/*
 * Stores a helper's login details (username, route and vehicle) in the app configuration inside
 * one write callback, and clears them by saving a freshly constructed model through the same path.
 */
using SYNOLIO.Mobile.GarvoTra.Client.Models;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Configuration;

namespace SYNOLIO.Mobile.GarvoTra.Client.Services
{
    public class LoginService : ILoginService
    {
        private readonly IApplicationManager _applicationManager;

        public LoginService(IApplicationManager applicationManager)
        {
            _applicationManager = applicationManager;           
        }

        public void SaveHelperLoginInfo(HelperLoginModel loginInfo)
        {
            ConfigurationHelper.WriteConfiguration(config =>
            {
                config.ConfigurationCollection.HelperLogin_Username = loginInfo.Username;
                config.ConfigurationCollection.HelperLogin_RouteId = loginInfo.RouteId;
                config.ConfigurationCollection.HelperLogin_VehicleId = loginInfo.VehicleId;
                // Each save, including a clear, turns hardware integration off regardless of the
                // model's contents.
                config.ConfigurationCollection.IsHardwareIntegrationEnabled = false;
            });
        }

        public void ClearHelperLoginInfo()
        {
            // Clearing writes a new model's default values over the stored ones and, through the
            // save, also disables hardware integration.
            SaveHelperLoginInfo(new HelperLoginModel());
        }
    }

    public interface ILoginService
    {
        void SaveHelperLoginInfo(HelperLoginModel loginInfo);
        void ClearHelperLoginInfo();
    }
}
