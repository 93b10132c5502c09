namespace SYNOLIO.Mobile.GarvoTra.Client.Resources {
    public partial class strings {
        
        public static string MiscellaneousEventView_ActionButton_Cancel {
            get {
                return ResourceManager.GetString("MiscellaneousEventView_ActionButton_Cancel", resourceCulture);
            }
        }
        
        public static string MiscellaneousEventView_ActionButton_Save {
            get {
                return ResourceManager.GetString("MiscellaneousEventView_ActionButton_Save", resourceCulture);
            }
        }

        public static string MiscellaneousEventView_DescriptionHeader {
            get {
                return ResourceManager.GetString("MiscellaneousEventView_DescriptionHeader", resourceCulture);
            }
        }
        
        public static string MiscellaneousEventView_Dialog_SaveChanges {
            get {
                return ResourceManager.GetString("MiscellaneousEventView_Dialog_SaveChanges", resourceCulture);
            }
        }
        
        public static string MiscellaneousEventView_Dialog_SaveChangesTitle {
            get {
                return ResourceManager.GetString("MiscellaneousEventView_Dialog_SaveChangesTitle", resourceCulture);
            }
        }
        
        public static string MiscellaneousEventView_EndHeader {
            get {
                return ResourceManager.GetString("MiscellaneousEventView_EndHeader", resourceCulture);
            }
        }
        
        public static string MiscellaneousEventView_ReasonHeader {
            get {
                return ResourceManager.GetString("MiscellaneousEventView_ReasonHeader", resourceCulture);
            }
        }
        
        public static string MiscellaneousEventView_Spinner_EmptySelection {
            get {
                return ResourceManager.GetString("MiscellaneousEventView_Spinner_EmptySelection", resourceCulture);
            }
        }
        
        public static string MiscellaneousEventView_StartHeader {
            get {
                return ResourceManager.GetString("MiscellaneousEventView_StartHeader", resourceCulture);
            }
        }
        
        public static string MiscellaneousEventView_Title {
            get {
                return ResourceManager.GetString("MiscellaneousEventView_Title", resourceCulture);
            }
        }
        
        public static string MiscEventDefaultTimeSpan {
            get {
                return ResourceManager.GetString("MiscEventDefaultTimeSpan", resourceCulture);
            }
        }
        
        public static string MiscEventDefaultTimeSpan_Description {
            get {
                return ResourceManager.GetString("MiscEventDefaultTimeSpan_Description", resourceCulture);
            }
        }
        
        public static string Missing {
            get {
                return ResourceManager.GetString("Missing", resourceCulture);
            }
        }
        
        public static string MissingValueFor {
            get {
                return ResourceManager.GetString("MissingValueFor", resourceCulture);
            }
        }
        
        public static string MoveDown {
            get {
                return ResourceManager.GetString("MoveDown", resourceCulture);
            }
        }
        
        public static string MoveUp {
            get {
                return ResourceManager.GetString("MoveUp", resourceCulture);
            }
        }
        
        public static string Name {
            get {
                return ResourceManager.GetString("Name", resourceCulture);
            }
        }
        
        public static string NavigateToLocation_FindOnMap {
            get {
                return ResourceManager.GetString("NavigateToLocation_FindOnMap", resourceCulture);
            }
        }
        
        public static string NavigateToLocation_Navigate {
            get {
                return ResourceManager.GetString("NavigateToLocation_Navigate", resourceCulture);
            }
        }
        
        public static string NavigateToLocation_Title {
            get {
                return ResourceManager.GetString("NavigateToLocation_Title", resourceCulture);
            }
        }
        
        public static string NavigateToLocation_TurnByTurn {
            get {
                return ResourceManager.GetString("NavigateToLocation_TurnByTurn", resourceCulture);
            }
        }
        
        public static string Navigation {
            get {
                return ResourceManager.GetString("Navigation", resourceCulture);
            }
        }
        
        public static string Nested {
            get {
                return ResourceManager.GetString("Nested", resourceCulture);
            }
        }
        
        public static string Net {
            get {
                return ResourceManager.GetString("Net", resourceCulture);
            }
        }
        
        public static string NetWeight {
            get {
                return ResourceManager.GetString("NetWeight", resourceCulture);
            }
        }
        
        public static string NewOrderEnabled {
            get {
                return ResourceManager.GetString("NewOrderEnabled", resourceCulture);
            }
        }
        
        public static string NewOrderEnabled_Description {
            get {
                return ResourceManager.GetString("NewOrderEnabled_Description", resourceCulture);
            }
        }
        
        public static string NewOrderSubmitted {
            get {
                return ResourceManager.GetString("NewOrderSubmitted", resourceCulture);
            }
        }
        
        public static string Next {
            get {
                return ResourceManager.GetString("Next", resourceCulture);
            }
        }
        
        public static string NightModeEnd {
            get {
                return ResourceManager.GetString("NightModeEnd", resourceCulture);
            }
        }
        
        public static string NightModeEnd_Description {
            get {
                return ResourceManager.GetString("NightModeEnd_Description", resourceCulture);
            }
        }
        
        public static string NightModeStart {
            get {
                return ResourceManager.GetString("NightModeStart", resourceCulture);
            }
        }
        
        public static string NightModeStart_Description {
            get {
                return ResourceManager.GetString("NightModeStart_Description", resourceCulture);
            }
        }
        
        public static string No {
            get {
                return ResourceManager.GetString("No", resourceCulture);
            }
        }
        
        public static string No_Survey_Attached {
            get {
                return ResourceManager.GetString("No_Survey_Attached", resourceCulture);
            }
        }
        
        public static string NoBuyJobCompletedError {
            get {
                return ResourceManager.GetString("NoBuyJobCompletedError", resourceCulture);
            }
        }
        
        public static string NoCalloutRejectionReasons_Text {
            get {
                return ResourceManager.GetString("NoCalloutRejectionReasons_Text", resourceCulture);
            }
        }
        
        public static string NoCalloutRejectionReasons_Title {
            get {
                return ResourceManager.GetString("NoCalloutRejectionReasons_Title", resourceCulture);
            }
        }
        
        public static string NoChargeSelected {
            get {
                return ResourceManager.GetString("NoChargeSelected", resourceCulture);
            }
        }
        
        public static string NoContainerTypeAssociationsAvailable {
            get {
                return ResourceManager.GetString("NoContainerTypeAssociationsAvailable", resourceCulture);
            }
        }
        
        public static string NoContainerTypeAssociationsAvailableForParentContainerOfType {
            get {
                return ResourceManager.GetString("NoContainerTypeAssociationsAvailableForParentContainerOfType", resourceCulture);
            }
        }
        
        public static string NoContainerTypesAvailable {
            get {
                return ResourceManager.GetString("NoContainerTypesAvailable", resourceCulture);
            }
        }
        
        public static string NoContainerTypesAvailableAssociatedWithParentContainerType {
            get {
                return ResourceManager.GetString("NoContainerTypesAvailableAssociatedWithParentContainerType", resourceCulture);
            }
        }
        
        public static string NoInternetMessage {
            get {
                return ResourceManager.GetString("NoInternetMessage", resourceCulture);
            }
        }
        
        public static string NoJobsAllocated {
            get {
                return ResourceManager.GetString("NoJobsAllocated", resourceCulture);
            }
        }
        
        public static string NoJobsRemainingOnSchedule {
            get {
                return ResourceManager.GetString("NoJobsRemainingOnSchedule", resourceCulture);
            }
        }
        
        public static string NoLiftsToDisplay {
            get {
                return ResourceManager.GetString("NoLiftsToDisplay", resourceCulture);
            }
        }
        
        public static string NoManualLift {
            get {
                return ResourceManager.GetString("NoManualLift", resourceCulture);
            }
        }
        
        public static string NoManualLift_Description {
            get {
                return ResourceManager.GetString("NoManualLift_Description", resourceCulture);
            }
        }
        
        public static string NoMatchedLiftEventRaised {
            get {
                return ResourceManager.GetString("NoMatchedLiftEventRaised", resourceCulture);
            }
        }
        
        public static string NoNextLiftEvent {
            get {
                return ResourceManager.GetString("NoNextLiftEvent", resourceCulture);
            }
        }
        
        public static string NoPartSelected {
            get {
                return ResourceManager.GetString("NoPartSelected", resourceCulture);
            }
        }
        
        public static string NoRFIDLiftsEventRaised {
            get {
                return ResourceManager.GetString("NoRFIDLiftsEventRaised", resourceCulture);
            }
        }
        
        public static string NoRouteOrVisit {
            get {
                return ResourceManager.GetString("NoRouteOrVisit", resourceCulture);
            }
        }
        
        public static string NoRouteVisitRejectionReasons_Text {
            get {
                return ResourceManager.GetString("NoRouteVisitRejectionReasons_Text", resourceCulture);
            }
        }
        
        public static string NoRouteVisitRejectionReasons_Title {
            get {
                return ResourceManager.GetString("NoRouteVisitRejectionReasons_Title", resourceCulture);
            }
        }
        
        public static string NoSignatureReason {
            get {
                return ResourceManager.GetString("NoSignatureReason", resourceCulture);
            }
        }
        
        public static string NoSiteOrMaterial {
            get {
                return ResourceManager.GetString("NoSiteOrMaterial", resourceCulture);
            }
        }
        
        public static string NotCollectedError {
            get {
                return ResourceManager.GetString("NotCollectedError", resourceCulture);
            }
        }
        
        public static string Notes {
            get {
                return ResourceManager.GetString("Notes", resourceCulture);
            }
        }
        
        public static string NotFound {
            get {
                return ResourceManager.GetString("NotFound", resourceCulture);
            }
        }
        
        public static string NoTicketOrSiteProvided {
            get {
                return ResourceManager.GetString("NoTicketOrSiteProvided", resourceCulture);
            }
        }
        
        public static string NoTimeRecorded_Text {
            get {
                return ResourceManager.GetString("NoTimeRecorded_Text", resourceCulture);
            }
        }
        
        public static string NoTimeRecorded_Title {
            get {
                return ResourceManager.GetString("NoTimeRecorded_Title", resourceCulture);
            }
        }
        
        public static string NotSpecified {
            get {
                return ResourceManager.GetString("NotSpecified", resourceCulture);
            }
        }
        
        public static string NoValueError {
            get {
                return ResourceManager.GetString("NoValueError", resourceCulture);
            }
        }
        
        public static string NoVehicleCheckFound {
            get {
                return ResourceManager.GetString("NoVehicleCheckFound", resourceCulture);
            }
        }
        
        public static string NoWorkItemHistoryToDisplay {
            get {
                return ResourceManager.GetString("NoWorkItemHistoryToDisplay", resourceCulture);
            }
        }
        
        public static string NumberOfJobsSubmittedForSite {
            get {
                return ResourceManager.GetString("NumberOfJobsSubmittedForSite", resourceCulture);
            }
        }
        
        public static string NumberQuantities {
            get {
                return ResourceManager.GetString("NumberQuantities", resourceCulture);
            }
        }
        
        public static string Odometer {
            get {
                return ResourceManager.GetString("Odometer", resourceCulture);
            }
        }
        
        public static string OdometerDialogError {
            get {
                return ResourceManager.GetString("OdometerDialogError", resourceCulture);
            }
        }
        
        public static string OdometerDialogUpdateRequired {
            get {
                return ResourceManager.GetString("OdometerDialogUpdateRequired", resourceCulture);
            }
        }
        
        public static string OdometerEnd {
            get {
                return ResourceManager.GetString("OdometerEnd", resourceCulture);
            }
        }
        
        public static string OdometerError {
            get {
                return ResourceManager.GetString("OdometerError", resourceCulture);
            }
        }
        
        public static string OdometerStart {
            get {
                return ResourceManager.GetString("OdometerStart", resourceCulture);
            }
        }
        
        public static string OdometerUpdateRequired {
            get {
                return ResourceManager.GetString("OdometerUpdateRequired", resourceCulture);
            }
        }
        
        public static string Ok {
            get {
                return ResourceManager.GetString("Ok", resourceCulture);
            }
        }
        
        public static string OnlyCompleteRouteAtBase {
            get {
                return ResourceManager.GetString("OnlyCompleteRouteAtBase", resourceCulture);
            }
        }
        
        public static string OnlyCompleteScheduleAtBase {
            get {
                return ResourceManager.GetString("OnlyCompleteScheduleAtBase", resourceCulture);
            }
        }
        
        public static string Onsite {
            get {
                return ResourceManager.GetString("Onsite", resourceCulture);
            }
        }
        
        public static string OrByBarcode {
            get {
                return ResourceManager.GetString("OrByBarcode", resourceCulture);
            }
        }
        
        public static string OrderView_ActionButton_Save {
            get {
                return ResourceManager.GetString("OrderView_ActionButton_Save", resourceCulture);
            }
        }
        
        public static string OrderView_Dialog_SaveChanges {
            get {
                return ResourceManager.GetString("OrderView_Dialog_SaveChanges", resourceCulture);
            }
        }
        
        public static string OrderView_Dialog_SaveChangesTitle {
            get {
                return ResourceManager.GetString("OrderView_Dialog_SaveChangesTitle", resourceCulture);
            }
        }
        
        public static string OrderView_EditText_Notes {
            get {
                return ResourceManager.GetString("OrderView_EditText_Notes", resourceCulture);
            }
        }
        
        public static string OrderView_Spinner_Service_EmptySelection {
            get {
                return ResourceManager.GetString("OrderView_Spinner_Service_EmptySelection", resourceCulture);
            }
        }
        
        public static string OrderView_Spinner_ServiceAgreement_EmptySelection {
            get {
                return ResourceManager.GetString("OrderView_Spinner_ServiceAgreement_EmptySelection", resourceCulture);
            }
        }
        
        public static string OrderView_TextView_CustomerSite {
            get {
                return ResourceManager.GetString("OrderView_TextView_CustomerSite", resourceCulture);
            }
        }
        
        public static string OrderView_TextView_Jobs {
            get {
                return ResourceManager.GetString("OrderView_TextView_Jobs", resourceCulture);
            }
        }
        
        public static string OrderView_TextView_Notes {
            get {
                return ResourceManager.GetString("OrderView_TextView_Notes", resourceCulture);
            }
        }
        
        public static string OrderView_TextView_ProcessFrom {
            get {
                return ResourceManager.GetString("OrderView_TextView_ProcessFrom", resourceCulture);
            }
        }
        
        public static string OrderView_TextView_Service {
            get {
                return ResourceManager.GetString("OrderView_TextView_Service", resourceCulture);
            }
        }
        
        public static string OrderView_TextView_ServiceAgreement {
            get {
                return ResourceManager.GetString("OrderView_TextView_ServiceAgreement", resourceCulture);
            }
        }
        
        public static string OrderView_Title {
            get {
                return ResourceManager.GetString("OrderView_Title", resourceCulture);
            }
        }
        
        public static string Other {
            get {
                return ResourceManager.GetString("Other", resourceCulture);
            }
        }
        
        public static string OtherPhone {
            get {
                return ResourceManager.GetString("OtherPhone", resourceCulture);
            }
        }
        
        public static string OutstandingJobs_RejectText_ContinueRejectingSchedule {
            get {
                return ResourceManager.GetString("OutstandingJobs_RejectText_ContinueRejectingSchedule", resourceCulture);
            }
        }
        
        public static string OutstandingJobs_RejectText_RemainingJobsWillBeRejected {
            get {
                return ResourceManager.GetString("OutstandingJobs_RejectText_RemainingJobsWillBeRejected", resourceCulture);
            }
        }
        
        public static string OutstandingJobs_Text_ContinueCompletingSchedule {
            get {
                return ResourceManager.GetString("OutstandingJobs_Text_ContinueCompletingSchedule", resourceCulture);
            }
        }
        
        public static string OutstandingJobs_Text_OutstandingJobsOnSchedule {
            get {
                return ResourceManager.GetString("OutstandingJobs_Text_OutstandingJobsOnSchedule", resourceCulture);
            }
        }
        
        public static string OutstandingJobs_Text_RemainingJobsWillBeRejected {
            get {
                return ResourceManager.GetString("OutstandingJobs_Text_RemainingJobsWillBeRejected", resourceCulture);
            }
        }
        
        public static string OutstandingJobs_Title {
            get {
                return ResourceManager.GetString("OutstandingJobs_Title", resourceCulture);
            }
        }
        
        public static string OutstandingRouteVisits {
            get {
                return ResourceManager.GetString("OutstandingRouteVisits", resourceCulture);
            }
        }
        
        public static string Overview {
            get {
                return ResourceManager.GetString("Overview", resourceCulture);
            }
        }
        
        public static string Parts {
            get {
                return ResourceManager.GetString("Parts", resourceCulture);
            }
        }
        
        public static string PartsWillBeRemovedProceed {
            get {
                return ResourceManager.GetString("PartsWillBeRemovedProceed", resourceCulture);
            }
        }
        
        public static string PaymentAmount {
            get {
                return ResourceManager.GetString("PaymentAmount", resourceCulture);
            }
        }
        
        public static string PaymentAmountMustBeEntered {
            get {
                return ResourceManager.GetString("PaymentAmountMustBeEntered", resourceCulture);
            }
        }
        
        public static string PaymentBalance {
            get {
                return ResourceManager.GetString("PaymentBalance", resourceCulture);
            }
        }
        
        public static string PaymentDetailsMustBeEntered {
            get {
                return ResourceManager.GetString("PaymentDetailsMustBeEntered", resourceCulture);
            }
        }
        
        public static string PaymentHeader {
            get {
                return ResourceManager.GetString("PaymentHeader", resourceCulture);
            }
        }
        
        public static string PaymentIsPaid {
            get {
                return ResourceManager.GetString("PaymentIsPaid", resourceCulture);
            }
        }
        
        public static string PaymentMethod {
            get {
                return ResourceManager.GetString("PaymentMethod", resourceCulture);
            }
        }
        
        public static string Payments {
            get {
                return ResourceManager.GetString("Payments", resourceCulture);
            }
        }
        
        public static string PendingBuyJobsError {
            get {
                return ResourceManager.GetString("PendingBuyJobsError", resourceCulture);
            }
        }
        
        public static string PerformingPrinterTest {
            get {
                return ResourceManager.GetString("PerformingPrinterTest", resourceCulture);
            }
        }
        
        public static string PerJobPhotoLimit {
            get {
                return ResourceManager.GetString("PerJobPhotoLimit", resourceCulture);
            }
        }
        
        public static string PerJobPhotoLimit_Description {
            get {
                return ResourceManager.GetString("PerJobPhotoLimit_Description", resourceCulture);
            }
        }
        
        public static string PersistentVehicleChecks {
            get {
                return ResourceManager.GetString("PersistentVehicleChecks", resourceCulture);
            }
        }
        
        public static string PersistentVehicleChecks_Description {
            get {
                return ResourceManager.GetString("PersistentVehicleChecks_Description", resourceCulture);
            }
        }
        
        public static string Phone {
            get {
                return ResourceManager.GetString("Phone", resourceCulture);
            }
        }
        
        public static string PhotoRequired {
            get {
                return ResourceManager.GetString("PhotoRequired", resourceCulture);
            }
        }
        
        public static string Photos {
            get {
                return ResourceManager.GetString("Photos", resourceCulture);
            }
        }
        
        public static string PhotosTab {
            get {
                return ResourceManager.GetString("PhotosTab", resourceCulture);
            }
        }
        
        public static string PickedFrom {
            get {
                return ResourceManager.GetString("PickedFrom", resourceCulture);
            }
        }
        
        public static string Planned {
            get {
                return ResourceManager.GetString("Planned", resourceCulture);
            }
        }
        
        public static string Planned_Quantity {
            get {
                return ResourceManager.GetString("Planned_Quantity", resourceCulture);
            }
        }
        
        public static string PleaseActionAllRemainingItems {
            get {
                return ResourceManager.GetString("PleaseActionAllRemainingItems", resourceCulture);
            }
        }
        
        public static string PleaseCompleteAllRequiredDisposals {
            get {
                return ResourceManager.GetString("PleaseCompleteAllRequiredDisposals", resourceCulture);
            }
        }
        
        public static string PleaseCompleteRequiredDisposal {
            get {
                return ResourceManager.GetString("PleaseCompleteRequiredDisposal", resourceCulture);
            }
        }
        
        public static string PleaseProvideASignature {
            get {
                return ResourceManager.GetString("PleaseProvideASignature", resourceCulture);
            }
        }
        
        public static string PleaseProvideProcessFromDate {
            get {
                return ResourceManager.GetString("PleaseProvideProcessFromDate", resourceCulture);
            }
        }
        
        public static string PleaseSelect {
            get {
                return ResourceManager.GetString("PleaseSelect", resourceCulture);
            }
        }
        
        public static string PleaseSelectAction {
            get {
                return ResourceManager.GetString("PleaseSelectAction", resourceCulture);
            }
        }
        
        public static string PleaseSelectAtLeastOneJobToSubmit {
            get {
                return ResourceManager.GetString("PleaseSelectAtLeastOneJobToSubmit", resourceCulture);
            }
        }
        
        public static string PleaseSelectContainerType {
            get {
                return ResourceManager.GetString("PleaseSelectContainerType", resourceCulture);
            }
        }
        
        public static string PleaseSelectCustomerSite {
            get {
                return ResourceManager.GetString("PleaseSelectCustomerSite", resourceCulture);
            }
        }
        
        public static string PleaseSelectLiftEvent {
            get {
                return ResourceManager.GetString("PleaseSelectLiftEvent", resourceCulture);
            }
        }
        
        public static string PleaseSelectMessage {
            get {
                return ResourceManager.GetString("PleaseSelectMessage", resourceCulture);
            }
        }
        
        public static string PleaseSelectReclassifyAction {
            get {
                return ResourceManager.GetString("PleaseSelectReclassifyAction", resourceCulture);
            }
        }
        
        public static string PleaseSelectRemoveToLocation {
            get {
                return ResourceManager.GetString("PleaseSelectRemoveToLocation", resourceCulture);
            }
        }
        
        public static string PleaseSelectRepairReason {
            get {
                return ResourceManager.GetString("PleaseSelectRepairReason", resourceCulture);
            }
        }
        
        public static string PleaseSelectRouteVisit {
            get {
                return ResourceManager.GetString("PleaseSelectRouteVisit", resourceCulture);
            }
        }
        
        public static string PleaseSelectService {
            get {
                return ResourceManager.GetString("PleaseSelectService", resourceCulture);
            }
        }
        
        public static string PleaseSelectServiceAgreement {
            get {
                return ResourceManager.GetString("PleaseSelectServiceAgreement", resourceCulture);
            }
        }
        
        public static string PleaseSetupRejectReasons {
            get {
                return ResourceManager.GetString("PleaseSetupRejectReasons", resourceCulture);
            }
        }
        
        public static string PleaseWait {
            get {
                return ResourceManager.GetString("PleaseWait", resourceCulture);
            }
        }
        
        public static string Pound {
            get {
                return ResourceManager.GetString("Pound", resourceCulture);
            }
        }
        
        public static string Pound_Code {
            get {
                return ResourceManager.GetString("Pound_Code", resourceCulture);
            }
        }
        
        public static string Previous {
            get {
                return ResourceManager.GetString("Previous", resourceCulture);
            }
        }
        
        public static string Print {
            get {
                return ResourceManager.GetString("Print", resourceCulture);
            }
        }
        
        public static string PrintedNameRequired {
            get {
                return ResourceManager.GetString("PrintedNameRequired", resourceCulture);
            }
        }
        
        public static string PrinterCommsError {
            get {
                return ResourceManager.GetString("PrinterCommsError", resourceCulture);
            }
        }
        
        public static string PrinterNoBluetooth {
            get {
                return ResourceManager.GetString("PrinterNoBluetooth", resourceCulture);
            }
        }
        
        public static string PrinterTestErrorHeader {
            get {
                return ResourceManager.GetString("PrinterTestErrorHeader", resourceCulture);
            }
        }
        
        public static string PrinterTestErrorMessage {
            get {
                return ResourceManager.GetString("PrinterTestErrorMessage", resourceCulture);
            }
        }
        
        public static string PrintJobDocket_Header {
            get {
                return ResourceManager.GetString("PrintJobDocket_Header", resourceCulture);
            }
        }
        
        public static string PrintJobDocket_Text {
            get {
                return ResourceManager.GetString("PrintJobDocket_Text", resourceCulture);
            }
        }
        
        public static string Productivity {
            get {
                return ResourceManager.GetString("Productivity", resourceCulture);
            }
        }
        
        public static string QR_CodeFilter {
            get {
                return ResourceManager.GetString("QR_CodeFilter", resourceCulture);
            }
        }
        
        public static string Qty {
            get {
                return ResourceManager.GetString("Qty", resourceCulture);
            }
        }
        
        public static string Quantity {
            get {
                return ResourceManager.GetString("Quantity", resourceCulture);
            }
        }
        
        public static string Quantity_Exceeded {
            get {
                return ResourceManager.GetString("Quantity_Exceeded", resourceCulture);
            }
        }
        
        public static string Quantity_Exceeded_SiteOrderItems {
            get {
                return ResourceManager.GetString("Quantity_Exceeded_SiteOrderItems", resourceCulture);
            }
        }
        
        public static string QueuedAtDisposal {
            get {
                return ResourceManager.GetString("QueuedAtDisposal", resourceCulture);
            }
        }
        
        public static string QueuedAtDisposalQuestion {
            get {
                return ResourceManager.GetString("QueuedAtDisposalQuestion", resourceCulture);
            }
        }
        
        public static string QueuedOnSite {
            get {
                return ResourceManager.GetString("QueuedOnSite", resourceCulture);
            }
        }
        
        public static string QueuedOnSiteQuestion {
            get {
                return ResourceManager.GetString("QueuedOnSiteQuestion", resourceCulture);
            }
        }
        
        public static string Rate {
            get {
                return ResourceManager.GetString("Rate", resourceCulture);
            }
        }
        
        public static string ReasonforRejection {
            get {
                return ResourceManager.GetString("ReasonforRejection", resourceCulture);
            }
        }
        
        public static string ReasonSelectorView_Images {
            get {
                return ResourceManager.GetString("ReasonSelectorView_Images", resourceCulture);
            }
        }
        
        public static string ReasonSelectorView_NoReasonInfo {
            get {
                return ResourceManager.GetString("ReasonSelectorView_NoReasonInfo", resourceCulture);
            }
        }
        
        public static string ReasonSelectorView_Select {
            get {
                return ResourceManager.GetString("ReasonSelectorView_Select", resourceCulture);
            }
        }
        
        public static string ReasonSelectorView_TakePhoto {
            get {
                return ResourceManager.GetString("ReasonSelectorView_TakePhoto", resourceCulture);
            }
        }
        
        public static string ReasonSelectorView_Title {
            get {
                return ResourceManager.GetString("ReasonSelectorView_Title", resourceCulture);
            }
        }
        
        public static string Reclassify {
            get {
                return ResourceManager.GetString("Reclassify", resourceCulture);
            }
        }
        
        public static string ReferenceNumber {
            get {
                return ResourceManager.GetString("ReferenceNumber", resourceCulture);
            }
        }
        
        public static string RefuelEventDefaultTimeSpan {
            get {
                return ResourceManager.GetString("RefuelEventDefaultTimeSpan", resourceCulture);
            }
        }
        
        public static string RefuelEventDefaultTimeSpan_Description {
            get {
                return ResourceManager.GetString("RefuelEventDefaultTimeSpan_Description", resourceCulture);
            }
        }
        
        public static string RefuelEventsUnitOfMeasureHint {
            get {
                return ResourceManager.GetString("RefuelEventsUnitOfMeasureHint", resourceCulture);
            }
        }
        
        public static string RefuelEventsUnitOfMeasureHint_Description {
            get {
                return ResourceManager.GetString("RefuelEventsUnitOfMeasureHint_Description", resourceCulture);
            }
        }
        
        public static string RefuelEventView_ActionButton_Cancel {
            get {
                return ResourceManager.GetString("RefuelEventView_ActionButton_Cancel", resourceCulture);
            }
        }
        
        public static string RefuelEventView_ActionButton_Save {
            get {
                return ResourceManager.GetString("RefuelEventView_ActionButton_Save", resourceCulture);
            }
        }
        
        public static string RefuelEventView_Dialog_SaveChanges {
            get {
                return ResourceManager.GetString("RefuelEventView_Dialog_SaveChanges", resourceCulture);
            }
        }
        
        public static string RefuelEventView_Dialog_SaveChangesTitle {
            get {
                return ResourceManager.GetString("RefuelEventView_Dialog_SaveChangesTitle", resourceCulture);
            }
        }
        
        public static string RefuelEventView_EndHeader {
            get {
                return ResourceManager.GetString("RefuelEventView_EndHeader", resourceCulture);
            }
        }
        
        public static string RefuelEventView_FuelSiteHeader {
            get {
                return ResourceManager.GetString("RefuelEventView_FuelSiteHeader", resourceCulture);
            }
        }
        
        public static string RefuelEventView_Spinner_EmptySelection {
            get {
                return ResourceManager.GetString("RefuelEventView_Spinner_EmptySelection", resourceCulture);
            }
        }
        
        public static string RefuelEventView_StartHeader {
            get {
                return ResourceManager.GetString("RefuelEventView_StartHeader", resourceCulture);
            }
        }
        
        public static string RefuelEventView_Title {
            get {
                return ResourceManager.GetString("RefuelEventView_Title", resourceCulture);
            }
        }
        
        public static string RefuelEventView_VolumeHeader {
            get {
                return ResourceManager.GetString("RefuelEventView_VolumeHeader", resourceCulture);
            }
        }
        
        public static string Reject {
            get {
                return ResourceManager.GetString("Reject", resourceCulture);
            }
        }
        
        public static string RejectingRouteItems {
            get {
                return ResourceManager.GetString("RejectingRouteItems", resourceCulture);
            }
        }
        
        public static string RejectLiftsError {
            get {
                return ResourceManager.GetString("RejectLiftsError", resourceCulture);
            }
        }
        
        public static string RejectReason {
            get {
                return ResourceManager.GetString("RejectReason", resourceCulture);
            }
        }
        
        public static string RejectRouteVisitConfirmation {
            get {
                return ResourceManager.GetString("RejectRouteVisitConfirmation", resourceCulture);
            }
        }
        
        public static string RejectRouteVisitHeaderMessage {
            get {
                return ResourceManager.GetString("RejectRouteVisitHeaderMessage", resourceCulture);
            }
        }
        
        public static string Removal {
            get {
                return ResourceManager.GetString("Removal", resourceCulture);
            }
        }
        
        public static string Remove {
            get {
                return ResourceManager.GetString("Remove", resourceCulture);
            }
        }
        
        public static string RemovedContainer {
            get {
                return ResourceManager.GetString("RemovedContainer", resourceCulture);
            }
        }
        
        public static string RemovedContainerType {
            get {
                return ResourceManager.GetString("RemovedContainerType", resourceCulture);
            }
        }
        
        public static string ReorderNearDisposalSites {
            get {
                return ResourceManager.GetString("ReorderNearDisposalSites", resourceCulture);
            }
        }
        
        public static string ReorderNearDisposalSites_Description {
            get {
                return ResourceManager.GetString("ReorderNearDisposalSites_Description", resourceCulture);
            }
        }
        
        public static string Repair {
            get {
                return ResourceManager.GetString("Repair", resourceCulture);
            }
        }
        
        public static string RepairedContainer {
            get {
                return ResourceManager.GetString("RepairedContainer", resourceCulture);
            }
        }
        
        public static string RepairReason {
            get {
                return ResourceManager.GetString("RepairReason", resourceCulture);
            }
        }
        
        public static string Replace {
            get {
                return ResourceManager.GetString("Replace", resourceCulture);
            }
        }
        
        public static string Reprint {
            get {
                return ResourceManager.GetString("Reprint", resourceCulture);
            }
        }
        
        public static string RequestJob_Dialog_Header {
            get {
                return ResourceManager.GetString("RequestJob_Dialog_Header", resourceCulture);
            }
        }
        
        public static string RequestNavigationToClosestFailed {
            get {
                return ResourceManager.GetString("RequestNavigationToClosestFailed", resourceCulture);
            }
        }
        
        public static string RequestNavigationToDisposalFailed {
            get {
                return ResourceManager.GetString("RequestNavigationToDisposalFailed", resourceCulture);
            }
        }
        
        public static string RequestNavigationToJobFailed {
            get {
                return ResourceManager.GetString("RequestNavigationToJobFailed", resourceCulture);
            }
        }
        
        public static string RequestNavigationToLastServicedFailed {
            get {
                return ResourceManager.GetString("RequestNavigationToLastServicedFailed", resourceCulture);
            }
        }
        
        public static string RequestNavigationToSelectedFailed {
            get {
                return ResourceManager.GetString("RequestNavigationToSelectedFailed", resourceCulture);
            }
        }
        
        public static string RequestStreetViewNavigationToJobFailed {
            get {
                return ResourceManager.GetString("RequestStreetViewNavigationToJobFailed", resourceCulture);
            }
        }
    }
}
