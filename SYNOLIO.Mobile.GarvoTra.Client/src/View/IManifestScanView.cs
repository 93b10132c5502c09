/*
 * Scan screen for manifest labels. BarcodeScanned carries no value, so its handler reads the code
 * through GetBarcode along with the chosen material profile. The two save actions either close or
 * reset, and ShowSaveSuccess reports the saved label id.
 */
using SYNOLIO.Mobile.Client.View;
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.View
{
    public interface IManifestScanView : IView
    {
        Action Cancel { get; set; }
        Action BarcodeScanned { get; set; }
        Action SaveAndClose { get; set; }
        Action SaveAndReset { get; set; }
        void SetMaterialProfiles(IList<CustomerSiteManifestMaterialProfileEntity> profiles);
        void SetMaterialProfile(CustomerSiteManifestMaterialProfileEntity profile);
        void SetBarcode(string barcode);
        CustomerSiteManifestMaterialProfileEntity GetMaterialProfile();
        string GetBarcode();
        void ShowSaveSuccess(string labelId);
    }
}
