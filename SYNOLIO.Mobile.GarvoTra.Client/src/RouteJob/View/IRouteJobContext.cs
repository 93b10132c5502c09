using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client.Controller;
using SYNOLIO.Mobile.Client.IO;
using SYNOLIO.Mobile.Entity;
using GalaSoft.MvvmLight.Command;
using PhotoFile = SYNOLIO.Mobile.Client.IO.ImageFile;

using System;
using System.Collections.Generic;
using System.Threading.Tasks;


namespace SYNOLIO.Mobile.GarvoTra.Client.RouteJob.View
{
    /// <summary>
    /// Contract between a route job screen and its controller. Action and Func properties are set
    /// by the controller and invoked by the view; the methods are called by the controller on the
    /// view.
    /// </summary>
    public interface IRouteJobContext
    {
        RouteJobEntity RouteJob { get; }
        /// <summary>
        /// Which input field the job form shows: None, Serial or Tag.
        /// </summary>
        RouteJobInputFieldMode RouteJobInputField { get; set; }
        CompanyOutletEntity RouteJobCompanyOutlet { get; }
        List<PhotoFile> Photos { get; }
        /// <summary>
        /// Actions below stay null until the controller assigns them, so a view calling one before
        /// wiring must guard against null.
        /// </summary>
        Action<ContainerTypeEntity> ContainerTypeSelected { get; set; }
        Action<TipLocationEntity> TipLocationSelected { get; set; }
        Action<TipLocationEntity> ReturnToLocationSelected { get; set; }
        Action<ReasonEntity> JobReasonSelected { get; set; }
        Action<string> TrackedPageNext { get; set; }

        /// <summary>
        /// Called to update the driver's notes
        /// </summary>
        Action<string> DriverNotesChanged { get; set; }

        /// <summary>
        /// Called to update the driver's feedback
        /// </summary>
        Action<string> DriverFeedbackChanged { get; set; }

        /// <summary>
        /// Called to update the entered quantity
        /// </summary>
        Action<double?> QuantityChanged { get; set; }
        Action StartDisposal { get; set; }

        /// <summary>
        /// Receives the captured signature image bytes; the task result reports whether the capture
        /// was accepted.
        /// </summary>
        Func<byte[], Task<bool>> CaptureCustomerSignature { get; set; }
        Func<byte[], Task<bool>> CaptureDriverSignature { get; set; }

        /// <summary>
        /// Called when the view has a new <see cref="ReasonEntity"/> selected pertaining to the absence of a customer's signature
        /// </summary>
        Action<ReasonEntity> CustomerNoSignatureReasonSelected { get; set; }

        /// <summary>
        /// Called when the view has a new <see cref="ReasonEntity"/> selected pertaining to the absence of a driver's signature
        /// </summary>
        Action<ReasonEntity> DriverNoSignatureReasonSelected { get; set; }
        Action Complete { get; set; }
        Action ClearCustomerSignature { get; set; }
        Action Reclassify { get; set; }
        Action Print { get; set; }
        /// <summary>
        /// Called when the view has a new <see cref="DateTime"/> set for the time on
        /// </summary>
        Action<DateTime?> SetTimeOnData { get; set; }

        /// <summary>
        /// Called when the view has a new <see cref="DateTime"/> set for the time off
        /// </summary>
        Action<DateTime?> SetTimeOffData { get; set; }

        /// <summary>
        /// Called when barcode scanning is complete
        /// </summary>
        Action<string> BarcodeScanComplete { get; set; }
        /// <summary>
        /// Called when a diagnostic needs to be logged
        /// </summary>
        Action<string> LogDiagnostic { get; set; }

        /// <summary>
        /// Passes the new state of the indicator that the view toggles.
        /// </summary>
        Action<bool> ModifyEBAIndicatorAction { get; set; }
        /// <summary>
        /// Raised so the view can reload its bound data after the job changes.
        /// </summary>
        event EventHandler<EventArgs> OnDataChanged;
        List<ContainerTypeEntity> GetContainerTypes();
        List<MaterialEntity> GetMaterials();

        List<ReasonEntity> GetJobReasons();

        /// <summary>
        /// Gets a listing of valid reasons to be selectable by the user when no signature was captured
        /// </summary>
        /// <returns>List of reasons in which a <see cref="ReasonEntity"/> pertains to capturing signatures</returns>
        List<ReasonEntity> GetNoSignatureReasons();

        List<CustomerMaterialEntity> GetCustomerMaterials();

        List<TermsAndConditionsEntity> GetTermsAndConditions();
        List<TipLocationEntity> GetTipLocations();

        Action UpdateContainerLocationAction { get; set; }
        /// <summary>
        /// Invoked with the newly chosen mode when the user switches between the serial and tag
        /// input fields.
        /// </summary>
        Action<RouteJobInputFieldMode> OnRouteJobRadioButtonChanged { get; set; }
        void RefreshJobStatus();
        void CompleteDisposal();
        void StartBarcodeScanning();
        bool GetPrintingEnabled();
        void PlayTagReadSoundNotification();
        bool GetInventoryValidationEnabled();
        RequirementLevelEnum GetOdometerCaptureRequirementLevel();
        TimeTrackingLevel GetTimeTrackingLevel();
        IList<DisposalSupplierSiteEntity> GetDisposalSites();
        IList<PaymentTypeEntity> GetPaymentTypes();
        /// <summary>
        /// Bound to the waste transfer control; the controller assigns it together with
        /// AllowWasteTransfer.
        /// </summary>
        RelayCommand ShowWasteTransferCommand { get; set; }
        bool HideCSRNotes { get; set; }
        bool AllowWasteTransfer { get; set; }
        void EBADrivingToDisposal();
        void EBACancelDisposal();
        void HideRouteJobKeyboard();
        /// <summary>
        /// Returns nothing, so the result is exposed through RouteJobCompanyOutlet rather than by
        /// return value.
        /// </summary>
        void GetRouteJobCompanyOutlet();
    }
}
