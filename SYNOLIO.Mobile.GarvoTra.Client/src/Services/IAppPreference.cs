/*
 * Holds a stored preference naming the version of an attempted upgrade.
 */
namespace SYNOLIO.Mobile.GarvoTra.Client.Services
{
    public interface IAppPreference
    {
        string UpgradeAttemptVersion { get; set; }
    }
}
