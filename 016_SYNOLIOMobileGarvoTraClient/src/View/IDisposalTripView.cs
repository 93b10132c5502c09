using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Broadcast;
using SYNOLIO.Mobile.Client.Broadcast.Controller;
using SYNOLIO.Mobile.Client.Broadcast.Dialog;
using SYNOLIO.Mobile.Client.Broadcast.Entity;
using SYNOLIO.Mobile.Client.Broadcast.IO;
using SYNOLIO.Mobile.Client.Broadcast.Image;
using SYNOLIO.Mobile.Client.Controller;
using SYNOLIO.Mobile.Client.IO;
using SYNOLIO.Mobile.Client.Request.Image;
using SYNOLIO.Mobile.Client.View;
using SYNOLIO.Mobile.Entity;
using SYNOLIO.Mobile.GarvoTra.Client;
using SYNOLIO.Mobile.GarvoTra.Client.Events;
using SYNOLIO.Mobile.GarvoTra.Client.Extensions;
using SYNOLIO.Mobile.GarvoTra.Client.LocalPersistence;
using SYNOLIO.Mobile.GarvoTra.Client.Resources;
using SYNOLIO.Mobile.GarvoTra.Client.Services;
using SYNOLIO.Mobile.GarvoTra.Client.Settings;
using SYNOLIO.Mobile.GarvoTra.Client.UnitOfMeasure;
using SYNOLIO.Mobile.GarvoTra.Client.Util;
using SYNOLIO.Mobile.GarvoTra.Client.Validators;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.GarvoTra.Entity.LocalPersistence;

namespace SYNOLIO.Mobile.GarvoTra.Client.View
{
    public interface IDisposalTripView : IView
    {
        Action Save { get; set; }
        Action Cancel { get; set; }
        Action SetStartTimeNow { get; set; }
        Action SetEndTimeNow { get; set; }
        Action Reset { get; set; }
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
        Task<bool> ShowWarning(string title, string message);
        void ResetEBASettings(bool isRouteJobDisposal, int parentId);
        JobType JobType { get; set; }
        bool? IsDisposalMaterialLocked { get; set; }
        bool IsExternalReferenceNoEnabled { get; set; }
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
