/*
 * Main route job screen contract that the drop, exchange, removal, repair and other route job
 * views extend; it also covers photos through IPhotoGalleryView. The caller fills reference lists
 * (materials, disposal sites, terms, reasons, container types, payment types, customer materials,
 * tip locations), the route job itself, the route, the system configuration and several feature
 * switches. The view reports user actions back through Action and Func properties.
 */
using GalaSoft.MvvmLight.Command;
using SYNOLIO.Mobile.Client.IO;
using SYNOLIO.Mobile.Client.View;
using SYNOLIO.Mobile.Entity;
using SYNOLIO.Mobile.GarvoTra.Client.Services;
using SYNOLIO.Mobile.GarvoTra.Client.Settings;
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.RouteJob.View
{
    public interface IRouteJobView : IView, Client.View.IPhotoGalleryView
    {
        void SetStatusTimer(string elapsedTime);
        Action<bool> Save { get; set; }
        Action PauseRouteJob { get; set; }
        Action<string> TabSelected { get; set; }
        Action<int> PageSelected { get; set; }
        Action<ContainerTypeEntity> ContainerTypeSelected { get; set; }
        Action<ReasonEntity> JobReasonSelected { get; set; }
        Action<string> TrackedPageNext { get; set; }
        /// <summary>
        /// Both signature hooks take the captured bytes and return a task of bool, letting the view
        /// await a yes or no from the handler; photo hooks likewise return a task.
        /// </summary>
        Func<byte[], Task<bool>> CaptureCustomerSignature { get; set; }
        Func<byte[], Task<bool>> CaptureDriverSignature { get; set; }
        Action<ReasonEntity> CustomerNoSignatureReasonSelected { get; set; }
        Action<ReasonEntity> DriverNoSignatureReasonSelected { get; set; }
        Func<ImageFile, Task> TakePhoto { get; set; }
        Func<ImageFile, Task> DeletePhoto { get; set; }
        Action Complete { get; set; }
        Action Reclassify { get; set; }
        Action<string> BarcodeScanComplete { get; set; }
        Action<string> LogDiagnostic { get; set; }
        Action ClearCustomerSignature { get; set; }
        Action Print { get; set; }
        /// <summary>
        /// Despite the Set prefix these two are hooks the view invokes, each carrying an optional
        /// time.
        /// </summary>
        Action<DateTime?> SetTimeOnData { get; set; }
        Action<DateTime?> SetTimeOffData { get; set; }
        Action<string> DriverNotesChanged { get; set; }
        Action<string> DriverFeedbackChanged { get; set; }
        Action<double?> QuantityChanged { get; set; }
        Action StartDisposal { get; set; }
        Action<int, bool> OdometerValueChanged { get; set; }
        Action<EventEntityTypeEnum, EventSource> StateChanged { get; set; }
        Action ShowSafetySurveyForm { get; set; }
        Action UpdateContainerLocationAction { get; set; }
        /// <summary>
        /// A MVVM Light RelayCommand rather than an Action, so the view can bind it as a command.
        /// </summary>
        RelayCommand ShowWasteTransferCommand { get; set; }
        Action<RouteJobInputFieldMode> OnRouteJobRadioButtonChanged { get; set; }
        Action<TipLocationEntity> TipLocationSelected { get; set; }
        Action<TipLocationEntity> ReturnToLocationSelected { get; set; }
        Action<bool> TransferContainerToNewCustomerAction { get; set; }
        /// <summary>
        /// HideCSRNotes, AllowWasteTransfer and SystemConfiguration are read-write properties the
        /// caller assigns, rather than Set methods.
        /// </summary>
        bool HideCSRNotes { get; set; }
        bool AllowWasteTransfer { get; set; }
        SystemConfiguration SystemConfiguration { get; set; }
        void SetRouteJob(RouteJobEntity routeJob);
        void SetCurrentTab(string currentTab);
        void SetMaterials(List<MaterialEntity> materials);
        void SetDisposalSites(IList<DisposalSupplierSiteEntity> disposalSites);
        void SetTermsAndConditions(List<TermsAndConditionsEntity> termsAndConditions);
        void SetJobReasons(List<ReasonEntity> jobReasons);
        void SetContainerTypes(List<ContainerTypeEntity> containerTypes);
        void SetNoSignatureReasons(List<ReasonEntity> noSignatureReasons);
        void SetOdometerCaptureRequirementLevel(RequirementLevelEnum odometerCaptureRequirementLevel);
        void SetTimeTracking(TimeTrackingLevel timeTracking);
        void SetPaymentTypes(List<PaymentTypeEntity> paymentTypes);
        void SetCustomerMaterials(List<CustomerMaterialEntity> customerMaterials);
        void SetTipLocations(List<TipLocationEntity> tipLocations);
        CollectionRouteEntity Route { get; set; }
        RouteJobInputFieldMode RouteJobInputField { get; set; }
        void ShowDisposalRequiredDialog();
        void PlayTagReadSoundNotification();
        void PrintJobFromZebra(RouteJobEntity routeJob, string customerSignatureTermsAndConditions, string driverSignatureTermsAndConditions, CollectionRouteEntity route, SupplierSiteEntity supplierSite);
        void UpdatePrintStatus();
        void SetPrintingEnabled(bool isZebraPrintingEnabled);
        /// <summary>
        /// Inventory validation has two separate switches: whether it is enabled, and whether its
        /// list is ready.
        /// </summary>
        void SetInventoryValidationEnabled(bool isInventoryValidationEnabled);
        void SetInventoryValidationListReady(bool isInventoryValidationReady);
    }
}
