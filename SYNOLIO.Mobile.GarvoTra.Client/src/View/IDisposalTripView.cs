/*
 * Contract for the disposal trip screen, built on the timed event view and reused unchanged by
 * IManualWeightView. User actions arrive through callbacks for site, material, unit and tab
 * selection, signature, photos, the document action, image deletion and a general FormUpdated
 * signal. The driving code fills the site and material lists with an optional lock flag, sets the
 * trip and units, and shows or hides signature and photo capture. It enables Complete through
 * DisableOrEnableComplete. Flags such as IsRouteJobDisposal, IsScheduleJobDisposal and
 * IsRouteDisposal tell the view which kind of disposal it shows.
 */
using SYNOLIO.Mobile.Client.IO;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.GarvoTra.Entity.LocalPersistence;

namespace SYNOLIO.Mobile.GarvoTra.Client.View
{
    public interface IDisposalTripView : ITimedEventView
    {
        Action<DisposalSupplierSiteEntity> SiteSelected { get; set; }
        Action<MaterialEntity> MaterialSelected { get; set; }
        Action<ReasonEntity> NoSignatureReasonSelected { get; set; }
        Action CaptureSignature { get; set; }
        Action TakePhoto { get; set; }
        Action FormUpdated { get; set; }
        Action<UnitOfMeasurement> UnitOfMeasureSelected { get; set; }
        Action<DisposalTab> DisposalTabSelected { get; set; }
        Action DocumentAction { get; set; }
        Action<IList<ImageFile>> DeleteImages { get; set; }
        /// <summary>
        /// Sites come as two lists, the general sites and the waste flow sites. The nullable
        /// isLocked lets callers pass no lock setting at all.
        /// </summary>
        void SetDisposalSites(List<DisposalSupplierSiteEntity> sites, List<DisposalSupplierSiteEntity> wasteFlowSites, bool? isLocked);
        CollectionRouteEntity Route { get; set; }
        bool IsScheduleJobDisposal { get; set; }
        bool IsRouteJobDisposal { get; set; }
        void SetCustomerSite(string customerSiteName);
        bool IsRouteJobTransfer { get; set; }
        bool IsRouteJobEBAEnabled { get; set; }
        bool IsRouteDisposal { get; set; }
        void SetDisposalTrip(DisposalTripEntity trip);
        void SetDisposalUOMs(List<UnitOfMeasurement> uoms);
        void SetSelectedTab(DisposalTab selectedTab);
        void SetVehicleStats(VehicleStatistics statistics);
        void ShowQuantity();
        List<MaterialEntity> PricedMaterials { get; set; }
        bool IsDisposalMaterialChangeDisabled { get; set; }
        /// <summary>
        /// ShowWarning is awaited and yields a bool from the user's response.
        /// </summary>
        Task<bool> ShowWarning(string title, string message);
        void ResetEBASettings(bool isRouteJobDisposal, int parentId);
        JobType JobType { get; set; }
        bool? IsDisposalMaterialLocked { get; set; }
        bool IsExternalReferenceNoEnabled { get; set; }
        /// <summary>
        /// Only isEnabled is required. A bare call therefore describes an internal site message
        /// with no photo or signature captured or required.
        /// </summary>
        void DisableOrEnableComplete(bool isEnabled, bool isInternalSiteMessage = true, bool isPhotoCaptured = false, bool isSignatureCaptured = false, bool isPhotoRequired = false, bool isSignatureRequired = false);
        void ShowSignatureCapture(bool showSignatureAlertMessage);
        void HideSignatureCapture();
        void ShowPhotoCapture(bool showPhotoAlertMessage);
        void HidePhotoCapture();
        string GetSigningForTitle();
        void SetSignature(byte[] signature);
        void SetNoSignatureReasons(IList<ReasonEntity> reasons);
        bool IsPricedMaterial { get; }
        void SetDisposalMaterials(IList<MaterialEntity> materials, bool? isLocked);
        IList<ImageFile> DisposalImages { get; }
        void SetPhoto(byte[] photo);
        void SetupImageViewer(IList<ImageFile> thumbnails);
    }
}
