namespace SYNOLIO.Mobile.GarvoTra.Client.Resources {
    public partial class strings {
        
        public static string DownloadIsScheduledServiceContainerTypes_Description {
            get {
                return ResourceManager.GetString("DownloadIsScheduledServiceContainerTypes_Description", resourceCulture);
            }
        }

        public static string DownloadIsTransferOutServiceContainerTypes {
            get {
                return ResourceManager.GetString("DownloadIsTransferOutServiceContainerTypes", resourceCulture);
            }
        }
        
        public static string DownloadIsTransferOutServiceContainerTypes_Description {
            get {
                return ResourceManager.GetString("DownloadIsTransferOutServiceContainerTypes_Description", resourceCulture);
            }
        }
        
        public static string DownloadIsUnScheduledMaterialServiceContainerTypes {
            get {
                return ResourceManager.GetString("DownloadIsUnScheduledMaterialServiceContainerTypes", resourceCulture);
            }
        }
        
        public static string DownloadIsUnScheduledMaterialServiceContainerTypes_Description {
            get {
                return ResourceManager.GetString("DownloadIsUnScheduledMaterialServiceContainerTypes_Description", resourceCulture);
            }
        }

        public static string DownloadIsWorkOrderServiceContainerTypes {
            get {
                return ResourceManager.GetString("DownloadIsWorkOrderServiceContainerTypes", resourceCulture);
            }
        }
        
        public static string DownloadIsWorkOrderServiceContainerTypes_Description {
            get {
                return ResourceManager.GetString("DownloadIsWorkOrderServiceContainerTypes_Description", resourceCulture);
            }
        }
        
        public static string Driver {
            get {
                return ResourceManager.GetString("Driver", resourceCulture);
            }
        }
        
        public static string DriverNameRequired {
            get {
                return ResourceManager.GetString("DriverNameRequired", resourceCulture);
            }
        }
        
        public static string DriverNotes {
            get {
                return ResourceManager.GetString("DriverNotes", resourceCulture);
            }
        }
        
        public static string DriverSignature {
            get {
                return ResourceManager.GetString("DriverSignature", resourceCulture);
            }
        }
        
        public static string DriverSignaturePreview {
            get {
                return ResourceManager.GetString("DriverSignaturePreview", resourceCulture);
            }
        }
        
        public static string DriverSignatureRequired {
            get {
                return ResourceManager.GetString("DriverSignatureRequired", resourceCulture);
            }
        }
        
        public static string Driving {
            get {
                return ResourceManager.GetString("Driving", resourceCulture);
            }
        }
        
        public static string DrivingToCustomer {
            get {
                return ResourceManager.GetString("DrivingToCustomer", resourceCulture);
            }
        }
        
        public static string DrivingToCustomerQuestion {
            get {
                return ResourceManager.GetString("DrivingToCustomerQuestion", resourceCulture);
            }
        }

        public static string DrivingToDepot {
            get {
                return ResourceManager.GetString("DrivingToDepot", resourceCulture);
            }
        }
        
        public static string DrivingToDepotQuestion {
            get {
                return ResourceManager.GetString("DrivingToDepotQuestion", resourceCulture);
            }
        }

        public static string DrivingToDisposal {
            get {
                return ResourceManager.GetString("DrivingToDisposal", resourceCulture);
            }
        }
        
        public static string DrivingToDisposalQuestion {
            get {
                return ResourceManager.GetString("DrivingToDisposalQuestion", resourceCulture);
            }
        }

        public static string DumpCount {
            get {
                return ResourceManager.GetString("DumpCount", resourceCulture);
            }
        }
        
        public static string DvrApiUrl {
            get {
                return ResourceManager.GetString("DvrApiUrl", resourceCulture);
            }
        }
        
        public static string DvrApiUrl_Description {
            get {
                return ResourceManager.GetString("DvrApiUrl_Description", resourceCulture);
            }
        }
        
        public static string DvrRtspAddress {
            get {
                return ResourceManager.GetString("DvrRtspAddress", resourceCulture);
            }
        }
        
        public static string DvrRtspAddress_Description {
            get {
                return ResourceManager.GetString("DvrRtspAddress_Description", resourceCulture);
            }
        }

        public static string Each {
            get {
                return ResourceManager.GetString("Each", resourceCulture);
            }
        }

        public static string Each_Code {
            get {
                return ResourceManager.GetString("Each_Code", resourceCulture);
            }
        }
        
        public static string EBACancel {
            get {
                return ResourceManager.GetString("EBACancel", resourceCulture);
            }
        }

        public static string EBACancelDisposal {
            get {
                return ResourceManager.GetString("EBACancelDisposal", resourceCulture);
            }
        }
        
        public static string EBADrivingToDisposal {
            get {
                return ResourceManager.GetString("EBADrivingToDisposal", resourceCulture);
            }
        }
        
        public static string EBAEventDrivingToDisposal {
            get {
                return ResourceManager.GetString("EBAEventDrivingToDisposal", resourceCulture);
            }
        }

        public static string Edit {
            get {
                return ResourceManager.GetString("Edit", resourceCulture);
            }
        }
        
        public static string EditFlexiblePrePricedCombination {
            get {
                return ResourceManager.GetString("EditFlexiblePrePricedCombination", resourceCulture);
            }
        }

        public static string EnableCrashReporting {
            get {
                return ResourceManager.GetString("EnableCrashReporting", resourceCulture);
            }
        }

        public static string EnableCrashReporting_Description {
            get {
                return ResourceManager.GetString("EnableCrashReporting_Description", resourceCulture);
            }
        }
        
        public static string EnableNavigation {
            get {
                return ResourceManager.GetString("EnableNavigation", resourceCulture);
            }
        }
        
        public static string EnableNavigation_Description {
            get {
                return ResourceManager.GetString("EnableNavigation_Description", resourceCulture);
            }
        }
        
        public static string EnablePassFailOptionsOnVehicleSafetyChecks {
            get {
                return ResourceManager.GetString("EnablePassFailOptionsOnVehicleSafetyChecks", resourceCulture);
            }
        }
        
        public static string EnablePassFailOptionsOnVehicleSafetyChecks_Description {
            get {
                return ResourceManager.GetString("EnablePassFailOptionsOnVehicleSafetyChecks_Description", resourceCulture);
            }
        }
        
        public static string EndedAt {
            get {
                return ResourceManager.GetString("EndedAt", resourceCulture);
            }
        }
        
        public static string EnforceStopListSync {
            get {
                return ResourceManager.GetString("EnforceStopListSync", resourceCulture);
            }
        }
        
        public static string EnforceStopListSync_Description {
            get {
                return ResourceManager.GetString("EnforceStopListSync_Description", resourceCulture);
            }
        }

        public static string EnterBarcodeDialog_Title {
            get {
                return ResourceManager.GetString("EnterBarcodeDialog_Title", resourceCulture);
            }
        }
        
        public static string EnterContainerReferenceBy {
            get {
                return ResourceManager.GetString("EnterContainerReferenceBy", resourceCulture);
            }
        }

        public static string EnterFillLevelDialog_Title {
            get {
                return ResourceManager.GetString("EnterFillLevelDialog_Title", resourceCulture);
            }
        }
        
        public static string EnterQuantityUsed {
            get {
                return ResourceManager.GetString("EnterQuantityUsed", resourceCulture);
            }
        }
        
        public static string EnterSerialNumber {
            get {
                return ResourceManager.GetString("EnterSerialNumber", resourceCulture);
            }
        }

        public static string EnterTagNumber {
            get {
                return ResourceManager.GetString("EnterTagNumber", resourceCulture);
            }
        }

        public static string EnterWeightDialog_Title {
            get {
                return ResourceManager.GetString("EnterWeightDialog_Title", resourceCulture);
            }
        }

        public static string ERPServiceURL {
            get {
                return ResourceManager.GetString("ERPServiceURL", resourceCulture);
            }
        }
        
        public static string ERPServiceURL_Description {
            get {
                return ResourceManager.GetString("ERPServiceURL_Description", resourceCulture);
            }
        }
        
        public static string Error {
            get {
                return ResourceManager.GetString("Error", resourceCulture);
            }
        }
        
        public static string Error_DescriptionMustBeEntered {
            get {
                return ResourceManager.GetString("Error_DescriptionMustBeEntered", resourceCulture);
            }
        }
        
        public static string Error_DisposalSiteMustBeSelected {
            get {
                return ResourceManager.GetString("Error_DisposalSiteMustBeSelected", resourceCulture);
            }
        }

        public static string Error_DisposalTicketNumberIsMandatory {
            get {
                return ResourceManager.GetString("Error_DisposalTicketNumberIsMandatory", resourceCulture);
            }
        }

        public static string Error_DisposalTicketPhotoIsMandatory {
            get {
                return ResourceManager.GetString("Error_DisposalTicketPhotoIsMandatory", resourceCulture);
            }
        }
        
        public static string Error_DisposalTicketSignatureIsMandatory {
            get {
                return ResourceManager.GetString("Error_DisposalTicketSignatureIsMandatory", resourceCulture);
            }
        }
        
        public static string Error_EitherWeightOrVolumeMustHaveValue {
            get {
                return ResourceManager.GetString("Error_EitherWeightOrVolumeMustHaveValue", resourceCulture);
            }
        }
        
        public static string Error_EndTimeMustBeAfterStartTime {
            get {
                return ResourceManager.GetString("Error_EndTimeMustBeAfterStartTime", resourceCulture);
            }
        }
        
        public static string Error_GrossWeightExceedsMaxAlowed {
            get {
                return ResourceManager.GetString("Error_GrossWeightExceedsMaxAlowed", resourceCulture);
            }
        }

        public static string Error_GrossWeightMustBePositiveValue {
            get {
                return ResourceManager.GetString("Error_GrossWeightMustBePositiveValue", resourceCulture);
            }
        }

        public static string Error_MaterialMustBeSelected {
            get {
                return ResourceManager.GetString("Error_MaterialMustBeSelected", resourceCulture);
            }
        }
        
        public static string Error_NetWeightExceedsMaxAlowed {
            get {
                return ResourceManager.GetString("Error_NetWeightExceedsMaxAlowed", resourceCulture);
            }
        }
        
        public static string Error_NetWeightMustBePositiveValue {
            get {
                return ResourceManager.GetString("Error_NetWeightMustBePositiveValue", resourceCulture);
            }
        }

        public static string Error_NoReasonsProvidedToRejectJob {
            get {
                return ResourceManager.GetString("Error_NoReasonsProvidedToRejectJob", resourceCulture);
            }
        }

        public static string Error_PleaseCheckConfiguration {
            get {
                return ResourceManager.GetString("Error_PleaseCheckConfiguration", resourceCulture);
            }
        }
        
        public static string Error_PleaseResolveTheFollowing {
            get {
                return ResourceManager.GetString("Error_PleaseResolveTheFollowing", resourceCulture);
            }
        }
        
        public static string Error_QuantityMustBePositiveValue {
            get {
                return ResourceManager.GetString("Error_QuantityMustBePositiveValue", resourceCulture);
            }
        }
        
        public static string Error_QuantityWeightMustBePositiveValue {
            get {
                return ResourceManager.GetString("Error_QuantityWeightMustBePositiveValue", resourceCulture);
            }
        }

        public static string Error_ReasonMustBeSelected {
            get {
                return ResourceManager.GetString("Error_ReasonMustBeSelected", resourceCulture);
            }
        }

        public static string Error_SupplierMustBeSelected {
            get {
                return ResourceManager.GetString("Error_SupplierMustBeSelected", resourceCulture);
            }
        }
        
        public static string Error_TareWeightIsLesser {
            get {
                return ResourceManager.GetString("Error_TareWeightIsLesser", resourceCulture);
            }
        }
        
        public static string Error_TareWeightMustBePositiveValue {
            get {
                return ResourceManager.GetString("Error_TareWeightMustBePositiveValue", resourceCulture);
            }
        }
        
        public static string Error_VolumeMustBePositiveValue {
            get {
                return ResourceManager.GetString("Error_VolumeMustBePositiveValue", resourceCulture);
            }
        }
        
        public static string ErrorCantDisplayNextLiftEvent {
            get {
                return ResourceManager.GetString("ErrorCantDisplayNextLiftEvent", resourceCulture);
            }
        }

        public static string ErrorCantOpenLiftEventManagementViewer {
            get {
                return ResourceManager.GetString("ErrorCantOpenLiftEventManagementViewer", resourceCulture);
            }
        }
        
        public static string ErrorClearingSignature {
            get {
                return ResourceManager.GetString("ErrorClearingSignature", resourceCulture);
            }
        }
        
        public static string ErrorMessage {
            get {
                return ResourceManager.GetString("ErrorMessage", resourceCulture);
            }
        }
        
        public static string ErrorMultipleTagsScanned {
            get {
                return ResourceManager.GetString("ErrorMultipleTagsScanned", resourceCulture);
            }  
        }
        
        public static string ErrorNoBluetoothRFIDReaderConfigured {
            get {
                return ResourceManager.GetString("ErrorNoBluetoothRFIDReaderConfigured", resourceCulture);
            }
        }
        
        public static string ErrorNoLiftEvent {
            get {
                return ResourceManager.GetString("ErrorNoLiftEvent", resourceCulture);
            }
        }
        
        public static string EuropeanWasteCatalogue {
            get {
                return ResourceManager.GetString("EuropeanWasteCatalogue", resourceCulture);
            }
        }

        public static string EWCCode {
            get {
                return ResourceManager.GetString("EWCCode", resourceCulture);
            }
        }
        
        public static string Exception_CouldntVerifyCredentials {
            get {
                return ResourceManager.GetString("Exception_CouldntVerifyCredentials", resourceCulture);
            }
        }
        
        public static string Exception_MissingCustomerSiteArgument {
            get {
                return ResourceManager.GetString("Exception_MissingCustomerSiteArgument", resourceCulture);
            }
        }
        
        public static string Exception_RefreshServiceAgreementPricesCantBeRun {
            get {
                return ResourceManager.GetString("Exception_RefreshServiceAgreementPricesCantBeRun", resourceCulture);
            }
        }

        public static string Exchange {
            get {
                return ResourceManager.GetString("Exchange", resourceCulture);
            }
        }

        public static string ExchangeSerialNumbersMatch {
            get {
                return ResourceManager.GetString("ExchangeSerialNumbersMatch", resourceCulture);
            }
        }
        
        public static string ExchangeTagsMatch {
            get {
                return ResourceManager.GetString("ExchangeTagsMatch", resourceCulture);
            }
        }

        public static string ExitGarvoTra {
            get {
                return ResourceManager.GetString("ExitGarvoTra", resourceCulture);
            }
        }
        
        public static string ExitApplication {
            get {
                return ResourceManager.GetString("ExitApplication", resourceCulture);
            }
        }
        
        public static string Expected {
            get {
                return ResourceManager.GetString("Expected", resourceCulture);
            }
        }
        
        public static string ExpectedRFID {
            get {
                return ResourceManager.GetString("ExpectedRFID", resourceCulture);
            }
        }
        
        public static string ExpectedScannedItemView_Title {
            get {
                return ResourceManager.GetString("ExpectedScannedItemView_Title", resourceCulture);
            }
        }
        
        public static string ExpectedSerial {
            get {
                return ResourceManager.GetString("ExpectedSerial", resourceCulture);
            }
        }
        
        public static string ExpectedSerialNo {
            get {
                return ResourceManager.GetString("ExpectedSerialNo", resourceCulture);
            }
        }
        
        public static string ExpectedTag {
            get {
                return ResourceManager.GetString("ExpectedTag", resourceCulture);
            }
        }

        public static string ExtraLiftsError {
            get {
                return ResourceManager.GetString("ExtraLiftsError", resourceCulture);
            }
        }

        public static string ExtraLiftsTab {
            get {
                return ResourceManager.GetString("ExtraLiftsTab", resourceCulture);
            }
        }
        
        public static string FailedToFindDriverUserEntityForLoggedInUser {
            get {
                return ResourceManager.GetString("FailedToFindDriverUserEntityForLoggedInUser", resourceCulture);
            }
        }
        
        public static string FailedToRefreshPhotosForItem {
            get {
                return ResourceManager.GetString("FailedToRefreshPhotosForItem", resourceCulture);
            }
        }

        public static string FailedToRefreshPhotosForJob {
            get {
                return ResourceManager.GetString("FailedToRefreshPhotosForJob", resourceCulture);
            }
        }
        
        public static string FillLevel {
            get {
                return ResourceManager.GetString("FillLevel", resourceCulture);
            }
        }
        
        public static string FilterHint {
            get {
                return ResourceManager.GetString("FilterHint", resourceCulture);
            }
        }
        
        public static string FinishedForDay_Text {
            get {
                return ResourceManager.GetString("FinishedForDay_Text", resourceCulture);
            }
        }
        
        public static string FinishedForDay_Title {
            get {
                return ResourceManager.GetString("FinishedForDay_Title", resourceCulture);
            }
        }

        public static string FinishTrip_Title {
            get {
                return ResourceManager.GetString("FinishTrip_Title", resourceCulture);
            }
        }
        
        public static string FixedMountVehicle {
            get {
                return ResourceManager.GetString("FixedMountVehicle", resourceCulture);
            }
        }
        
        public static string FixedMountVehicle_Description {
            get {
                return ResourceManager.GetString("FixedMountVehicle_Description", resourceCulture);
            }
        }

        public static string FlexiblePrePriced {
            get {
                return ResourceManager.GetString("FlexiblePrePriced", resourceCulture);
            }
        }
        
        public static string FlexiblePrePricedCombination_Dialog_Header {
            get {
                return ResourceManager.GetString("FlexiblePrePricedCombination_Dialog_Header", resourceCulture);
            }
        }

        public static string FlexiblePrePricedCombination_Dialog_QuntityHeader {
            get {
                return ResourceManager.GetString("FlexiblePrePricedCombination_Dialog_QuntityHeader", resourceCulture);
            }
        }
        
        public static string FlexiblePrePricedCombination_EnterQuantity {
            get {
                return ResourceManager.GetString("FlexiblePrePricedCombination_EnterQuantity", resourceCulture);
            }
        }

        public static string FlexiblePrePricedCombination_SelectAction {
            get {
                return ResourceManager.GetString("FlexiblePrePricedCombination_SelectAction", resourceCulture);
            }
        }
        
        public static string FlexiblePrePricedCombination_SelectContainer {
            get {
                return ResourceManager.GetString("FlexiblePrePricedCombination_SelectContainer", resourceCulture);
            }
        }

        public static string FlexiblePrePricedCombination_SelectMaterial {
            get {
                return ResourceManager.GetString("FlexiblePrePricedCombination_SelectMaterial", resourceCulture);
            }
        }

        public static string FlexiblePrePricedCombinations {
            get {
                return ResourceManager.GetString("FlexiblePrePricedCombinations", resourceCulture);
            }
        }
        
        public static string FlexiblePrePricedDelivery {
            get {
                return ResourceManager.GetString("FlexiblePrePricedDelivery", resourceCulture);
            }
        }
        
        public static string FlexiblePrePricedDeliveryCombination_Dialog_Header {
            get {
                return ResourceManager.GetString("FlexiblePrePricedDeliveryCombination_Dialog_Header", resourceCulture);
            }
        }

        public static string FlexiblePrePricedUncollected {
            get {
                return ResourceManager.GetString("FlexiblePrePricedUncollected", resourceCulture);
            }
        }

        public static string FlexiblePrePricedUncollectedCombination_Dialog_Header {
            get {
                return ResourceManager.GetString("FlexiblePrePricedUncollectedCombination_Dialog_Header", resourceCulture);
            }
        }

        public static string Foot {
            get {
                return ResourceManager.GetString("Foot", resourceCulture);
            }
        }

        public static string Foot_Code {
            get {
                return ResourceManager.GetString("Foot_Code", resourceCulture);
            }
        }
        
        public static string FullListSorted {
            get {
                return ResourceManager.GetString("FullListSorted", resourceCulture);
            }
        }
        
        public static string Gallon {
            get {
                return ResourceManager.GetString("Gallon", resourceCulture);
            }
        }

        public static string Gallon_Code {
            get {
                return ResourceManager.GetString("Gallon_Code", resourceCulture);
            }
        }

        public static string GallonUS {
            get {
                return ResourceManager.GetString("GallonUS", resourceCulture);
            }
        }

        public static string GallonUS_Code {
            get {
                return ResourceManager.GetString("GallonUS_Code", resourceCulture);
            }
        }
        
        public static string GeneralError {
            get {
                return ResourceManager.GetString("GeneralError", resourceCulture);
            }
        }
        
        public static string GenerateBarcodeDialog_Title {
            get {
                return ResourceManager.GetString("GenerateBarcodeDialog_Title", resourceCulture);
            }
        }
        
        public static string Geofence {
            get {
                return ResourceManager.GetString("Geofence", resourceCulture);
            }
        }
        
        public static string Geofence_Error {
            get {
                return ResourceManager.GetString("Geofence_Error", resourceCulture);
            }
        }
        
        public static string Geofence_Exceed_Maximum_Count {
            get {
                return ResourceManager.GetString("Geofence_Exceed_Maximum_Count", resourceCulture);
            }
        }

        public static string GoToCallouts {
            get {
                return ResourceManager.GetString("GoToCallouts", resourceCulture);
            }
        }
        
        public static string GPSLocationUnavailableSearchTermsRequired {
            get {
                return ResourceManager.GetString("GPSLocationUnavailableSearchTermsRequired", resourceCulture);
            }
        }

        public static string GPSUnknown {
            get {
                return ResourceManager.GetString("GPSUnknown", resourceCulture);
            }
        }
        
        public static string GPSUnknownForRouteItem {
            get {
                return ResourceManager.GetString("GPSUnknownForRouteItem", resourceCulture);
            }
        }
        
        public static string Gross {
            get {
                return ResourceManager.GetString("Gross", resourceCulture);
            }
        }
        
        public static string GrossWeight {
            get {
                return ResourceManager.GetString("GrossWeight", resourceCulture);
            }
        }

        public static string HardwareIntegrationAcceptLiftsFromPreviousDayInMinutes {
            get {
                return ResourceManager.GetString("HardwareIntegrationAcceptLiftsFromPreviousDayInMinutes", resourceCulture);
            }
        }

        public static string HardwareIntegrationAcceptLiftsFromPreviousDayInMinutes_Description {
            get {
                return ResourceManager.GetString("HardwareIntegrationAcceptLiftsFromPreviousDayInMinutes_Description", resourceCulture);
            }
        }

        public static string HardwareIntegrationAutoAcceptTimeoutInSeconds {
            get {
                return ResourceManager.GetString("HardwareIntegrationAutoAcceptTimeoutInSeconds", resourceCulture);
            }
        }

        public static string HardwareIntegrationAutoAcceptTimeoutInSeconds_Description {
            get {
                return ResourceManager.GetString("HardwareIntegrationAutoAcceptTimeoutInSeconds_Description", resourceCulture);
            }
        }

        public static string HardwareIntegrationProcessingFrequencyInSeconds {
            get {
                return ResourceManager.GetString("HardwareIntegrationProcessingFrequencyInSeconds", resourceCulture);
            }
        }

        public static string HardwareIntegrationProcessingFrequencyInSeconds_Description {
            get {
                return ResourceManager.GetString("HardwareIntegrationProcessingFrequencyInSeconds_Description", resourceCulture);
            }
        }

        public static string HardwareIntegrationServerDomainName {
            get {
                return ResourceManager.GetString("HardwareIntegrationServerDomainName", resourceCulture);
            }
        }
        
        public static string HardwareIntegrationServerDomainName_Description {
            get {
                return ResourceManager.GetString("HardwareIntegrationServerDomainName_Description", resourceCulture);
            }
        }

        public static string HardwareIntegrationServerUserPassword {
            get {
                return ResourceManager.GetString("HardwareIntegrationServerUserPassword", resourceCulture);
            }
        }
        
        public static string HardwareIntegrationServerUserPassword_Description {
            get {
                return ResourceManager.GetString("HardwareIntegrationServerUserPassword_Description", resourceCulture);
            }
        }
        
        public static string HardwareServicesLocation {
            get {
                return ResourceManager.GetString("HardwareServicesLocation", resourceCulture);
            }
        }
        
        public static string HardwareServicesLocation_Description {
            get {
                return ResourceManager.GetString("HardwareServicesLocation_Description", resourceCulture);
            }
        }

        public static string HardwareSummaryViewer_CumulativeWeight {
            get {
                return ResourceManager.GetString("HardwareSummaryViewer_CumulativeWeight", resourceCulture);
            }
        }

        public static string HardwareSummaryViewer_Hardware {
            get {
                return ResourceManager.GetString("HardwareSummaryViewer_Hardware", resourceCulture);
            }
        }

        public static string HardwareSummaryViewer_MatchedLifts {
            get {
                return ResourceManager.GetString("HardwareSummaryViewer_MatchedLifts", resourceCulture);
            }
        }

        public static string HardwareSummaryViewer_SentLifts {
            get {
                return ResourceManager.GetString("HardwareSummaryViewer_SentLifts", resourceCulture);
            }
        }
        
        public static string HardwareSummaryViewer_StoplistVersion {
            get {
                return ResourceManager.GetString("HardwareSummaryViewer_StoplistVersion", resourceCulture);
            }
        }
        
        public static string HardwareSummaryViewer_StoplistVersion_NotSet {
            get {
                return ResourceManager.GetString("HardwareSummaryViewer_StoplistVersion_NotSet", resourceCulture);
            }
        }
        
        public static string HardwareSummaryViewer_Title {
            get {
                return ResourceManager.GetString("HardwareSummaryViewer_Title", resourceCulture);
            }
        }

        public static string HardwareSummaryViewer_UnMatchedLifts {
            get {
                return ResourceManager.GetString("HardwareSummaryViewer_UnMatchedLifts", resourceCulture);
            }
        }
        
        public static string HelperListView_LoggedUser {
            get {
                return ResourceManager.GetString("HelperListView_LoggedUser", resourceCulture);
            }
        }
        
        public static string HelperListView_Title {
            get {
                return ResourceManager.GetString("HelperListView_Title", resourceCulture);
            }
        }

        public static string HelperLogin {
            get {
                return ResourceManager.GetString("HelperLogin", resourceCulture);
            }
        }

        public static string HelperLogin_DriverOverview {
            get {
                return ResourceManager.GetString("HelperLogin_DriverOverview", resourceCulture);
            }
        }

        public static string HelperLogin_Header {
            get {
                return ResourceManager.GetString("HelperLogin_Header", resourceCulture);
            }
        }

        public static string HelperLogin_HelperOverview {
            get {
                return ResourceManager.GetString("HelperLogin_HelperOverview", resourceCulture);
            }
        }

        public static string HelperLogin_InvalidQR {
            get {
                return ResourceManager.GetString("HelperLogin_InvalidQR", resourceCulture);
            }
        }

        public static string HelperShowQRCOdeView_Description {
            get {
                return ResourceManager.GetString("HelperShowQRCOdeView_Description", resourceCulture);
            }
        }

        public static string HelperShowQRCOdeView_Helper {
            get {
                return ResourceManager.GetString("HelperShowQRCOdeView_Helper", resourceCulture);
            }
        }

        public static string HelperShowQRCOdeView_Title {
            get {
                return ResourceManager.GetString("HelperShowQRCOdeView_Title", resourceCulture);
            }
        }
        
        public static string High_Risk {
            get {
                return ResourceManager.GetString("High_Risk", resourceCulture);
            }
        }
        
        public static string Hours {
            get {
                return ResourceManager.GetString("Hours", resourceCulture);
            }
        }
        
        public static string HoursShort {
            get {
                return ResourceManager.GetString("HoursShort", resourceCulture);
            }
        }

        public static string IAgree {
            get {
                return ResourceManager.GetString("IAgree", resourceCulture);
            }
        }
        
        public static string Ignore {
            get {
                return ResourceManager.GetString("Ignore", resourceCulture);
            }
        }
        
        public static string ImageCaptureTimeout {
            get {
                return ResourceManager.GetString("ImageCaptureTimeout", resourceCulture);
            }
        }
        
        public static string ImageExceededLimit_ToastText {
            get {
                return ResourceManager.GetString("ImageExceededLimit_ToastText", resourceCulture);
            }
        }

        public static string ImageGallery_DoneButton {
            get {
                return ResourceManager.GetString("ImageGallery_DoneButton", resourceCulture);
            }
        }
        
        public static string ImageGallery_EmptyText {
            get {
                return ResourceManager.GetString("ImageGallery_EmptyText", resourceCulture);
            }
        }

        public static string ImageGallery_MandatoryMessage {
            get {
                return ResourceManager.GetString("ImageGallery_MandatoryMessage", resourceCulture);
            }
        }

        public static string ImageGallery_OpenGallery {
            get {
                return ResourceManager.GetString("ImageGallery_OpenGallery", resourceCulture);
            }
        }

        public static string ImageGallery_OpenGalleryMessage {
            get {
                return ResourceManager.GetString("ImageGallery_OpenGalleryMessage", resourceCulture);
            }
        }

        public static string ImageGallery_ReplaceMessage {
            get {
                return ResourceManager.GetString("ImageGallery_ReplaceMessage", resourceCulture);
            }
        }

        public static string ImageGallery_Title {
            get {
                return ResourceManager.GetString("ImageGallery_Title", resourceCulture);
            }  
        }
        
        public static string ImageGalleryProgress {
            get {
                return ResourceManager.GetString("ImageGalleryProgress", resourceCulture);
            }
        }
        
        public static string Images {
            get {
                return ResourceManager.GetString("Images", resourceCulture);
            }
        }

        public static string Inch {
            get {
                return ResourceManager.GetString("Inch", resourceCulture);
            }
        }

        public static string Inch_Code {
            get {
                return ResourceManager.GetString("Inch_Code", resourceCulture);
            }
        }
        
        public static string InitialisingCollectionScheduleHandler {
            get {
                return ResourceManager.GetString("InitialisingCollectionScheduleHandler", resourceCulture);
            }
        }
        
        public static string InitialisingContainerJobDetailHandler {
            get {
                return ResourceManager.GetString("InitialisingContainerJobDetailHandler", resourceCulture);
            }
        }
        
        public static string InitialisingContainerJobHandler {
            get {
                return ResourceManager.GetString("InitialisingContainerJobHandler", resourceCulture);
            }
        }
        
        public static string InitialisingContainerScheduleHandler {
            get {
                return ResourceManager.GetString("InitialisingContainerScheduleHandler", resourceCulture);
            }
        }
        
        public static string InitialisingContainerTypeAssociationHandler {
            get {
                return ResourceManager.GetString("InitialisingContainerTypeAssociationHandler", resourceCulture);
            }
        }
        
        public static string InitialisingContainerTypeHandler {
            get {
                return ResourceManager.GetString("InitialisingContainerTypeHandler", resourceCulture);
            }
        }
        
        public static string InitialisingCustomerServiceAgreementHandler {
            get {
                return ResourceManager.GetString("InitialisingCustomerServiceAgreementHandler", resourceCulture);
            }
        }
        
        public static string InitialisingCustomerSiteLocationHandler {
            get {
                return ResourceManager.GetString("InitialisingCustomerSiteLocationHandler", resourceCulture);
            }
        }
        
        public static string InitialisingCustomerSiteManifestMaterialProfileHandler {
            get {
                return ResourceManager.GetString("InitialisingCustomerSiteManifestMaterialProfileHandler", resourceCulture);
            }
        }
        
        public static string InitialisingCustomerSiteServiceAgreementHandler {
            get {
                return ResourceManager.GetString("InitialisingCustomerSiteServiceAgreementHandler", resourceCulture);
            }
        }
        
        public static string InitialisingDisposalSupplierSiteHandler {
            get {
                return ResourceManager.GetString("InitialisingDisposalSupplierSiteHandler", resourceCulture);
            }
        }
        
        public static string InitialisingDisposalTripHandler {
            get {
                return ResourceManager.GetString("InitialisingDisposalTripHandler", resourceCulture);
            }
        }
        
        public static string InitialisingEntityHandler {
            get {
                return ResourceManager.GetString("InitialisingEntityHandler", resourceCulture);
            }
        }
        
        public static string InitialisingEventHandler {
            get {
                return ResourceManager.GetString("InitialisingEventHandler", resourceCulture);
            }
        }
        
        public static string InitialisingHandheldDeviceNameFriendlyNameHandler {
            get {
                return ResourceManager.GetString("InitialisingHandheldDeviceNameFriendlyNameHandler", resourceCulture);
            }
        }
        
        public static string InitialisingJobHandler {
            get {
                return ResourceManager.GetString("InitialisingJobHandler", resourceCulture);
            }
        }
    }
}
