/*
 * Shows one customer site manifest material profile, with a hook for closing it.
 */
using SYNOLIO.Mobile.Client.View;
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.Manifest.View
{
    public interface IManifestProfileDetailsView : IView
    {
        Action CloseAction { get; set; }
        void SetProfile(CustomerSiteManifestMaterialProfileEntity profile);
    }
}
