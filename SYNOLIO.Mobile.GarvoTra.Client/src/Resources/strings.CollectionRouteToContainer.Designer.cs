namespace SYNOLIO.Mobile.GarvoTra.Client.Resources {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    public partial class strings {

        public static string CollectionRoute_CalloutCustomer {
            get {
                return ResourceManager.GetString("CollectionRoute_CalloutCustomer", resourceCulture);
            }
        }
        
        public static string CollectionRoute_Camera_captureImageError {
            get {
                return ResourceManager.GetString("CollectionRoute_Camera_captureImageError", resourceCulture);
            }
        }
        
        public static string CollectionRoute_Camera_PreviewRequiredMessage {
            get {
                return ResourceManager.GetString("CollectionRoute_Camera_PreviewRequiredMessage", resourceCulture);
            }
        }
        
        public static string CollectionRoute_ConfigureRouteScreen {
            get {
                return ResourceManager.GetString("CollectionRoute_ConfigureRouteScreen", resourceCulture);
            }
        }
        
        public static string CollectionRoute_ContainersHeader {
            get {
                return ResourceManager.GetString("CollectionRoute_ContainersHeader", resourceCulture);
            }
        }
        
        public static string CollectionRoute_ContainersOnSiteHeader {
            get {
                return ResourceManager.GetString("CollectionRoute_ContainersOnSiteHeader", resourceCulture);
            }
        }
        
        public static string CollectionRoute_DeallocatedCustomer {
            get {
                return ResourceManager.GetString("CollectionRoute_DeallocatedCustomer", resourceCulture);
            }
        }
        
        public static string CollectionRoute_IconLegend_Title {
            get {
                return ResourceManager.GetString("CollectionRoute_IconLegend_Title", resourceCulture);
            }
        }
        
        public static string CollectionRoute_ManualLiftDialog {
            get {
                return ResourceManager.GetString("CollectionRoute_ManualLiftDialog", resourceCulture);
            }
        }
        
        public static string CollectionRoute_ManualLiftDialog_Error {
            get {
                return ResourceManager.GetString("CollectionRoute_ManualLiftDialog_Error", resourceCulture);
            }
        }
        
        public static string CollectionRoute_Map {
            get {
                return ResourceManager.GetString("CollectionRoute_Map", resourceCulture);
            }
        }
        
        public static string CollectionRoute_PendingCalloutStart {
            get {
                return ResourceManager.GetString("CollectionRoute_PendingCalloutStart", resourceCulture);
            }
        }
        
        public static string CollectionRoute_Queued {
            get {
                return ResourceManager.GetString("CollectionRoute_Queued", resourceCulture);
            }
        }
        
        public static string CollectionRoute_RecordCalloutReject_Title {
            get {
                return ResourceManager.GetString("CollectionRoute_RecordCalloutReject_Title", resourceCulture);
            }
        }
        
        public static string CollectionRoute_WeightAndLiftDialog {
            get {
                return ResourceManager.GetString("CollectionRoute_WeightAndLiftDialog", resourceCulture);
            }
        }
        
        public static string CollectionRouteConstantlySyncronizeRouteVisits {
            get {
                return ResourceManager.GetString("CollectionRouteConstantlySyncronizeRouteVisits", resourceCulture);
            }
        }
        
        public static string CollectionRouteConstantlySyncronizeRouteVisits_Description {
            get {
                return ResourceManager.GetString("CollectionRouteConstantlySyncronizeRouteVisits_Description", resourceCulture);
            }
        }
        
        public static string CollectionRouteDisposalSiteMarkersMaxDistanceInKm_Description {
            get {
                return ResourceManager.GetString("CollectionRouteDisposalSiteMarkersMaxDistanceInKm_Description", resourceCulture);
            }
        }
        
        public static string CollectionRouteDisposalSiteMarkersRadius {
            get {
                return ResourceManager.GetString("CollectionRouteDisposalSiteMarkersRadius", resourceCulture);
            }
        }
        
        public static string CollectionRoutePathBetweenPointsEnabled {
            get {
                return ResourceManager.GetString("CollectionRoutePathBetweenPointsEnabled", resourceCulture);
            }
        }
        
        public static string CollectionRoutePathBetweenPointsEnabled_Description {
            get {
                return ResourceManager.GetString("CollectionRoutePathBetweenPointsEnabled_Description", resourceCulture);
            }
        }
        
        public static string CollectionRouteProximityFrequency {
            get {
                return ResourceManager.GetString("CollectionRouteProximityFrequency", resourceCulture);
            }
        }
        
        public static string CollectionRouteProximityFrequency_Description {
            get {
                return ResourceManager.GetString("CollectionRouteProximityFrequency_Description", resourceCulture);
            }
        }
        
        public static string CollectionRouteProximityFullSortIntervals {
            get {
                return ResourceManager.GetString("CollectionRouteProximityFullSortIntervals", resourceCulture);
            }
        }
        
        public static string CollectionRouteProximityFullSortIntervals_Description {
            get {
                return ResourceManager.GetString("CollectionRouteProximityFullSortIntervals_Description", resourceCulture);
            }
        }
        
        public static string CollectionRouteProximityHighlightDistanceMeters {
            get {
                return ResourceManager.GetString("CollectionRouteProximityHighlightDistanceMeters", resourceCulture);
            }
        }
        
        public static string CollectionRouteProximityHighlightDistanceMeters_Description {
            get {
                return ResourceManager.GetString("CollectionRouteProximityHighlightDistanceMeters_Description", resourceCulture);
            }
        }
        
        public static string CollectionRouteSimulateRouteEnabled {
            get {
                return ResourceManager.GetString("CollectionRouteSimulateRouteEnabled", resourceCulture);
            }
        }
        
        public static string CollectionRouteSimulateRouteEnabled_Description {
            get {
                return ResourceManager.GetString("CollectionRouteSimulateRouteEnabled_Description", resourceCulture);
            }
        }
        
        public static string CollectionRouteToggleClosestVisitsCount {
            get {
                return ResourceManager.GetString("CollectionRouteToggleClosestVisitsCount", resourceCulture);
            }
        }
        
        public static string CollectionRouteToggleClosestVisitsCount_Description {
            get {
                return ResourceManager.GetString("CollectionRouteToggleClosestVisitsCount_Description", resourceCulture);
            }
        }
        
        public static string CollectionRouteView_ActionButton_Activities {
            get {
                return ResourceManager.GetString("CollectionRouteView_ActionButton_Activities", resourceCulture);
            }
        }
        
        public static string CollectionRouteView_ActionButton_Activity_AdhocBreak {
            get {
                return ResourceManager.GetString("CollectionRouteView_ActionButton_Activity_AdhocBreak", resourceCulture);
            }
        }
        
        public static string CollectionRouteView_ActionButton_Activity_DriverBreak {
            get {
                return ResourceManager.GetString("CollectionRouteView_ActionButton_Activity_DriverBreak", resourceCulture);
            }
        }
        
        public static string CollectionRouteView_ActionButton_Activity_MealBreak {
            get {
                return ResourceManager.GetString("CollectionRouteView_ActionButton_Activity_MealBreak", resourceCulture);
            }
        }
        
        public static string CollectionRouteView_ActionButton_Activity_WaitingBreak {
            get {
                return ResourceManager.GetString("CollectionRouteView_ActionButton_Activity_WaitingBreak", resourceCulture);
            }
        }
        
        public static string CollectionRouteView_ActionButton_Complete {
            get {
                return ResourceManager.GetString("CollectionRouteView_ActionButton_Complete", resourceCulture);
            }
        }
        
        public static string CollectionRouteView_ActionButton_DisposalSites {
            get {
                return ResourceManager.GetString("CollectionRouteView_ActionButton_DisposalSites", resourceCulture);
            }
        }
        
        public static string CollectionRouteView_ActionButton_Event_Blockage {
            get {
                return ResourceManager.GetString("CollectionRouteView_ActionButton_Event_Blockage", resourceCulture);
            }
        }
        
        public static string CollectionRouteView_ActionButton_Event_Disposal {
            get {
                return ResourceManager.GetString("CollectionRouteView_ActionButton_Event_Disposal", resourceCulture);
            }
        }
        
        public static string CollectionRouteView_ActionButton_Event_EBADisposal {
            get {
                return ResourceManager.GetString("CollectionRouteView_ActionButton_Event_EBADisposal", resourceCulture);
            }
        }
        
        public static string CollectionRouteView_ActionButton_Event_Miscellaneous {
            get {
                return ResourceManager.GetString("CollectionRouteView_ActionButton_Event_Miscellaneous", resourceCulture);
            }
        }
        
        public static string CollectionRouteView_ActionButton_Event_Refuel {
            get {
                return ResourceManager.GetString("CollectionRouteView_ActionButton_Event_Refuel", resourceCulture);
            }
        }
        
        public static string CollectionRouteView_ActionButton_Events {
            get {
                return ResourceManager.GetString("CollectionRouteView_ActionButton_Events", resourceCulture);
            }
        }
        
        public static string CollectionRouteView_ActionButton_FixedGPS {
            get {
                return ResourceManager.GetString("CollectionRouteView_ActionButton_FixedGPS", resourceCulture);
            }
        }
        
        public static string CollectionRouteView_ActionButton_HelperLogin {
            get {
                return ResourceManager.GetString("CollectionRouteView_ActionButton_HelperLogin", resourceCulture);
            }
        }
        
        public static string CollectionRouteView_ActionButton_IconLegend {
            get {
                return ResourceManager.GetString("CollectionRouteView_ActionButton_IconLegend", resourceCulture);
            }
        }
        
        public static string CollectionRouteView_ActionButton_Logout {
            get {
                return ResourceManager.GetString("CollectionRouteView_ActionButton_Logout", resourceCulture);
            }
        }
        
        public static string CollectionRouteView_ActionButton_Messages {
            get {
                return ResourceManager.GetString("CollectionRouteView_ActionButton_Messages", resourceCulture);
            }
        }
        
        public static string CollectionRouteView_ActionButton_Navigation {
            get {
                return ResourceManager.GetString("CollectionRouteView_ActionButton_Navigation", resourceCulture);
            }
        }
        
        public static string CollectionRouteView_ActionButton_Options {
            get {
                return ResourceManager.GetString("CollectionRouteView_ActionButton_Options", resourceCulture);
            }
        }
        
        public static string CollectionRouteView_ActionButton_POINavigation {
            get {
                return ResourceManager.GetString("CollectionRouteView_ActionButton_POINavigation", resourceCulture);
            }
        }
        
        public static string CollectionRouteView_ActionButton_PointsOfInterest {
            get {
                return ResourceManager.GetString("CollectionRouteView_ActionButton_PointsOfInterest", resourceCulture);
            }
        }
        
        public static string CollectionRouteView_ActionButton_RouteNotes {
            get {
                return ResourceManager.GetString("CollectionRouteView_ActionButton_RouteNotes", resourceCulture);
            }
        }
        
        public static string CollectionRouteView_ActionButton_Start {
            get {
                return ResourceManager.GetString("CollectionRouteView_ActionButton_Start", resourceCulture);
            }
        }
        
        public static string CollectionRouteView_ActionButton_TestPrinter {
            get {
                return ResourceManager.GetString("CollectionRouteView_ActionButton_TestPrinter", resourceCulture);
            }
        }
        
        public static string CollectionRouteView_ActionButton_ToggleView {
            get {
                return ResourceManager.GetString("CollectionRouteView_ActionButton_ToggleView", resourceCulture);
            }
        }
        
        public static string CollectionRouteView_ActionButton_VisitHistory {
            get {
                return ResourceManager.GetString("CollectionRouteView_ActionButton_VisitHistory", resourceCulture);
            }
        }
        
        public static string CollectionRouteView_AdditionalCharges_Hours {
            get {
                return ResourceManager.GetString("CollectionRouteView_AdditionalCharges_Hours", resourceCulture);
            }
        }
        
        public static string CollectionRouteView_AdditionalCharges_HoursFormat {
            get {
                return ResourceManager.GetString("CollectionRouteView_AdditionalCharges_HoursFormat", resourceCulture);
            }
        }
        
        public static string CollectionRouteView_AdditionalCharges_OneOffCharges {
            get {
                return ResourceManager.GetString("CollectionRouteView_AdditionalCharges_OneOffCharges", resourceCulture);
            }
        }
        
        public static string CollectionRouteView_AdditionalCharges_Quantity {
            get {
                return ResourceManager.GetString("CollectionRouteView_AdditionalCharges_Quantity", resourceCulture);
            }
        }
        
        public static string CollectionRouteView_AdditionalCharges_QuantityFormat {
            get {
                return ResourceManager.GetString("CollectionRouteView_AdditionalCharges_QuantityFormat", resourceCulture);
            }
        }
        
        public static string CollectionRouteView_AdditionalCharges_SelectCharge {
            get {
                return ResourceManager.GetString("CollectionRouteView_AdditionalCharges_SelectCharge", resourceCulture);
            }
        }
        
        public static string CollectionRouteView_AdditionalExtras_Quantity {
            get {
                return ResourceManager.GetString("CollectionRouteView_AdditionalExtras_Quantity", resourceCulture);
            }
        }
        
        public static string CollectionRouteView_AdditionalExtras_QuantityFormat {
            get {
                return ResourceManager.GetString("CollectionRouteView_AdditionalExtras_QuantityFormat", resourceCulture);
            }
        }
        
        public static string CollectionRouteView_AdditionalExtras_SelectExtra {
            get {
                return ResourceManager.GetString("CollectionRouteView_AdditionalExtras_SelectExtra", resourceCulture);
            }
        }
        
        public static string CollectionRouteView_AdditionalExtras_SelectQuantity {
            get {
                return ResourceManager.GetString("CollectionRouteView_AdditionalExtras_SelectQuantity", resourceCulture);
            }
        }
        
        public static string CollectionRouteView_AdditionalExtras_WorkItemExtras {
            get {
                return ResourceManager.GetString("CollectionRouteView_AdditionalExtras_WorkItemExtras", resourceCulture);
            }
        }
        
        public static string CollectionRouteView_AdditionalInfo_ContactName {
            get {
                return ResourceManager.GetString("CollectionRouteView_AdditionalInfo_ContactName", resourceCulture);
            }
        }
        
        public static string CollectionRouteView_AdditionalInfo_ContactPhone {
            get {
                return ResourceManager.GetString("CollectionRouteView_AdditionalInfo_ContactPhone", resourceCulture);
            }
        }
        
        public static string CollectionRouteView_Camera_Disconnected {
            get {
                return ResourceManager.GetString("CollectionRouteView_Camera_Disconnected", resourceCulture);
            }
        }
        
        public static string CollectionRouteView_MapLoading {
            get {
                return ResourceManager.GetString("CollectionRouteView_MapLoading", resourceCulture);
            }
        }
        
        public static string CollectionRouteView_Reconnect_Attempts {
            get {
                return ResourceManager.GetString("CollectionRouteView_Reconnect_Attempts", resourceCulture);
            }
        }
        
        public static string CollectionRouteVisitAutoCaptureOnReject {
            get {
                return ResourceManager.GetString("CollectionRouteVisitAutoCaptureOnReject", resourceCulture);
            }
        }
        
        public static string CollectionRouteVisitAutoCaptureOnReject_Description {
            get {
                return ResourceManager.GetString("CollectionRouteVisitAutoCaptureOnReject_Description", resourceCulture);
            }
        }
        
        public static string CollectionSchedulesByVehicle {
            get {
                return ResourceManager.GetString("CollectionSchedulesByVehicle", resourceCulture);
            }
        }
        
        public static string CollectionSchedulesByVehicle_Description {
            get {
                return ResourceManager.GetString("CollectionSchedulesByVehicle_Description", resourceCulture);
            }
        }
        
        public static string CompanyOutletId {
            get {
                return ResourceManager.GetString("CompanyOutletId", resourceCulture);
            }
        }
        
        public static string CompanyOutletId_Description {
            get {
                return ResourceManager.GetString("CompanyOutletId_Description", resourceCulture);
            }
        }
        
        public static string Complete {
            get {
                return ResourceManager.GetString("Complete", resourceCulture);
            }
        }
        
        public static string CompleteAndPrint {
            get {
                return ResourceManager.GetString("CompleteAndPrint", resourceCulture);
            }
        }
        
        public static string CompleteAnyway {
            get {
                return ResourceManager.GetString("CompleteAnyway", resourceCulture);
            }
        }
        
        public static string CompleteJob_Text {
            get {
                return ResourceManager.GetString("CompleteJob_Text", resourceCulture);
            }
        }
        
        public static string CompleteJob_Title {
            get {
                return ResourceManager.GetString("CompleteJob_Title", resourceCulture);
            }
        }
        
        public static string CompleteLastActiveRoute {
            get {
                return ResourceManager.GetString("CompleteLastActiveRoute", resourceCulture);
            }
        }
        
        public static string CompleteLastActiveRoute_Description {
            get {
                return ResourceManager.GetString("CompleteLastActiveRoute_Description", resourceCulture);
            }
        }
        
        public static string CompleteRequiredDisposal {
            get {
                return ResourceManager.GetString("CompleteRequiredDisposal", resourceCulture);
            }
        }
        
        public static string CompleteSchedule {
            get {
                return ResourceManager.GetString("CompleteSchedule", resourceCulture);
            }
        }
        
        public static string CompletingRouteItems {
            get {
                return ResourceManager.GetString("CompletingRouteItems", resourceCulture);
            }
        }
        
        public static string Confirm {
            get {
                return ResourceManager.GetString("Confirm", resourceCulture);
            }
        }
        
        public static string ConfirmCompletedWork {
            get {
                return ResourceManager.GetString("ConfirmCompletedWork", resourceCulture);
            }
        }
        
        public static string ConfirmMatchedLifts {
            get {
                return ResourceManager.GetString("ConfirmMatchedLifts", resourceCulture);
            }
        }
        
        public static string ConfirmPrint_Text {
            get {
                return ResourceManager.GetString("ConfirmPrint_Text", resourceCulture);
            }
        }
        
        public static string ConnectingTo {
            get {
                return ResourceManager.GetString("ConnectingTo", resourceCulture);
            }
        }
        
        public static string Contact {
            get {
                return ResourceManager.GetString("Contact", resourceCulture);
            }
        }
        
        public static string ContactOtherPhone {
            get {
                return ResourceManager.GetString("ContactOtherPhone", resourceCulture);
            }
        }
        
        public static string ContactPhone {
            get {
                return ResourceManager.GetString("ContactPhone", resourceCulture);
            }
        }
        
        public static string Container {
            get {
                return ResourceManager.GetString("Container", resourceCulture);
            }
        }
        
        public static string Container_ContainerJobDetails_Action {
            get {
                return ResourceManager.GetString("Container_ContainerJobDetails_Action", resourceCulture);
            }
        }
        
        public static string Container_ContainerJobDetails_ChargesInfoBox_Header {
            get {
                return ResourceManager.GetString("Container_ContainerJobDetails_ChargesInfoBox_Header", resourceCulture);
            }
        }
        
        public static string Container_ContainerJobDetails_ChargesPage_Actual {
            get {
                return ResourceManager.GetString("Container_ContainerJobDetails_ChargesPage_Actual", resourceCulture);
            }
        }
        
        public static string Container_ContainerJobDetails_ChargesPage_Add {
            get {
                return ResourceManager.GetString("Container_ContainerJobDetails_ChargesPage_Add", resourceCulture);
            }
        }
        
        public static string Container_ContainerJobDetails_ChargesPage_Edit {
            get {
                return ResourceManager.GetString("Container_ContainerJobDetails_ChargesPage_Edit", resourceCulture);
            }
        }
        
        public static string Container_ContainerJobDetails_ChargesPage_Expected {
            get {
                return ResourceManager.GetString("Container_ContainerJobDetails_ChargesPage_Expected", resourceCulture);
            }
        }
        
        public static string Container_ContainerJobDetails_ChargesPage_Name {
            get {
                return ResourceManager.GetString("Container_ContainerJobDetails_ChargesPage_Name", resourceCulture);
            }
        }
        
        public static string Container_ContainerJobDetails_ChargesPage_NoChargeSelected {
            get {
                return ResourceManager.GetString("Container_ContainerJobDetails_ChargesPage_NoChargeSelected", resourceCulture);
            }
        }
        
        public static string Container_ContainerJobDetails_ChargesPage_Remove {
            get {
                return ResourceManager.GetString("Container_ContainerJobDetails_ChargesPage_Remove", resourceCulture);
            }
        }
        
        public static string Container_ContainerJobDetails_ChargesPage_Title {
            get {
                return ResourceManager.GetString("Container_ContainerJobDetails_ChargesPage_Title", resourceCulture);
            }
        }
        
        public static string Container_ContainerJobDetails_ChargesPage_UOM {
            get {
                return ResourceManager.GetString("Container_ContainerJobDetails_ChargesPage_UOM", resourceCulture);
            }
        }
        
        public static string Container_ContainerJobDetails_Contact {
            get {
                return ResourceManager.GetString("Container_ContainerJobDetails_Contact", resourceCulture);
            }
        }
        
        public static string Container_ContainerJobDetails_ContactOtherPhone {
            get {
                return ResourceManager.GetString("Container_ContainerJobDetails_ContactOtherPhone", resourceCulture);
            }
        }
        
        public static string Container_ContainerJobDetails_ContactPhone {
            get {
                return ResourceManager.GetString("Container_ContainerJobDetails_ContactPhone", resourceCulture);
            }
        }
        
        public static string Container_ContainerJobDetails_ContainerInfoBox_DeliveredContainer_Header {
            get {
                return ResourceManager.GetString("Container_ContainerJobDetails_ContainerInfoBox_DeliveredContainer_Header", resourceCulture);
            }
        }
        
        public static string Container_ContainerJobDetails_ContainerInfoBox_DeliveredContainer_SerialNo {
            get {
                return ResourceManager.GetString("Container_ContainerJobDetails_ContainerInfoBox_DeliveredContainer_SerialNo", resourceCulture);
            }
        }
        
        public static string Container_ContainerJobDetails_ContainerInfoBox_DeliveredContainer_Tag {
            get {
                return ResourceManager.GetString("Container_ContainerJobDetails_ContainerInfoBox_DeliveredContainer_Tag", resourceCulture);
            }
        }
        
        public static string Container_ContainerJobDetails_ContainerInfoBox_RemovedContainer_Header {
            get {
                return ResourceManager.GetString("Container_ContainerJobDetails_ContainerInfoBox_RemovedContainer_Header", resourceCulture);
            }
        }
        
        public static string Container_ContainerJobDetails_ContainerInfoBox_RemovedContainer_SerialNo {
            get {
                return ResourceManager.GetString("Container_ContainerJobDetails_ContainerInfoBox_RemovedContainer_SerialNo", resourceCulture);
            }
        }
        
        public static string Container_ContainerJobDetails_ContainerInfoBox_RemovedContainer_Tag {
            get {
                return ResourceManager.GetString("Container_ContainerJobDetails_ContainerInfoBox_RemovedContainer_Tag", resourceCulture);
            }
        }
        
        public static string Container_ContainerJobDetails_ContainerInfoBox_RepairedContainer_Header {
            get {
                return ResourceManager.GetString("Container_ContainerJobDetails_ContainerInfoBox_RepairedContainer_Header", resourceCulture);
            }
        }
        
        public static string Container_ContainerJobDetails_ContainerInfoBox_SerialNoLabel {
            get {
                return ResourceManager.GetString("Container_ContainerJobDetails_ContainerInfoBox_SerialNoLabel", resourceCulture);
            }
        }
        
        public static string Container_ContainerJobDetails_ContainerInfoBox_TagLabel {
            get {
                return ResourceManager.GetString("Container_ContainerJobDetails_ContainerInfoBox_TagLabel", resourceCulture);
            }
        }
        
        public static string Container_ContainerJobDetails_ContainerType {
            get {
                return ResourceManager.GetString("Container_ContainerJobDetails_ContainerType", resourceCulture);
            }
        }
        
        public static string Container_ContainerJobDetails_CustomerSignature {
            get {
                return ResourceManager.GetString("Container_ContainerJobDetails_CustomerSignature", resourceCulture);
            }
        }
        
        public static string Container_ContainerJobDetails_CustomerSignature_NoReason {
            get {
                return ResourceManager.GetString("Container_ContainerJobDetails_CustomerSignature_NoReason", resourceCulture);
            }
        }
        
        public static string Container_ContainerJobDetails_CustomerSignaturePage_SignatureRequired {
            get {
                return ResourceManager.GetString("Container_ContainerJobDetails_CustomerSignaturePage_SignatureRequired", resourceCulture);
            }
        }
        
        public static string Container_ContainerJobDetails_CustomerSignaturePage_Title {
            get {
                return ResourceManager.GetString("Container_ContainerJobDetails_CustomerSignaturePage_Title", resourceCulture);
            }
        }
        
        public static string Container_ContainerJobDetails_DeliverScanPage_Title {
            get {
                return ResourceManager.GetString("Container_ContainerJobDetails_DeliverScanPage_Title", resourceCulture);
            }
        }
        
        public static string Container_ContainerJobDetails_DriverSignature {
            get {
                return ResourceManager.GetString("Container_ContainerJobDetails_DriverSignature", resourceCulture);
            }
        }
        
        public static string Container_ContainerJobDetails_DriverSignature_NoReason {
            get {
                return ResourceManager.GetString("Container_ContainerJobDetails_DriverSignature_NoReason", resourceCulture);
            }
        }
        
        public static string Container_ContainerJobDetails_DriverSignaturePage_SignatureRequired {
            get {
                return ResourceManager.GetString("Container_ContainerJobDetails_DriverSignaturePage_SignatureRequired", resourceCulture);
            }
        }
        
        public static string Container_ContainerJobDetails_DriverSignaturePage_Title {
            get {
                return ResourceManager.GetString("Container_ContainerJobDetails_DriverSignaturePage_Title", resourceCulture);
            }
        }
        
        public static string Container_ContainerJobDetails_InstallationPaymentPage_Title {
            get {
                return ResourceManager.GetString("Container_ContainerJobDetails_InstallationPaymentPage_Title", resourceCulture);
            }
        }
        
        public static string Container_ContainerJobDetails_JobDetailsHeader {
            get {
                return ResourceManager.GetString("Container_ContainerJobDetails_JobDetailsHeader", resourceCulture);
            }
        }
        
        public static string Container_ContainerJobDetails_JobReference {
            get {
                return ResourceManager.GetString("Container_ContainerJobDetails_JobReference", resourceCulture);
            }
        }
        
        public static string Container_ContainerJobDetails_JobSummaryHeader {
            get {
                return ResourceManager.GetString("Container_ContainerJobDetails_JobSummaryHeader", resourceCulture);
            }
        }
        
        public static string Container_ContainerJobDetails_Material {
            get {
                return ResourceManager.GetString("Container_ContainerJobDetails_Material", resourceCulture);
            }
        }
        
        public static string Container_ContainerJobDetails_OverviewFragment_Notes {
            get {
                return ResourceManager.GetString("Container_ContainerJobDetails_OverviewFragment_Notes", resourceCulture);
            }
        }
        
        public static string Container_ContainerJobDetails_OverviewFragment_ReasonSpinner_EmptySelection {
            get {
                return ResourceManager.GetString("Container_ContainerJobDetails_OverviewFragment_ReasonSpinner_EmptySelection", resourceCulture);
            }
        }
        
        public static string Container_ContainerJobDetails_OverviewFragment_RepairReason {
            get {
                return ResourceManager.GetString("Container_ContainerJobDetails_OverviewFragment_RepairReason", resourceCulture);
            }
        }
        
        public static string Container_ContainerJobDetails_OverviewPage_Reclassify {
            get {
                return ResourceManager.GetString("Container_ContainerJobDetails_OverviewPage_Reclassify", resourceCulture);
            }
        }
        
        public static string Container_ContainerJobDetails_OverviewPage_Title {
            get {
                return ResourceManager.GetString("Container_ContainerJobDetails_OverviewPage_Title", resourceCulture);
            }
        }
        
        public static string Container_ContainerJobDetails_PartsInfoBox_Header {
            get {
                return ResourceManager.GetString("Container_ContainerJobDetails_PartsInfoBox_Header", resourceCulture);
            }
        }
        
        public static string Container_ContainerJobDetails_PartsPage_DescriptionHeader {
            get {
                return ResourceManager.GetString("Container_ContainerJobDetails_PartsPage_DescriptionHeader", resourceCulture);
            }
        }
        
        public static string Container_ContainerJobDetails_PartsPage_Part_PlannedQuantity {
            get {
                return ResourceManager.GetString("Container_ContainerJobDetails_PartsPage_Part_PlannedQuantity", resourceCulture);
            }
        }
        
        public static string Container_ContainerJobDetails_PartsPage_QuantityHeader {
            get {
                return ResourceManager.GetString("Container_ContainerJobDetails_PartsPage_QuantityHeader", resourceCulture);
            }
        }
        
        public static string Container_ContainerJobDetails_PartsPage_Title {
            get {
                return ResourceManager.GetString("Container_ContainerJobDetails_PartsPage_Title", resourceCulture);
            }
        }
        
        public static string Container_ContainerJobDetails_PaymentInfoBox_Header {
            get {
                return ResourceManager.GetString("Container_ContainerJobDetails_PaymentInfoBox_Header", resourceCulture);
            }
        }
        
        public static string Container_ContainerJobDetails_PaymentInfoBox_PaymentButton {
            get {
                return ResourceManager.GetString("Container_ContainerJobDetails_PaymentInfoBox_PaymentButton", resourceCulture);
            }
        }
        
        public static string Container_ContainerJobDetails_RemoveScanPage_Title {
            get {
                return ResourceManager.GetString("Container_ContainerJobDetails_RemoveScanPage_Title", resourceCulture);
            }
        }
        
        public static string Container_ContainerJobDetails_RepairReviewFragment_IsWarrantyRepair {
            get {
                return ResourceManager.GetString("Container_ContainerJobDetails_RepairReviewFragment_IsWarrantyRepair", resourceCulture);
            }
        }
        
        public static string Container_ContainerJobDetails_RepairReviewFragment_RepairReason {
            get {
                return ResourceManager.GetString("Container_ContainerJobDetails_RepairReviewFragment_RepairReason", resourceCulture);
            }
        }
        
        public static string Container_ContainerJobDetails_RepairScanPage_IsWarrantyRepair {
            get {
                return ResourceManager.GetString("Container_ContainerJobDetails_RepairScanPage_IsWarrantyRepair", resourceCulture);
            }
        }
        
        public static string Container_ContainerJobDetails_RepairScanPage_Title {
            get {
                return ResourceManager.GetString("Container_ContainerJobDetails_RepairScanPage_Title", resourceCulture);
            }
        }
        
        public static string Container_ContainerJobDetails_ReviewPage_ConfirmCompletedWork {
            get {
                return ResourceManager.GetString("Container_ContainerJobDetails_ReviewPage_ConfirmCompletedWork", resourceCulture);
            }
        }
        
        public static string Container_ContainerJobDetails_ReviewPage_ImagesCountLabel {
            get {
                return ResourceManager.GetString("Container_ContainerJobDetails_ReviewPage_ImagesCountLabel", resourceCulture);
            }
        }
        
        public static string Container_ContainerJobDetails_ReviewPage_Notes {
            get {
                return ResourceManager.GetString("Container_ContainerJobDetails_ReviewPage_Notes", resourceCulture);
            }
        }
        
        public static string Container_ContainerJobDetails_ReviewPage_Title {
            get {
                return ResourceManager.GetString("Container_ContainerJobDetails_ReviewPage_Title", resourceCulture);
            }
        }
        
        public static string Container_ContainerJobDetails_ScanPage_ContainerNotes {
            get {
                return ResourceManager.GetString("Container_ContainerJobDetails_ScanPage_ContainerNotes", resourceCulture);
            }
        }
        
        public static string Container_ContainerJobDetails_ScanPage_ContainerType {
            get {
                return ResourceManager.GetString("Container_ContainerJobDetails_ScanPage_ContainerType", resourceCulture);
            }
        }
        
        public static string Container_ContainerJobDetails_ScanPage_ExpectedSerialNo {
            get {
                return ResourceManager.GetString("Container_ContainerJobDetails_ScanPage_ExpectedSerialNo", resourceCulture);
            }
        }
        
        public static string Container_ContainerJobDetails_ScanPage_ExpectedTag {
            get {
                return ResourceManager.GetString("Container_ContainerJobDetails_ScanPage_ExpectedTag", resourceCulture);
            }
        }
        
        public static string Container_ContainerJobDetails_ScanPage_ReturnTo {
            get {
                return ResourceManager.GetString("Container_ContainerJobDetails_ScanPage_ReturnTo", resourceCulture);
            }
        }
        
        public static string Container_ContainerJobDetails_ScanPage_ScanButton {
            get {
                return ResourceManager.GetString("Container_ContainerJobDetails_ScanPage_ScanButton", resourceCulture);
            }
        }
    }
}
