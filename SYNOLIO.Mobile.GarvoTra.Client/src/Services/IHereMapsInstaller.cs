using SYNOLIO.Mobile.Client.View;
using System.Threading.Tasks;

namespace SYNOLIO.Mobile.GarvoTra.Client.Services
{
    /// <summary>
    /// Provides service functionality to install and verify an installation of HereMaps apps
    /// </summary>
    public interface IHereMapsInstaller
    {
        /// <summary>
        /// Verifies that the required apps are installed
        /// </summary>
        /// <returns><see langword="true"/> if the required apps are installed; otherwise, <see langword="false"/></returns>
        Task<bool> EnsureAppExists();

        /// <summary>
        /// Signals that the the current app resumed execution at which time the required apps install can be confirmed if installed successfully
        /// </summary>
        void OnResume();

        /// <summary>
        /// Attaches the given login view to an internal variable
        /// </summary>
        void AttachContext(ILoginView view);
    }
}
