/*
 * Holds the fixed route prefix string for the client installer.
 */
namespace SYNOLIO.Mobile.Server.WebApi.ServiceContract.ClientInstaller
{
    public class Route
    {
        public const string Prefix = "ClientInstaller";
    }
}
