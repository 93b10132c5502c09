/*
 * Contract for a collection job screen. It exposes the job and its photos, the lookup lists for
 * container types, materials, actions and no-signature reasons, and the logged-in user and
 * disposal site. Its settable Action properties are hooks for completion, signature capture,
 * chosen no-signature reasons and toast display.
 */
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client.IO;

namespace SYNOLIO.Mobile.GarvoTra.Client.Collection.View
{
    public interface ICollectionJobContext
    {
        CollectionJobEntity CollectionJob { get; }

        List<ImageFile> Photos { get; }

        Action Complete { get; set; }
        Action CaptureCustomerSignature { get; set; }
        Action CaptureDriverSignature { get; set; }

        Action<ReasonEntity> CustomerNoSignatureReasonSelected { get; set; }
        Action<ReasonEntity> DriverNoSignatureReasonSelected { get; set; }

        Action<string, SYNOLIO.Mobile.Client.IToastDuration, SYNOLIO.Mobile.Client.IToastType> ShowToast { get; set; }

        List<ContainerTypeEntity> GetContainerTypes();
        List<MaterialEntity> GetMaterials();
        List<ActionEntity> GetActions();
        List<ReasonEntity> GetNoSignatureReasons();
        SysUserEntity GetLoggedInUser();
        DisposalSupplierSiteEntity GetDisposalSite();
    }
}
