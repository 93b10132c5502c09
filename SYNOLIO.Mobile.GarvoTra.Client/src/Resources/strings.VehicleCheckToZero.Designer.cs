namespace SYNOLIO.Mobile.GarvoTra.Client.Resources {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    public partial class strings {
        
        public static string VehicleCheckView_EndRoute_End_Checkbox {
            get {
                return ResourceManager.GetString("VehicleCheckView_EndRoute_End_Checkbox", resourceCulture);
            }
        }
        
        public static string VehicleCheckView_EndRoute_End_Header {
            get {
                return ResourceManager.GetString("VehicleCheckView_EndRoute_End_Header", resourceCulture);
            }
        }
        
        public static string VehicleCheckView_EndRoute_Title {
            get {
                return ResourceManager.GetString("VehicleCheckView_EndRoute_Title", resourceCulture);
            }
        }
        
        public static string VehicleCheckView_EndShift_End {
            get {
                return ResourceManager.GetString("VehicleCheckView_EndShift_End", resourceCulture);
            }
        }
        
        public static string VehicleCheckView_EndShift_End_Checkbox {
            get {
                return ResourceManager.GetString("VehicleCheckView_EndShift_End_Checkbox", resourceCulture);
            }
        }
        
        public static string VehicleCheckView_EndShift_End_Header {
            get {
                return ResourceManager.GetString("VehicleCheckView_EndShift_End_Header", resourceCulture);
            }
        }
        
        public static string VehicleCheckView_EndShift_Title {
            get {
                return ResourceManager.GetString("VehicleCheckView_EndShift_Title", resourceCulture);
            }
        }
        
        public static string VehicleCheckView_EndShift_Total {
            get {
                return ResourceManager.GetString("VehicleCheckView_EndShift_Total", resourceCulture);
            }
        }
        
        public static string VehicleCheckView_General_Mileage {
            get {
                return ResourceManager.GetString("VehicleCheckView_General_Mileage", resourceCulture);
            }
        }
        
        public static string VehicleCheckView_General_Notes {
            get {
                return ResourceManager.GetString("VehicleCheckView_General_Notes", resourceCulture);
            }
        }
        
        public static string VehicleCheckView_General_TicketNumber {
            get {
                return ResourceManager.GetString("VehicleCheckView_General_TicketNumber", resourceCulture);
            }
        }
        
        public static string VehicleCheckView_General_Title {
            get {
                return ResourceManager.GetString("VehicleCheckView_General_Title", resourceCulture);
            }
        }
        
        public static string VehicleCheckView_Images_TakePhoto {
            get {
                return ResourceManager.GetString("VehicleCheckView_Images_TakePhoto", resourceCulture);
            }
        }
        
        public static string VehicleCheckView_SafetyChecks_MandatoryCheck {
            get {
                return ResourceManager.GetString("VehicleCheckView_SafetyChecks_MandatoryCheck", resourceCulture);
            }
        }
        
        public static string VehicleCheckView_SafetyChecks_Required {
            get {
                return ResourceManager.GetString("VehicleCheckView_SafetyChecks_Required", resourceCulture);
            }
        }
        
        public static string VehicleCheckView_SafetyChecks_Title {
            get {
                return ResourceManager.GetString("VehicleCheckView_SafetyChecks_Title", resourceCulture);
            }
        }
        
        public static string VehicleCheckView_Signature_Capture {
            get {
                return ResourceManager.GetString("VehicleCheckView_Signature_Capture", resourceCulture);
            }
        }
        
        public static string VehicleCheckView_Signature_None {
            get {
                return ResourceManager.GetString("VehicleCheckView_Signature_None", resourceCulture);
            }
        }
        
        public static string VehicleCheckView_Signature_Title {
            get {
                return ResourceManager.GetString("VehicleCheckView_Signature_Title", resourceCulture);
            }
        }
        
        public static string VehicleCheckView_StartRoute_Start_Checkbox {
            get {
                return ResourceManager.GetString("VehicleCheckView_StartRoute_Start_Checkbox", resourceCulture);
            }
        }
        
        public static string VehicleCheckView_StartRoute_Start_Header {
            get {
                return ResourceManager.GetString("VehicleCheckView_StartRoute_Start_Header", resourceCulture);
            }
        }
        
        public static string VehicleCheckView_StartRoute_Title {
            get {
                return ResourceManager.GetString("VehicleCheckView_StartRoute_Title", resourceCulture);
            }
        }
        
        public static string VehicleCheckView_StartShift_Start {
            get {
                return ResourceManager.GetString("VehicleCheckView_StartShift_Start", resourceCulture);
            }
        }
        
        public static string VehicleCheckView_StartShift_Start_Checkbox {
            get {
                return ResourceManager.GetString("VehicleCheckView_StartShift_Start_Checkbox", resourceCulture);
            }
        }
        
        public static string VehicleCheckView_StartShift_Start_Header {
            get {
                return ResourceManager.GetString("VehicleCheckView_StartShift_Start_Header", resourceCulture);
            }
        }
        
        public static string VehicleCheckView_StartShift_Title {
            get {
                return ResourceManager.GetString("VehicleCheckView_StartShift_Title", resourceCulture);
            }
        }
        
        public static string VehicleCheckViewerView_ActionButton_History {
            get {
                return ResourceManager.GetString("VehicleCheckViewerView_ActionButton_History", resourceCulture);
            }
        }
        
        public static string VehicleCheckViewerView_CheckOverviewTitle {
            get {
                return ResourceManager.GetString("VehicleCheckViewerView_CheckOverviewTitle", resourceCulture);
            }
        }
        
        public static string VehicleCheckViewerView_CheckOwner {
            get {
                return ResourceManager.GetString("VehicleCheckViewerView_CheckOwner", resourceCulture);
            }
        }
        
        public static string VehicleCheckViewerView_CheckOwnerRoute {
            get {
                return ResourceManager.GetString("VehicleCheckViewerView_CheckOwnerRoute", resourceCulture);
            }
        }
        
        public static string VehicleCheckViewerView_CheckOwnerSchedule {
            get {
                return ResourceManager.GetString("VehicleCheckViewerView_CheckOwnerSchedule", resourceCulture);
            }
        }
        
        public static string VehicleCheckViewerView_CheckOwnerUnknown {
            get {
                return ResourceManager.GetString("VehicleCheckViewerView_CheckOwnerUnknown", resourceCulture);
            }
        }
        
        public static string VehicleCheckViewerView_ChecksPerformedFlag {
            get {
                return ResourceManager.GetString("VehicleCheckViewerView_ChecksPerformedFlag", resourceCulture);
            }
        }
        
        public static string VehicleCheckViewerView_ChecksTitle {
            get {
                return ResourceManager.GetString("VehicleCheckViewerView_ChecksTitle", resourceCulture);
            }
        }
        
        public static string VehicleCheckViewerView_CheckType_End {
            get {
                return ResourceManager.GetString("VehicleCheckViewerView_CheckType_End", resourceCulture);
            }
        }
        
        public static string VehicleCheckViewerView_CheckType_End_Route {
            get {
                return ResourceManager.GetString("VehicleCheckViewerView_CheckType_End_Route", resourceCulture);
            }
        }
        
        public static string VehicleCheckViewerView_CheckType_End_Schedule {
            get {
                return ResourceManager.GetString("VehicleCheckViewerView_CheckType_End_Schedule", resourceCulture);
            }
        }
        
        public static string VehicleCheckViewerView_CheckType_End_Unknown {
            get {
                return ResourceManager.GetString("VehicleCheckViewerView_CheckType_End_Unknown", resourceCulture);
            }
        }
        
        public static string VehicleCheckViewerView_CheckType_Start {
            get {
                return ResourceManager.GetString("VehicleCheckViewerView_CheckType_Start", resourceCulture);
            }
        }
        
        public static string VehicleCheckViewerView_CheckType_Start_Route {
            get {
                return ResourceManager.GetString("VehicleCheckViewerView_CheckType_Start_Route", resourceCulture);
            }
        }
        
        public static string VehicleCheckViewerView_CheckType_Start_Schedule {
            get {
                return ResourceManager.GetString("VehicleCheckViewerView_CheckType_Start_Schedule", resourceCulture);
            }
        }
        
        public static string VehicleCheckViewerView_CheckType_Start_Unknown {
            get {
                return ResourceManager.GetString("VehicleCheckViewerView_CheckType_Start_Unknown", resourceCulture);
            }
        }
        
        public static string VehicleCheckViewerView_CheckType_Unknown {
            get {
                return ResourceManager.GetString("VehicleCheckViewerView_CheckType_Unknown", resourceCulture);
            }
        }
        
        public static string VehicleCheckViewerView_CrewCount {
            get {
                return ResourceManager.GetString("VehicleCheckViewerView_CrewCount", resourceCulture);
            }
        }
        
        public static string VehicleCheckViewerView_CrewTitle {
            get {
                return ResourceManager.GetString("VehicleCheckViewerView_CrewTitle", resourceCulture);
            }
        }
        
        public static string VehicleCheckViewerView_GeneralTitle {
            get {
                return ResourceManager.GetString("VehicleCheckViewerView_GeneralTitle", resourceCulture);
            }
        }
        
        public static string VehicleCheckViewerView_Mileage {
            get {
                return ResourceManager.GetString("VehicleCheckViewerView_Mileage", resourceCulture);
            }
        }
        
        public static string VehicleCheckViewerView_Notes {
            get {
                return ResourceManager.GetString("VehicleCheckViewerView_Notes", resourceCulture);
            }
        }
        
        public static string VehicleCheckViewerView_OwnerId {
            get {
                return ResourceManager.GetString("VehicleCheckViewerView_OwnerId", resourceCulture);
            }
        }
        
        public static string VehicleCheckViewerView_Photos_None {
            get {
                return ResourceManager.GetString("VehicleCheckViewerView_Photos_None", resourceCulture);
            }
        }
        
        public static string VehicleCheckViewerView_PhotosTitle {
            get {
                return ResourceManager.GetString("VehicleCheckViewerView_PhotosTitle", resourceCulture);
            }
        }
        
        public static string VehicleCheckViewerView_Signature {
            get {
                return ResourceManager.GetString("VehicleCheckViewerView_Signature", resourceCulture);
            }
        }
        
        public static string VehicleCheckViewerView_TicketNo {
            get {
                return ResourceManager.GetString("VehicleCheckViewerView_TicketNo", resourceCulture);
            }
        }
        
        public static string VehicleCheckViewerView_Timestamp {
            get {
                return ResourceManager.GetString("VehicleCheckViewerView_Timestamp", resourceCulture);
            }
        }
        
        public static string VehicleCheckViewerView_Title {
            get {
                return ResourceManager.GetString("VehicleCheckViewerView_Title", resourceCulture);
            }
        }
        
        public static string VehicleCheckViewerView_Type {
            get {
                return ResourceManager.GetString("VehicleCheckViewerView_Type", resourceCulture);
            }
        }
        
        public static string VehicleCheckViewerView_Vehicle {
            get {
                return ResourceManager.GetString("VehicleCheckViewerView_Vehicle", resourceCulture);
            }
        }
        
        public static string VehicleIdleDistanceInMetres {
            get {
                return ResourceManager.GetString("VehicleIdleDistanceInMetres", resourceCulture);
            }
        }
        
        public static string VehicleIdleDistanceInMetres_Description {
            get {
                return ResourceManager.GetString("VehicleIdleDistanceInMetres_Description", resourceCulture);
            }
        }
        
        public static string VehicleIdleEventRaised {
            get {
                return ResourceManager.GetString("VehicleIdleEventRaised", resourceCulture);
            }
        }
        
        public static string VehicleSelector {
            get {
                return ResourceManager.GetString("VehicleSelector", resourceCulture);
            }
        }
        
        public static string VehicleSelector_Button_Ok {
            get {
                return ResourceManager.GetString("VehicleSelector_Button_Ok", resourceCulture);
            }
        }
        
        public static string VehicleSelector_Fixed_Mount_Info {
            get {
                return ResourceManager.GetString("VehicleSelector_Fixed_Mount_Info", resourceCulture);
            }
        }
        
        public static string VehicleSelector_Spinner_EmptySelection {
            get {
                return ResourceManager.GetString("VehicleSelector_Spinner_EmptySelection", resourceCulture);
            }
        }
        
        public static string VehicleSelector_TextView_SelectVehicle {
            get {
                return ResourceManager.GetString("VehicleSelector_TextView_SelectVehicle", resourceCulture);
            }
        }
        
        public static string VehicleSelector_Title {
            get {
                return ResourceManager.GetString("VehicleSelector_Title", resourceCulture);
            }
        }
        
        public static string VisitPhotoLimitPerQuantity {
            get {
                return ResourceManager.GetString("VisitPhotoLimitPerQuantity", resourceCulture);
            }
        }
        
        public static string VisitPhotoLimitPerQuantity_Description {
            get {
                return ResourceManager.GetString("VisitPhotoLimitPerQuantity_Description", resourceCulture);
            }
        }
        
        public static string Volume {
            get {
                return ResourceManager.GetString("Volume", resourceCulture);
            }
        }
        
        public static string Warning {
            get {
                return ResourceManager.GetString("Warning", resourceCulture);
            }
        }
        
        public static string WarningMessage {
            get {
                return ResourceManager.GetString("WarningMessage", resourceCulture);
            }
        }
        
        public static string WarningMessageActiveRoute {
            get {
                return ResourceManager.GetString("WarningMessageActiveRoute", resourceCulture);
            }
        }
        
        public static string WarningMessageTitle {
            get {
                return ResourceManager.GetString("WarningMessageTitle", resourceCulture);
            }
        }
        
        public static string WarnMaxQuantityGpsMatch {
            get {
                return ResourceManager.GetString("WarnMaxQuantityGpsMatch", resourceCulture);
            }
        }
        
        public static string WarnMaxQuantityGpsMatch_Description {
            get {
                return ResourceManager.GetString("WarnMaxQuantityGpsMatch_Description", resourceCulture);
            }
        }
        
        public static string WarnMaxQuantityGpsMatchError {
            get {
                return ResourceManager.GetString("WarnMaxQuantityGpsMatchError", resourceCulture);
            }
        }
        
        public static string WastePermitNo {
            get {
                return ResourceManager.GetString("WastePermitNo", resourceCulture);
            }
        }
        
        public static string WasteTransfer_Signature_NoSignatureLabel {
            get {
                return ResourceManager.GetString("WasteTransfer_Signature_NoSignatureLabel", resourceCulture);
            }
        }
        
        public static string WasteTransferDocument {
            get {
                return ResourceManager.GetString("WasteTransferDocument", resourceCulture);
            }
        }
        
        public static string WasteTransferNoteNotAvailable {
            get {
                return ResourceManager.GetString("WasteTransferNoteNotAvailable", resourceCulture);
            }
        }
        
        public static string WasteTransferPrintedNameRequired {
            get {
                return ResourceManager.GetString("WasteTransferPrintedNameRequired", resourceCulture);
            }
        }
        
        public static string WasteTransferSignatureAreaOfOrigin {
            get {
                return ResourceManager.GetString("WasteTransferSignatureAreaOfOrigin", resourceCulture);
            }
        }
        
        public static string WasteTransferSignatureCarrier {
            get {
                return ResourceManager.GetString("WasteTransferSignatureCarrier", resourceCulture);
            }
        }
        
        public static string WasteTransferSignatureCarrierPermit {
            get {
                return ResourceManager.GetString("WasteTransferSignatureCarrierPermit", resourceCulture);
            }
        }
        
        public static string WasteTransferSignatureContainer {
            get {
                return ResourceManager.GetString("WasteTransferSignatureContainer", resourceCulture);
            }
        }
        
        public static string WasteTransferSignatureCustomer {
            get {
                return ResourceManager.GetString("WasteTransferSignatureCustomer", resourceCulture);
            }
        }
        
        public static string WasteTransferSignatureDisposalSite {
            get {
                return ResourceManager.GetString("WasteTransferSignatureDisposalSite", resourceCulture);
            }
        }
        
        public static string WasteTransferSignatureDisposalSiteAddress {
            get {
                return ResourceManager.GetString("WasteTransferSignatureDisposalSiteAddress", resourceCulture);
            }
        }
        
        public static string WasteTransferSignatureEWCCode {
            get {
                return ResourceManager.GetString("WasteTransferSignatureEWCCode", resourceCulture);
            }
        }
        
        public static string WasteTransferSignatureJobTicket {
            get {
                return ResourceManager.GetString("WasteTransferSignatureJobTicket", resourceCulture);
            }
        }
        
        public static string WasteTransferSignatureJobType {
            get {
                return ResourceManager.GetString("WasteTransferSignatureJobType", resourceCulture);
            }
        }
        
        public static string WasteTransferSignatureLocalAuthority {
            get {
                return ResourceManager.GetString("WasteTransferSignatureLocalAuthority", resourceCulture);
            }
        }
        
        public static string WasteTransferSignatureMaterial {
            get {
                return ResourceManager.GetString("WasteTransferSignatureMaterial", resourceCulture);
            }
        }
        
        public static string WasteTransferSignatureRequired {
            get {
                return ResourceManager.GetString("WasteTransferSignatureRequired", resourceCulture);
            }
        }
        
        public static string WasteTransferSignatureSICCode {
            get {
                return ResourceManager.GetString("WasteTransferSignatureSICCode", resourceCulture);
            }
        }
        
        public static string WasteTransferSignatureSICCodeDescription {
            get {
                return ResourceManager.GetString("WasteTransferSignatureSICCodeDescription", resourceCulture);
            }
        }
        
        public static string WasteTransferSignatureSiteAddress {
            get {
                return ResourceManager.GetString("WasteTransferSignatureSiteAddress", resourceCulture);
            }
        }
        
        public static string WasteTransferSignatureSitePermit {
            get {
                return ResourceManager.GetString("WasteTransferSignatureSitePermit", resourceCulture);
            }
        }
        
        public static string WasteTransferSignatureTitle {
            get {
                return ResourceManager.GetString("WasteTransferSignatureTitle", resourceCulture);
            }
        }
        
        public static string WasteTransferTermsAgreementRequired {
            get {
                return ResourceManager.GetString("WasteTransferTermsAgreementRequired", resourceCulture);
            }
        }
        
        public static string WasteTransferTermsPrintedFullName {
            get {
                return ResourceManager.GetString("WasteTransferTermsPrintedFullName", resourceCulture);
            }
        }
        
        public static string Weight {
            get {
                return ResourceManager.GetString("Weight", resourceCulture);
            }
        }
        
        public static string WithNotes {
            get {
                return ResourceManager.GetString("WithNotes", resourceCulture);
            }
        }
        
        public static string WithoutNotes {
            get {
                return ResourceManager.GetString("WithoutNotes", resourceCulture);
            }
        }
        
        public static string WorkingAtDisposal {
            get {
                return ResourceManager.GetString("WorkingAtDisposal", resourceCulture);
            }
        }
        
        public static string WorkingAtDisposalQuestion {
            get {
                return ResourceManager.GetString("WorkingAtDisposalQuestion", resourceCulture);
            }
        }
        
        public static string WorkItem_RouteVisitSecondsUntilSentExpired {
            get {
                return ResourceManager.GetString("WorkItem_RouteVisitSecondsUntilSentExpired", resourceCulture);
            }
        }
        
        public static string WorkItem_SecondsUntilSent {
            get {
                return ResourceManager.GetString("WorkItem_SecondsUntilSent", resourceCulture);
            }
        }
        
        public static string WorkItemContainerSelectionView_ActionButton_About {
            get {
                return ResourceManager.GetString("WorkItemContainerSelectionView_ActionButton_About", resourceCulture);
            }
        }
        
        public static string WorkItemContainerSelectionView_ActionButton_CustomerSiteAndAudit {
            get {
                return ResourceManager.GetString("WorkItemContainerSelectionView_ActionButton_CustomerSiteAndAudit", resourceCulture);
            }
        }
        
        public static string WorkItemContainerSelectionView_ActionButton_Diagnostics {
            get {
                return ResourceManager.GetString("WorkItemContainerSelectionView_ActionButton_Diagnostics", resourceCulture);
            }
        }
        
        public static string WorkItemContainerSelectionView_ActionButton_ShowDialog {
            get {
                return ResourceManager.GetString("WorkItemContainerSelectionView_ActionButton_ShowDialog", resourceCulture);
            }
        }
        
        public static string WorkItemContainerSelectionView_ActionButton_SystemDiagnostics {
            get {
                return ResourceManager.GetString("WorkItemContainerSelectionView_ActionButton_SystemDiagnostics", resourceCulture);
            }
        }
        
        public static string WorkItemContainerSelectionView_ActionButton_VehicleCheckViewer {
            get {
                return ResourceManager.GetString("WorkItemContainerSelectionView_ActionButton_VehicleCheckViewer", resourceCulture);
            }
        }
        
        public static string WorkItemContainerSelectionView_Button_Exit {
            get {
                return ResourceManager.GetString("WorkItemContainerSelectionView_Button_Exit", resourceCulture);
            }
        }
        
        public static string WorkItemContainerSelectionView_Button_ForceSync {
            get {
                return ResourceManager.GetString("WorkItemContainerSelectionView_Button_ForceSync", resourceCulture);
            }
        }
        
        public static string WorkItemContainerSelectionView_Button_Logout {
            get {
                return ResourceManager.GetString("WorkItemContainerSelectionView_Button_Logout", resourceCulture);
            }
        }
        
        public static string WorkItemContainerSelectionView_Routes_TextView_NoRoutes {
            get {
                return ResourceManager.GetString("WorkItemContainerSelectionView_Routes_TextView_NoRoutes", resourceCulture);
            }
        }
        
        public static string WorkItemContainerSelectionView_Tab_Routes {
            get {
                return ResourceManager.GetString("WorkItemContainerSelectionView_Tab_Routes", resourceCulture);
            }
        }
        
        public static string WorkItemContainerSelectionView_Tab_RoutesWithCount {
            get {
                return ResourceManager.GetString("WorkItemContainerSelectionView_Tab_RoutesWithCount", resourceCulture);
            }
        }
        
        public static string WorkItemContainerSelectionView_Tab_Schedules {
            get {
                return ResourceManager.GetString("WorkItemContainerSelectionView_Tab_Schedules", resourceCulture);
            }
        }
        
        public static string WorkItemContainerSelectionView_Tab_SchedulesWithCount {
            get {
                return ResourceManager.GetString("WorkItemContainerSelectionView_Tab_SchedulesWithCount", resourceCulture);
            }
        }
        
        public static string WorkItemContainerSelectionView_Title {
            get {
                return ResourceManager.GetString("WorkItemContainerSelectionView_Title", resourceCulture);
            }
        }
        
        public static string WorkItemContainerSelectionView_Today {
            get {
                return ResourceManager.GetString("WorkItemContainerSelectionView_Today", resourceCulture);
            }
        }
        
        public static string WorkItemContainerSelectionView_Tomorrow {
            get {
                return ResourceManager.GetString("WorkItemContainerSelectionView_Tomorrow", resourceCulture);
            }
        }
        
        public static string WorkItemContainerSelectionView_Yesterday {
            get {
                return ResourceManager.GetString("WorkItemContainerSelectionView_Yesterday", resourceCulture);
            }
        }
        
        public static string WorkItemHistory_Header_ActionedItems {
            get {
                return ResourceManager.GetString("WorkItemHistory_Header_ActionedItems", resourceCulture);
            }
        }
        
        public static string WorkItemHistory_Header_Address {
            get {
                return ResourceManager.GetString("WorkItemHistory_Header_Address", resourceCulture);
            }
        }
        
        public static string WorkItemHistory_Header_Customer {
            get {
                return ResourceManager.GetString("WorkItemHistory_Header_Customer", resourceCulture);
            }
        }
        
        public static string WorkItemHistory_Header_LinkedPhotos {
            get {
                return ResourceManager.GetString("WorkItemHistory_Header_LinkedPhotos", resourceCulture);
            }
        }
        
        public static string WorkItemHistory_Header_Status {
            get {
                return ResourceManager.GetString("WorkItemHistory_Header_Status", resourceCulture);
            }
        }
        
        public static string WorkItemHistory_Header_Timestamp {
            get {
                return ResourceManager.GetString("WorkItemHistory_Header_Timestamp", resourceCulture);
            }
        }
        
        public static object WorkItemHistory_Header_Type {
            get {
                return ResourceManager.GetObject("WorkItemHistory_Header_Type", resourceCulture);
            }
        }
        
        public static string WorkItemHistory_Header_WorkItemNo {
            get {
                return ResourceManager.GetString("WorkItemHistory_Header_WorkItemNo", resourceCulture);
            }
        }
        
        public static string WorkItemHistory_Status_Complete {
            get {
                return ResourceManager.GetString("WorkItemHistory_Status_Complete", resourceCulture);
            }
        }
        
        public static string WorkItemHistory_Status_Rejected {
            get {
                return ResourceManager.GetString("WorkItemHistory_Status_Rejected", resourceCulture);
            }
        }
        
        public static string WorkItemHistory_Title {
            get {
                return ResourceManager.GetString("WorkItemHistory_Title", resourceCulture);
            }
        }
        
        public static string WorkStartedOnSite {
            get {
                return ResourceManager.GetString("WorkStartedOnSite", resourceCulture);
            }
        }
        
        public static string WorkStartedOnSiteQuestion {
            get {
                return ResourceManager.GetString("WorkStartedOnSiteQuestion", resourceCulture);
            }
        }
        
        public static string WorkStoppedOnSite {
            get {
                return ResourceManager.GetString("WorkStoppedOnSite", resourceCulture);
            }
        }
        
        public static string WouldYouLikeToAcceptAllCallouts {
            get {
                return ResourceManager.GetString("WouldYouLikeToAcceptAllCallouts", resourceCulture);
            }
        }
        
        public static string Yard {
            get {
                return ResourceManager.GetString("Yard", resourceCulture);
            }
        }
        
        public static string Yes {
            get {
                return ResourceManager.GetString("Yes", resourceCulture);
            }
        }
        
        public static string ZeroWeightCountLiftsEventRaised {
            get {
                return ResourceManager.GetString("ZeroWeightCountLiftsEventRaised", resourceCulture);
            }
        }
    }
}
