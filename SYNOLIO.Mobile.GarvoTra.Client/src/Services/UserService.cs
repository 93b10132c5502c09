/*
 * Holds the logged-in username and authentication token in memory, and writes helper login details
 * into the shared configuration through ConfigurationHelper.
 */
using SYNOLIO.Mobile.GarvoTra.Client.Models;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Configuration;
using SYNOLIO.Security;

namespace SYNOLIO.Mobile.GarvoTra.Client.Services
{
    public class UserService : IUserService
    {
        public string LoggedInUser { get; private set; }
        public AuthenticationToken AuthenticationToken { get; private set; }

        public void SaveHelperLoginInfo(HelperLoginModel loginInfo)
        {
            ConfigurationHelper.WriteConfiguration((config) =>
            {
                var helper = (ConfigurationHelper)config;
                helper.ConfigurationCollection.HelperLogin_Username = loginInfo.Username;
                helper.ConfigurationCollection.HelperLogin_RouteId = loginInfo.RouteId;
                helper.ConfigurationCollection.HelperLogin_VehicleId = loginInfo.VehicleId;
                // Every save, including a clear, switches hardware integration off.
                helper.ConfigurationCollection.IsHardwareIntegrationEnabled = false;
            });
        }

        public void ClearHelperLoginInfo()
        {
            // Clearing writes the defaults of a fresh HelperLoginModel over the stored helper
            // fields.
            SaveHelperLoginInfo(new HelperLoginModel());
        }

        public Task Login(string username, string password, AuthenticationToken authenticationToken)
        {
            // The password is not used: login only records the username and token and completes
            // synchronously.
            LoggedInUser = username;
            AuthenticationToken = authenticationToken;
            return Task.CompletedTask;
        }
    }
}
