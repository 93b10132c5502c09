/*
 * Picks the camera intent provider for an activity: the first injected provider, in array order,
 * whose IsAvailable returns true, otherwise a native provider that is always available.
 */
using AndroidX.AppCompat.App;
using System;
using System.Linq;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Services
{
    public class CameraIntentProviderFactory : ICameraIntentProviderFactory
    {
        private readonly ICameraIntentProvider[] providers;
        private readonly ICameraIntentProvider fallback;

        public CameraIntentProviderFactory(ICameraIntentProvider[] providers)
        {
            fallback = new NativeCameraIntentProvider();
            // A null array becomes empty, so Resolve then always returns the fallback.
            this.providers = providers ?? System.Array.Empty<ICameraIntentProvider>();
        }

        public ICameraIntentProvider Resolve(AppCompatActivity activity)
        {
            return providers.FirstOrDefault(p => p.IsAvailable(activity))
                ?? fallback;
        }
    }
}
