/*
 * Logs a user in with a username, password and authentication token, exposes the logged-in user
 * and token, and saves or clears helper login details.
 */
using SYNOLIO.Mobile.GarvoTra.Client.Models;
using System.Threading.Tasks;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Security;



namespace SYNOLIO.Mobile.GarvoTra.Client.Services
{
    public interface IUserService
    {
        string LoggedInUser { get; }
        AuthenticationToken AuthenticationToken { get; }

        Task Login(string username, string password, AuthenticationToken authenticationToken);
        void SaveHelperLoginInfo(HelperLoginModel loginInfo);
        void ClearHelperLoginInfo();
    }
}
