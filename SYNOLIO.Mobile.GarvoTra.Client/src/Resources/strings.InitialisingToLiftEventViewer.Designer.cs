namespace SYNOLIO.Mobile.GarvoTra.Client.Resources {
    public partial class strings {
        
        public static string InitialisingJobRepositionHandler {
            get {
                return ResourceManager.GetString("InitialisingJobRepositionHandler", resourceCulture);
            }
        }
        
        public static string InitialisingManifestlabelHandler {
            get {
                return ResourceManager.GetString("InitialisingManifestlabelHandler", resourceCulture);
            }
        }
        
        public static string InitialisingMiscTimeSinkHandler {
            get {
                return ResourceManager.GetString("InitialisingMiscTimeSinkHandler", resourceCulture);
            }
        }
        
        public static string InitialisingOfflineData {
            get {
                return ResourceManager.GetString("InitialisingOfflineData", resourceCulture);
            }
        }
        
        public static string InitialisingPaymentTypeHandler {
            get {
                return ResourceManager.GetString("InitialisingPaymentTypeHandler", resourceCulture);
            }
        }
        
        public static string InitialisingPictureHandler {
            get {
                return ResourceManager.GetString("InitialisingPictureHandler", resourceCulture);
            }
        }
        
        public static string InitialisingPointOfInterestHandler {
            get {
                return ResourceManager.GetString("InitialisingPointOfInterestHandler", resourceCulture);
            }
        }
        
        public static string InitialisingReasonHandler {
            get {
                return ResourceManager.GetString("InitialisingReasonHandler", resourceCulture);
            }
        }
        
        public static string InitialisingRefuelEventHandler {
            get {
                return ResourceManager.GetString("InitialisingRefuelEventHandler", resourceCulture);
            }
        }
        
        public static string InitialisingRefuelSupplierSiteHandler {
            get {
                return ResourceManager.GetString("InitialisingRefuelSupplierSiteHandler", resourceCulture);
            }
        }
        
        public static string InitialisingRoadBlockageHandler {
            get {
                return ResourceManager.GetString("InitialisingRoadBlockageHandler", resourceCulture);
            }
        }
        
        public static string InitialisingRouteHandler {
            get {
                return ResourceManager.GetString("InitialisingRouteHandler", resourceCulture);
            }
        }
        
        public static string InitialisingRouteMessagingHandler {
            get {
                return ResourceManager.GetString("InitialisingRouteMessagingHandler", resourceCulture);
            }
        }
        
        public static string InitialisingRouteRouteSegmentHandler {
            get {
                return ResourceManager.GetString("InitialisingRouteRouteSegmentHandler", resourceCulture);
            }
        }
        
        public static string InitialisingRouteSegmentHandler {
            get {
                return ResourceManager.GetString("InitialisingRouteSegmentHandler", resourceCulture);
            }
        }
        
        public static string InitialisingScheduleMessagingHandler {
            get {
                return ResourceManager.GetString("InitialisingScheduleMessagingHandler", resourceCulture);
            }
        }
        
        public static string InitialisingServiceAgreementHandler {
            get {
                return ResourceManager.GetString("InitialisingServiceAgreementHandler", resourceCulture);
            }
        }
        
        public static string InitialisingServiceAgreementPriceHandler {
            get {
                return ResourceManager.GetString("InitialisingServiceAgreementPriceHandler", resourceCulture);
            }
        }
        
        public static string InitialisingServiceAgreementPricesForNewJobsHandler {
            get {
                return ResourceManager.GetString("InitialisingServiceAgreementPricesForNewJobsHandler", resourceCulture);
            }
        }
        
        public static string InitialisingServiceAgreementServiceHandler {
            get {
                return ResourceManager.GetString("InitialisingServiceAgreementServiceHandler", resourceCulture);
            }
        }
        
        public static string InitialisingServiceHandler {
            get {
                return ResourceManager.GetString("InitialisingServiceHandler", resourceCulture);
            }
        }
        
        public static string InitialisingSiteOrderHandler {
            get {
                return ResourceManager.GetString("InitialisingSiteOrderHandler", resourceCulture);
            }
        }
        
        public static string InitialisingStopListHandler {
            get {
                return ResourceManager.GetString("InitialisingStopListHandler", resourceCulture);
            }
        }
        
        public static string InitialisingSupplierSiteHandler {
            get {
                return ResourceManager.GetString("InitialisingSupplierSiteHandler", resourceCulture);
            }
        }
        
        public static string InitialisingSysConfigHandler {
            get {
                return ResourceManager.GetString("InitialisingSysConfigHandler", resourceCulture);
            }
        }
        
        public static string InitialisingSysUserBreakHandler {
            get {
                return ResourceManager.GetString("InitialisingSysUserBreakHandler", resourceCulture);
            }
        }
        
        public static string InitialisingTipLocationHandler {
            get {
                return ResourceManager.GetString("InitialisingTipLocationHandler", resourceCulture);
            }
        }
        
        public static string InitialisingTravelTimeHandler {
            get {
                return ResourceManager.GetString("InitialisingTravelTimeHandler", resourceCulture);
            }
        }
        
        public static string InitialisingUserActivityLogHandler {
            get {
                return ResourceManager.GetString("InitialisingUserActivityLogHandler", resourceCulture);
            }
        }
        
        public static string InitialisingVehicleHandler {
            get {
                return ResourceManager.GetString("InitialisingVehicleHandler", resourceCulture);
            }
        }
        
        public static string Install {
            get {
                return ResourceManager.GetString("Install", resourceCulture);
            }
        }
        
        public static string Installation {
            get {
                return ResourceManager.GetString("Installation", resourceCulture);
            }
        }
        
        public static string InsufficientInformation {
            get {
                return ResourceManager.GetString("InsufficientInformation", resourceCulture);
            }
        }
        
        public static string Invalid {
            get {
                return ResourceManager.GetString("Invalid", resourceCulture);
            }
        }
        
        public static string InvalidBarcodeEntered {
            get {
                return ResourceManager.GetString("InvalidBarcodeEntered", resourceCulture);
            }
        }
        
        public static string InvalidDate {
            get {
                return ResourceManager.GetString("InvalidDate", resourceCulture);
            }
        }
        
        public static string InvalidDestination {
            get {
                return ResourceManager.GetString("InvalidDestination", resourceCulture);
            }
        }
        
        public static string InvalidDestinationCoordinates {
            get {
                return ResourceManager.GetString("InvalidDestinationCoordinates", resourceCulture);
            }
        }
        
        public static string InvalidGPSCoordinates {
            get {
                return ResourceManager.GetString("InvalidGPSCoordinates", resourceCulture);
            }
        }
        
        public static string InvalidLengthValidation {
            get {
                return ResourceManager.GetString("InvalidLengthValidation", resourceCulture);
            }
        }
        
        public static string InvalidReclassification {
            get {
                return ResourceManager.GetString("InvalidReclassification", resourceCulture);
            }
        }
        
        public static string InvalidServiceAddress {
            get {
                return ResourceManager.GetString("InvalidServiceAddress", resourceCulture);
            }
        }
        
        public static string InvalidSiteForBarcode {
            get {
                return ResourceManager.GetString("InvalidSiteForBarcode", resourceCulture);
            }
        }
        
        public static string InventoryListNotReady {
            get {
                return ResourceManager.GetString("InventoryListNotReady", resourceCulture);
            }
        }
        
        public static string InventoryListReady {
            get {
                return ResourceManager.GetString("InventoryListReady", resourceCulture);
            }
        }
        
        public static string IsAutoLogonEnabled {
            get {
                return ResourceManager.GetString("IsAutoLogonEnabled", resourceCulture);
            }
        }
        
        public static string IsAutoLogonEnabled_Description {
            get {
                return ResourceManager.GetString("IsAutoLogonEnabled_Description", resourceCulture);
            }
        }
        
        public static string IsDataCompressionEnabled {
            get {
                return ResourceManager.GetString("IsDataCompressionEnabled", resourceCulture);
            }
        }
        
        public static string IsDataCompressionEnabled_Description {
            get {
                return ResourceManager.GetString("IsDataCompressionEnabled_Description", resourceCulture);
            }
        }
        
        public static string IsExpected {
            get {
                return ResourceManager.GetString("IsExpected", resourceCulture);
            }
        }
        
        public static string IsFixedMountDevice {
            get {
                return ResourceManager.GetString("IsFixedMountDevice", resourceCulture);
            }
        }
        
        public static string IsFixedMountDevice_Description {
            get {
                return ResourceManager.GetString("IsFixedMountDevice_Description", resourceCulture);
            }
        }
        
        public static string IsHardwareIntegrationEnabled {
            get {
                return ResourceManager.GetString("IsHardwareIntegrationEnabled", resourceCulture);
            }
        }
        
        public static string IsHardwareIntegrationEnabled_Description {
            get {
                return ResourceManager.GetString("IsHardwareIntegrationEnabled_Description", resourceCulture);
            }
        }
        
        public static string IsHighQualityImageCaptureEnabled {
            get {
                return ResourceManager.GetString("IsHighQualityImageCaptureEnabled", resourceCulture);
            }
        }
        
        public static string IsHighQualityImageCaptureEnabled_Description {
            get {
                return ResourceManager.GetString("IsHighQualityImageCaptureEnabled_Description", resourceCulture);
            }
        }
        
        public static string IsMapFunctionalityEnabledOnRoutes {
            get {
                return ResourceManager.GetString("IsMapFunctionalityEnabledOnRoutes", resourceCulture);
            }
        }
        
        public static string IsMapFunctionalityEnabledOnRoutes_Description {
            get {
                return ResourceManager.GetString("IsMapFunctionalityEnabledOnRoutes_Description", resourceCulture);
            }
        }
        
        public static string IsRouteStartBeforeDownload {
            get {
                return ResourceManager.GetString("IsRouteStartBeforeDownload", resourceCulture);
            }
        }
        
        public static string IsRouteStartBeforeDownload_Description {
            get {
                return ResourceManager.GetString("IsRouteStartBeforeDownload_Description", resourceCulture);
            }
        }
        
        public static string IsSchdulesEnabled {
            get {
                return ResourceManager.GetString("IsSchdulesEnabled", resourceCulture);
            }
        }
        
        public static string IsSchdulesEnabled_Description {
            get {
                return ResourceManager.GetString("IsSchdulesEnabled_Description", resourceCulture);
            }
        }
        
        public static string IsUnitsDisplayedAsImperial {
            get {
                return ResourceManager.GetString("IsUnitsDisplayedAsImperial", resourceCulture);
            }
        }
        
        public static string IsUnitsDisplayedAsImperial_Description {
            get {
                return ResourceManager.GetString("IsUnitsDisplayedAsImperial_Description", resourceCulture);
            }
        }
        
        public static string IsWarrantyRepair {
            get {
                return ResourceManager.GetString("IsWarrantyRepair", resourceCulture);
            }
        }
        
        public static string IsWifiDvrEnabled {
            get {
                return ResourceManager.GetString("IsWifiDvrEnabled", resourceCulture);
            }
        }
        
        public static string IsWifiDvrEnabled_Description {
            get {
                return ResourceManager.GetString("IsWifiDvrEnabled_Description", resourceCulture);
            }
        }
        
        public static string Item {
            get {
                return ResourceManager.GetString("Item", resourceCulture);
            }
        }
        
        public static string ItemShouldBeSelectedForPhoto {
            get {
                return ResourceManager.GetString("ItemShouldBeSelectedForPhoto", resourceCulture);
            }
        }
        
        public static string ItemType {
            get {
                return ResourceManager.GetString("ItemType", resourceCulture);
            }
        }
        
        public static string JobDetailsHeader {
            get {
                return ResourceManager.GetString("JobDetailsHeader", resourceCulture);
            }
        }
        
        public static string JobEditorView_AccessNotes_AccessContact {
            get {
                return ResourceManager.GetString("JobEditorView_AccessNotes_AccessContact", resourceCulture);
            }
        }
        
        public static string JobEditorView_AccessNotes_AccessEnd {
            get {
                return ResourceManager.GetString("JobEditorView_AccessNotes_AccessEnd", resourceCulture);
            }
        }
        
        public static string JobEditorView_AccessNotes_AccessNotes {
            get {
                return ResourceManager.GetString("JobEditorView_AccessNotes_AccessNotes", resourceCulture);
            }
        }
        
        public static string JobEditorView_AccessNotes_AccessStart {
            get {
                return ResourceManager.GetString("JobEditorView_AccessNotes_AccessStart", resourceCulture);
            }
        }
        
        public static string JobEditorView_AccessNotes_AccessTime_SampleAccessNotes {
            get {
                return ResourceManager.GetString("JobEditorView_AccessNotes_AccessTime_SampleAccessNotes", resourceCulture);
            }
        }
        
        public static string JobEditorView_AccessNotes_AccessTimes {
            get {
                return ResourceManager.GetString("JobEditorView_AccessNotes_AccessTimes", resourceCulture);
            }
        }
        
        public static string JobEditorView_AccessNotes_ClearTime {
            get {
                return ResourceManager.GetString("JobEditorView_AccessNotes_ClearTime", resourceCulture);
            }
        }
        
        public static string JobEditorView_AccessNotes_DriverNotes {
            get {
                return ResourceManager.GetString("JobEditorView_AccessNotes_DriverNotes", resourceCulture);
            }
        }
        
        public static string JobEditorView_AccessNotes_SetTime {
            get {
                return ResourceManager.GetString("JobEditorView_AccessNotes_SetTime", resourceCulture);
            }
        }
        
        public static string JobEditorView_AccessNotes_TabTitle {
            get {
                return ResourceManager.GetString("JobEditorView_AccessNotes_TabTitle", resourceCulture);
            }
        }
        
        public static string JobEditorView_AccessNotes_TimeOffSite {
            get {
                return ResourceManager.GetString("JobEditorView_AccessNotes_TimeOffSite", resourceCulture);
            }
        }
        
        public static string JobEditorView_AccessNotes_TimeOnSite {
            get {
                return ResourceManager.GetString("JobEditorView_AccessNotes_TimeOnSite", resourceCulture);
            }
        }
        
        public static string JobEditorView_AdditionalJobs_Button_Submit {
            get {
                return ResourceManager.GetString("JobEditorView_AdditionalJobs_Button_Submit", resourceCulture);
            }
        }
        
        public static string JobEditorView_AdditionalJobs_TabTitle {
            get {
                return ResourceManager.GetString("JobEditorView_AdditionalJobs_TabTitle", resourceCulture);
            }
        }
        
        public static string JobEditorView_AdditionalJobs_TextView_JobPricesHeader {
            get {
                return ResourceManager.GetString("JobEditorView_AdditionalJobs_TextView_JobPricesHeader", resourceCulture);
            }
        }
        
        public static string JobEditorView_Details_Action {
            get {
                return ResourceManager.GetString("JobEditorView_Details_Action", resourceCulture);
            }
        }
        
        public static string JobEditorView_Details_Address {
            get {
                return ResourceManager.GetString("JobEditorView_Details_Address", resourceCulture);
            }
        }
        
        public static string JobEditorView_Details_Contact {
            get {
                return ResourceManager.GetString("JobEditorView_Details_Contact", resourceCulture);
            }
        }
        
        public static string JobEditorView_Details_ContactOtherPhone {
            get {
                return ResourceManager.GetString("JobEditorView_Details_ContactOtherPhone", resourceCulture);
            }
        }
        
        public static string JobEditorView_Details_ContactPhone {
            get {
                return ResourceManager.GetString("JobEditorView_Details_ContactPhone", resourceCulture);
            }
        }
        
        public static string JobEditorView_Details_Container {
            get {
                return ResourceManager.GetString("JobEditorView_Details_Container", resourceCulture);
            }
        }
        
        public static string JobEditorView_Details_Material {
            get {
                return ResourceManager.GetString("JobEditorView_Details_Material", resourceCulture);
            }
        }
        
        public static string JobEditorView_Details_Notes {
            get {
                return ResourceManager.GetString("JobEditorView_Details_Notes", resourceCulture);
            }
        }
        
        public static string JobEditorView_Details_Quantity {
            get {
                return ResourceManager.GetString("JobEditorView_Details_Quantity", resourceCulture);
            }
        }
        
        public static string JobEditorView_Details_Site {
            get {
                return ResourceManager.GetString("JobEditorView_Details_Site", resourceCulture);
            }
        }
        
        public static string JobEditorView_Details_SitePhone {
            get {
                return ResourceManager.GetString("JobEditorView_Details_SitePhone", resourceCulture);
            }
        }
        
        public static string JobEditorView_Details_TabTitle {
            get {
                return ResourceManager.GetString("JobEditorView_Details_TabTitle", resourceCulture);
            }
        }
        
        public static string JobEditorView_Details_Tel {
            get {
                return ResourceManager.GetString("JobEditorView_Details_Tel", resourceCulture);
            }
        }
        
        public static string JobEditorView_Details_TicketNo {
            get {
                return ResourceManager.GetString("JobEditorView_Details_TicketNo", resourceCulture);
            }
        }
        
        public static string JobEditorView_Dialog_SaveChanges {
            get {
                return ResourceManager.GetString("JobEditorView_Dialog_SaveChanges", resourceCulture);
            }
        }
        
        public static string JobEditorView_Dialog_SaveChangesTitle {
            get {
                return ResourceManager.GetString("JobEditorView_Dialog_SaveChangesTitle", resourceCulture);
            }
        }
        
        public static string JobEditorView_Images_DeletePhotoConfirmationMessage {
            get {
                return ResourceManager.GetString("JobEditorView_Images_DeletePhotoConfirmationMessage", resourceCulture);
            }
        }
        
        public static string JobEditorView_Images_DeletePhotoConfirmationTitle {
            get {
                return ResourceManager.GetString("JobEditorView_Images_DeletePhotoConfirmationTitle", resourceCulture);
            }
        }
        
        public static string JobEditorView_Images_TabTitle {
            get {
                return ResourceManager.GetString("JobEditorView_Images_TabTitle", resourceCulture);
            }
        }
        
        public static string JobEditorView_Images_TakePhoto {
            get {
                return ResourceManager.GetString("JobEditorView_Images_TakePhoto", resourceCulture);
            }
        }
        
        public static string JobEditorView_Manifest_AddLabel {
            get {
                return ResourceManager.GetString("JobEditorView_Manifest_AddLabel", resourceCulture);
            }
        }
        
        public static string JobEditorView_Manifest_DeleteLabel_Message {
            get {
                return ResourceManager.GetString("JobEditorView_Manifest_DeleteLabel_Message", resourceCulture);
            }
        }
        
        public static string JobEditorView_Manifest_DeleteLabel_Title {
            get {
                return ResourceManager.GetString("JobEditorView_Manifest_DeleteLabel_Title", resourceCulture);
            }
        }
        
        public static string JobEditorView_Manifest_PrintLabel {
            get {
                return ResourceManager.GetString("JobEditorView_Manifest_PrintLabel", resourceCulture);
            }
        }
        
        public static string JobEditorView_Manifest_TabTitle {
            get {
                return ResourceManager.GetString("JobEditorView_Manifest_TabTitle", resourceCulture);
            }
        }
        
        public static string JobEditorView_Manifest_Title {
            get {
                return ResourceManager.GetString("JobEditorView_Manifest_Title", resourceCulture);
            }
        }
        
        public static string JobEditorView_Signature_Capture {
            get {
                return ResourceManager.GetString("JobEditorView_Signature_Capture", resourceCulture);
            }
        }
        
        public static string JobEditorView_Signature_CustomerName {
            get {
                return ResourceManager.GetString("JobEditorView_Signature_CustomerName", resourceCulture);
            }
        }
        
        public static string JobEditorView_Signature_DriverName {
            get {
                return ResourceManager.GetString("JobEditorView_Signature_DriverName", resourceCulture);
            }
        }
        
        public static string JobEditorView_Signature_Name {
            get {
                return ResourceManager.GetString("JobEditorView_Signature_Name", resourceCulture);
            }
        }
        
        public static string JobEditorView_Signature_None {
            get {
                return ResourceManager.GetString("JobEditorView_Signature_None", resourceCulture);
            }
        }
        
        public static string JobEditorView_Signature_NoSignatureLabel {
            get {
                return ResourceManager.GetString("JobEditorView_Signature_NoSignatureLabel", resourceCulture);
            }
        }
        
        public static string JobEditorView_Signature_TabTitle {
            get {
                return ResourceManager.GetString("JobEditorView_Signature_TabTitle", resourceCulture);
            }
        }
        
        public static string JobEditorView_Title {
            get {
                return ResourceManager.GetString("JobEditorView_Title", resourceCulture);
            }
        }
        
        public static string JobFlows {
            get {
                return ResourceManager.GetString("JobFlows", resourceCulture);
            }
        }
        
        public static string JobHasInvalidReferenceToParentOrder {
            get {
                return ResourceManager.GetString("JobHasInvalidReferenceToParentOrder", resourceCulture);
            }
        }
        
        public static string JobHasNoValidDestinationGPSLocation {
            get {
                return ResourceManager.GetString("JobHasNoValidDestinationGPSLocation", resourceCulture);
            }
        }
        
        public static string JobHasNoValidGPSLocation {
            get {
                return ResourceManager.GetString("JobHasNoValidGPSLocation", resourceCulture);
            }
        }
        
        public static string JobList {
            get {
                return ResourceManager.GetString("JobList", resourceCulture);
            }
        }
        
        public static string JobNotes {
            get {
                return ResourceManager.GetString("JobNotes", resourceCulture);
            }
        }
        
        public static string JobNotStarted_Text {
            get {
                return ResourceManager.GetString("JobNotStarted_Text", resourceCulture);
            }
        }
        
        public static string JobNotStarted_Title {
            get {
                return ResourceManager.GetString("JobNotStarted_Title", resourceCulture);
            }
        }
        
        public static string JobReference {
            get {
                return ResourceManager.GetString("JobReference", resourceCulture);
            }
        }
        
        public static string JobReferenceNumber {
            get {
                return ResourceManager.GetString("JobReferenceNumber", resourceCulture);
            }
        }
        
        public static string JobRemovedByERP {
            get {
                return ResourceManager.GetString("JobRemovedByERP", resourceCulture);
            }
        }
        
        public static string JobRemovedFromScheduleByERP {
            get {
                return ResourceManager.GetString("JobRemovedFromScheduleByERP", resourceCulture);
            }
        }
        
        public static string JobRequestSentToServer {
            get {
                return ResourceManager.GetString("JobRequestSentToServer", resourceCulture);
            }
        }
        
        public static string JobSearchView_SearchHint {
            get {
                return ResourceManager.GetString("JobSearchView_SearchHint", resourceCulture);
            }
        }
        
        public static string JobSearchView_Title {
            get {
                return ResourceManager.GetString("JobSearchView_Title", resourceCulture);
            }
        }
        
        public static string JobStatus {
            get {
                return ResourceManager.GetString("JobStatus", resourceCulture);
            }
        }
        
        public static string JobSummaryHeader {
            get {
                return ResourceManager.GetString("JobSummaryHeader", resourceCulture);
            }
        }
        
        public static string JobTicketPrintHelper_DefaultPrinterLines_Action {
            get {
                return ResourceManager.GetString("JobTicketPrintHelper_DefaultPrinterLines_Action", resourceCulture);
            }
        }
        
        public static string JobTicketPrintHelper_DefaultPrinterLines_Container {
            get {
                return ResourceManager.GetString("JobTicketPrintHelper_DefaultPrinterLines_Container", resourceCulture);
            }
        }
        
        public static string JobTicketPrintHelper_DefaultPrinterLines_Container_Description {
            get {
                return ResourceManager.GetString("JobTicketPrintHelper_DefaultPrinterLines_Container_Description", resourceCulture);
            }
        }
        
        public static string JobTicketPrintHelper_DefaultPrinterLines_Container_Quantity {
            get {
                return ResourceManager.GetString("JobTicketPrintHelper_DefaultPrinterLines_Container_Quantity", resourceCulture);
            }
        }
        
        public static string JobTicketPrintHelper_DefaultPrinterLines_Container_Tag {
            get {
                return ResourceManager.GetString("JobTicketPrintHelper_DefaultPrinterLines_Container_Tag", resourceCulture);
            }
        }
        
        public static string JobTicketPrintHelper_DefaultPrinterLines_CustomerSignature {
            get {
                return ResourceManager.GetString("JobTicketPrintHelper_DefaultPrinterLines_CustomerSignature", resourceCulture);
            }
        }
        
        public static string JobTicketPrintHelper_DefaultPrinterLines_CustomerSignature_NoSignatureReason {
            get {
                return ResourceManager.GetString("JobTicketPrintHelper_DefaultPrinterLines_CustomerSignature_NoSignatureReason", resourceCulture);
            }
        }
        
        public static string JobTicketPrintHelper_DefaultPrinterLines_CustomerSignature_PrintedName {
            get {
                return ResourceManager.GetString("JobTicketPrintHelper_DefaultPrinterLines_CustomerSignature_PrintedName", resourceCulture);
            }
        }
        
        public static string JobTicketPrintHelper_DefaultPrinterLines_CustomerSignature_Signed {
            get {
                return ResourceManager.GetString("JobTicketPrintHelper_DefaultPrinterLines_CustomerSignature_Signed", resourceCulture);
            }
        }
        
        public static string JobTicketPrintHelper_DefaultPrinterLines_CustomerSignature_SignedNo {
            get {
                return ResourceManager.GetString("JobTicketPrintHelper_DefaultPrinterLines_CustomerSignature_SignedNo", resourceCulture);
            }
        }
        
        public static string JobTicketPrintHelper_DefaultPrinterLines_CustomerSignature_SignedYes {
            get {
                return ResourceManager.GetString("JobTicketPrintHelper_DefaultPrinterLines_CustomerSignature_SignedYes", resourceCulture);
            }
        }
        
        public static string JobTicketPrintHelper_DefaultPrinterLines_Date {
            get {
                return ResourceManager.GetString("JobTicketPrintHelper_DefaultPrinterLines_Date", resourceCulture);
            }
        }
        
        public static string JobTicketPrintHelper_DefaultPrinterLines_DriverName {
            get {
                return ResourceManager.GetString("JobTicketPrintHelper_DefaultPrinterLines_DriverName", resourceCulture);
            }
        }
        
        public static string JobTicketPrintHelper_DefaultPrinterLines_DutyOfCare {
            get {
                return ResourceManager.GetString("JobTicketPrintHelper_DefaultPrinterLines_DutyOfCare", resourceCulture);
            }
        }
        
        public static string JobTicketPrintHelper_DefaultPrinterLines_FooterText {
            get {
                return ResourceManager.GetString("JobTicketPrintHelper_DefaultPrinterLines_FooterText", resourceCulture);
            }
        }
        
        public static string JobTicketPrintHelper_DefaultPrinterLines_PrimaryContact {
            get {
                return ResourceManager.GetString("JobTicketPrintHelper_DefaultPrinterLines_PrimaryContact", resourceCulture);
            }
        }
        
        public static string JobTicketPrintHelper_DefaultPrinterLines_SICCode {
            get {
                return ResourceManager.GetString("JobTicketPrintHelper_DefaultPrinterLines_SICCode", resourceCulture);
            }
        }
        
        public static string JobTicketPrintHelper_DefaultPrinterLines_SiteAddress {
            get {
                return ResourceManager.GetString("JobTicketPrintHelper_DefaultPrinterLines_SiteAddress", resourceCulture);
            }
        }
        
        public static string JobTicketPrintHelper_DefaultPrinterLines_TicketNumber {
            get {
                return ResourceManager.GetString("JobTicketPrintHelper_DefaultPrinterLines_TicketNumber", resourceCulture);
            }
        }
        
        public static string JobTicketPrintHelper_DefaultPrinterLines_TimeOffSite {
            get {
                return ResourceManager.GetString("JobTicketPrintHelper_DefaultPrinterLines_TimeOffSite", resourceCulture);
            }
        }
        
        public static string JobTicketPrintHelper_DefaultPrinterLines_TimeOnSite {
            get {
                return ResourceManager.GetString("JobTicketPrintHelper_DefaultPrinterLines_TimeOnSite", resourceCulture);
            }
        }
        
        public static string JobTicketPrintHelper_DefaultPrinterLines_TransferNote {
            get {
                return ResourceManager.GetString("JobTicketPrintHelper_DefaultPrinterLines_TransferNote", resourceCulture);
            }
        }
        
        public static string JobTicketPrintHelper_DefaultPrinterLines_VehicleReg {
            get {
                return ResourceManager.GetString("JobTicketPrintHelper_DefaultPrinterLines_VehicleReg", resourceCulture);
            }
        }
        
        public static string JobTicketPrintHelper_DefaultPrinterLines_Waste {
            get {
                return ResourceManager.GetString("JobTicketPrintHelper_DefaultPrinterLines_Waste", resourceCulture);
            }
        }
        
        public static string JobTicketPrintHelper_DefaultPrinterLines_Waste_EWCCode {
            get {
                return ResourceManager.GetString("JobTicketPrintHelper_DefaultPrinterLines_Waste_EWCCode", resourceCulture);
            }
        }
        
        public static string JobTicketPrintHelper_DefaultPrinterLines_Waste_MaterialDescription {
            get {
                return ResourceManager.GetString("JobTicketPrintHelper_DefaultPrinterLines_Waste_MaterialDescription", resourceCulture);
            }
        }
        
        public static string Key {
            get {
                return ResourceManager.GetString("Key", resourceCulture);
            }
        }
        
        public static string Kilogram {
            get {
                return ResourceManager.GetString("Kilogram", resourceCulture);
            }
        }
        
        public static string Kilogram_Code {
            get {
                return ResourceManager.GetString("Kilogram_Code", resourceCulture);
            }
        }
        
        public static string Kilometre {
            get {
                return ResourceManager.GetString("Kilometre", resourceCulture);
            }
        }
        
        public static string Kilometre_Code {
            get {
                return ResourceManager.GetString("Kilometre_Code", resourceCulture);
            }
        }

        public static string ExternalNavigationActive {
            get {
                return ResourceManager.GetString("ExternalNavigationActive", resourceCulture);
            }
        }

        public static string LastKnownRoute {
            get {
                return ResourceManager.GetString("LastKnownRoute", resourceCulture);
            }
        }
        
        public static string LastKnownRouteExpiryTimeInHours {
            get {
                return ResourceManager.GetString("LastKnownRouteExpiryTimeInHours", resourceCulture);
            }
        }
        
        public static string LastKnownRouteExpiryTimeInHours_Description {
            get {
                return ResourceManager.GetString("LastKnownRouteExpiryTimeInHours_Description", resourceCulture);
            }
        }
        
        public static string LastKnownUser {
            get {
                return ResourceManager.GetString("LastKnownUser", resourceCulture);
            }
        }
        
        public static string LastSelectedVehicle {
            get {
                return ResourceManager.GetString("LastSelectedVehicle", resourceCulture);
            }
        }
        
        public static string LiftEventAccepted {
            get {
                return ResourceManager.GetString("LiftEventAccepted", resourceCulture);
            }
        }
        
        public static string LiftEventManualMatchView_AcceptMatch {
            get {
                return ResourceManager.GetString("LiftEventManualMatchView_AcceptMatch", resourceCulture);
            }
        }
        
        public static string LiftEventManualMatchView_Lifts {
            get {
                return ResourceManager.GetString("LiftEventManualMatchView_Lifts", resourceCulture);
            }
        }
        
        public static string LiftEventManualMatchView_SortedByProximity {
            get {
                return ResourceManager.GetString("LiftEventManualMatchView_SortedByProximity", resourceCulture);
            }
        }
        
        public static string LiftEventManualMatchView_SortedBySequence {
            get {
                return ResourceManager.GetString("LiftEventManualMatchView_SortedBySequence", resourceCulture);
            }
        }
        
        public static string LiftEventManualMatchView_Title {
            get {
                return ResourceManager.GetString("LiftEventManualMatchView_Title", resourceCulture);
            }
        }
        
        public static string LiftEventManualMatchView_Visits {
            get {
                return ResourceManager.GetString("LiftEventManualMatchView_Visits", resourceCulture);
            }
        }
        
        public static string LiftEventUnlinked {
            get {
                return ResourceManager.GetString("LiftEventUnlinked", resourceCulture);
            }
        }
        
        public static string LiftEventViewer_CannotOpenForThisItem {
            get {
                return ResourceManager.GetString("LiftEventViewer_CannotOpenForThisItem", resourceCulture);
            }
        }
        
        public static string LiftEventViewer_EmptyRequest {
            get {
                return ResourceManager.GetString("LiftEventViewer_EmptyRequest", resourceCulture);
            }
        }
        
        public static string LiftEventViewer_MissingRouteEntity {
            get {
                return ResourceManager.GetString("LiftEventViewer_MissingRouteEntity", resourceCulture);
            }
        }
        
        public static string LiftEventViewerView_Attributes {
            get {
                return ResourceManager.GetString("LiftEventViewerView_Attributes", resourceCulture);
            }
        }
    }
}
