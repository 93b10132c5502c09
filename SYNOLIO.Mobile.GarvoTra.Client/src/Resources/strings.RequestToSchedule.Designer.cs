namespace SYNOLIO.Mobile.GarvoTra.Client.Resources {
    public partial class strings {
        
        public static string RequestTurnByTurnNavigationToJobFailed {
            get {
                return ResourceManager.GetString("RequestTurnByTurnNavigationToJobFailed", resourceCulture);
            }
        }
        
        public static string ResequenceJobsWithoutPositionErrorMessage {
            get {
                return ResourceManager.GetString("ResequenceJobsWithoutPositionErrorMessage", resourceCulture);
            }
        }
        
        public static string ResequenceJobsWithoutPositionMessage {
            get {
                return ResourceManager.GetString("ResequenceJobsWithoutPositionMessage", resourceCulture);
            }
        }
        
        public static string ResequenceJobsWithoutPositionTitle {
            get {
                return ResourceManager.GetString("ResequenceJobsWithoutPositionTitle", resourceCulture);
            }
        }
        
        public static string ReturnLocation {
            get {
                return ResourceManager.GetString("ReturnLocation", resourceCulture);
            }
        }
        
        public static string ReturnTo {
            get {
                return ResourceManager.GetString("ReturnTo", resourceCulture);
            }
        }
        
        public static string ReturnToNoLocation {
            get {
                return ResourceManager.GetString("ReturnToNoLocation", resourceCulture);
            }
        }
        
        public static string ReverseNibbleOrder {
            get {
                return ResourceManager.GetString("ReverseNibbleOrder", resourceCulture);
            }
        }
        
        public static string ReverseNibbleOrder_Description {
            get {
                return ResourceManager.GetString("ReverseNibbleOrder_Description", resourceCulture);
            }
        }
        
        public static string Review {
            get {
                return ResourceManager.GetString("Review", resourceCulture);
            }
        }
        
        public static string ReviewJobTimes {
            get {
                return ResourceManager.GetString("ReviewJobTimes", resourceCulture);
            }
        }
        
        public static string RFID {
            get {
                return ResourceManager.GetString("RFID", resourceCulture);
            }
        }
        
        public static string RFIDTag {
            get {
                return ResourceManager.GetString("RFIDTag", resourceCulture);
            }
        }
        
        public static string RoadBlockageEventDefaultTimeSpan {
            get {
                return ResourceManager.GetString("RoadBlockageEventDefaultTimeSpan", resourceCulture);
            }
        }
        
        public static string RoadBlockageEventDefaultTimeSpan_Description {
            get {
                return ResourceManager.GetString("RoadBlockageEventDefaultTimeSpan_Description", resourceCulture);
            }
        }
        
        public static string RoadBlockageEventView_ActionButton_Cancel {
            get {
                return ResourceManager.GetString("RoadBlockageEventView_ActionButton_Cancel", resourceCulture);
            }
        }
        
        public static string RoadBlockageEventView_ActionButton_Save {
            get {
                return ResourceManager.GetString("RoadBlockageEventView_ActionButton_Save", resourceCulture);
            }
        }
        
        public static string RoadBlockageEventView_DescriptionHeader {
            get {
                return ResourceManager.GetString("RoadBlockageEventView_DescriptionHeader", resourceCulture);
            }
        }
        
        public static string RoadBlockageEventView_Dialog_SaveChanges {
            get {
                return ResourceManager.GetString("RoadBlockageEventView_Dialog_SaveChanges", resourceCulture);
            }
        }
        
        public static string RoadBlockageEventView_Dialog_SaveChangesTitle {
            get {
                return ResourceManager.GetString("RoadBlockageEventView_Dialog_SaveChangesTitle", resourceCulture);
            }
        }
        
        public static string RoadBlockageEventView_EndHeader {
            get {
                return ResourceManager.GetString("RoadBlockageEventView_EndHeader", resourceCulture);
            }
        }
        
        public static string RoadBlockageEventView_Images_TakePhoto {
            get {
                return ResourceManager.GetString("RoadBlockageEventView_Images_TakePhoto", resourceCulture);
            }
        }
        
        public static string RoadBlockageEventView_ReasonHeader {
            get {
                return ResourceManager.GetString("RoadBlockageEventView_ReasonHeader", resourceCulture);
            }
        }
        
        public static string RoadBlockageEventView_StartHeader {
            get {
                return ResourceManager.GetString("RoadBlockageEventView_StartHeader", resourceCulture);
            }
        }
        
        public static string RoadBlockageEventView_Title {
            get {
                return ResourceManager.GetString("RoadBlockageEventView_Title", resourceCulture);
            }
        }
        
        public static string RouteCalculationUpdateFrequency {
            get {
                return ResourceManager.GetString("RouteCalculationUpdateFrequency", resourceCulture);
            }
        }
        
        public static string RouteCalculationUpdateFrequency_Description {
            get {
                return ResourceManager.GetString("RouteCalculationUpdateFrequency_Description", resourceCulture);
            }
        }
        
        public static string RoutedWork {
            get {
                return ResourceManager.GetString("RoutedWork", resourceCulture);
            }
        }
        
        public static string RouteExitConfirmDialog_CompleteRemainingStops {
            get {
                return ResourceManager.GetString("RouteExitConfirmDialog_CompleteRemainingStops", resourceCulture);
            }
        }
        
        public static string RouteExitConfirmDialog_LeaveRoute {
            get {
                return ResourceManager.GetString("RouteExitConfirmDialog_LeaveRoute", resourceCulture);
            }
        }
        
        public static string RouteExitConfirmDialog_RejectRemainingStops {
            get {
                return ResourceManager.GetString("RouteExitConfirmDialog_RejectRemainingStops", resourceCulture);
            }
        }
        
        public static string RouteGroup {
            get {
                return ResourceManager.GetString("RouteGroup", resourceCulture);
            }
        }
        
        public static string RouteGroupDoneCount {
            get {
                return ResourceManager.GetString("RouteGroupDoneCount", resourceCulture);
            }
        }
        
        public static string RouteGroupListHeader_Callouts {
            get {
                return ResourceManager.GetString("RouteGroupListHeader_Callouts", resourceCulture);
            }
        }
        
        public static string RouteGroupListHeader_DefaultCallouts {
            get {
                return ResourceManager.GetString("RouteGroupListHeader_DefaultCallouts", resourceCulture);
            }
        }
        
        public static string RouteGroupListHeader_DefaultDone {
            get {
                return ResourceManager.GetString("RouteGroupListHeader_DefaultDone", resourceCulture);
            }
        }
        
        public static string RouteGroupListHeader_Done {
            get {
                return ResourceManager.GetString("RouteGroupListHeader_Done", resourceCulture);
            }
        }
        
        public static string RouteGroupListHeader_Queued {
            get {
                return ResourceManager.GetString("RouteGroupListHeader_Queued", resourceCulture);
            }
        }
        
        public static string RouteGroupListHeader_ToDo {
            get {
                return ResourceManager.GetString("RouteGroupListHeader_ToDo", resourceCulture);
            }
        }
        
        public static string RouteGroupRejectedCount {
            get {
                return ResourceManager.GetString("RouteGroupRejectedCount", resourceCulture);
            }
        }
        
        public static string RouteGroupToDoCount {
            get {
                return ResourceManager.GetString("RouteGroupToDoCount", resourceCulture);
            }
        }
        
        public static string RouteItemFlagDescription_Header {
            get {
                return ResourceManager.GetString("RouteItemFlagDescription_Header", resourceCulture);
            }
        }
        
        public static string RouteItemFlagDialog_Title {
            get {
                return ResourceManager.GetString("RouteItemFlagDialog_Title", resourceCulture);
            }
        }
        
        public static string RouteItemFlagLevel_Critical {
            get {
                return ResourceManager.GetString("RouteItemFlagLevel_Critical", resourceCulture);
            }
        }
        
        public static string RouteItemFlagLevel_Header {
            get {
                return ResourceManager.GetString("RouteItemFlagLevel_Header", resourceCulture);
            }
        }
        
        public static string RouteItemFlagLevel_Important {
            get {
                return ResourceManager.GetString("RouteItemFlagLevel_Important", resourceCulture);
            }
        }
        
        public static string RouteItemFlagLevel_Information {
            get {
                return ResourceManager.GetString("RouteItemFlagLevel_Information", resourceCulture);
            }
        }
        
        public static string RouteItemFlagPreventsAction_Header {
            get {
                return ResourceManager.GetString("RouteItemFlagPreventsAction_Header", resourceCulture);
            }
        }
        
        public static string RouteJob_Dialog_Reclassify_Message {
            get {
                return ResourceManager.GetString("RouteJob_Dialog_Reclassify_Message", resourceCulture);
            }
        }
        
        public static string RouteJob_Dialog_Reclassify_NoJobTypeSelected {
            get {
                return ResourceManager.GetString("RouteJob_Dialog_Reclassify_NoJobTypeSelected", resourceCulture);
            }
        }
        
        public static string RouteJob_Dialog_Reclassify_Title {
            get {
                return ResourceManager.GetString("RouteJob_Dialog_Reclassify_Title", resourceCulture);
            }
        }
        
        public static string RouteJobView_DrivingToCustomer {
            get {
                return ResourceManager.GetString("RouteJobView_DrivingToCustomer", resourceCulture);
            }
        }
        
        public static string RouteJobView_WorkingAtCustomer {
            get {
                return ResourceManager.GetString("RouteJobView_WorkingAtCustomer", resourceCulture);
            }
        }
        
        public static string RouteJobView_WorkingAtDisposal {
            get {
                return ResourceManager.GetString("RouteJobView_WorkingAtDisposal", resourceCulture);
            }
        }
        
        public static string RouteListRow_Header_Date {
            get {
                return ResourceManager.GetString("RouteListRow_Header_Date", resourceCulture);
            }
        }
        
        public static string RouteListRow_Header_Description {
            get {
                return ResourceManager.GetString("RouteListRow_Header_Description", resourceCulture);
            }
        }
        
        public static string RouteListRow_Header_Notes {
            get {
                return ResourceManager.GetString("RouteListRow_Header_Notes", resourceCulture);
            }
        }
        
        public static string RouteListRow_Header_PendingVisits {
            get {
                return ResourceManager.GetString("RouteListRow_Header_PendingVisits", resourceCulture);
            }
        }
        
        public static string RouteListRow_Header_RouteNumber {
            get {
                return ResourceManager.GetString("RouteListRow_Header_RouteNumber", resourceCulture);
            }
        }
        
        public static string RouteListRow_Header_TotalVisits {
            get {
                return ResourceManager.GetString("RouteListRow_Header_TotalVisits", resourceCulture);
            }
        }
        
        public static string RoutePreviewModeEnabled {
            get {
                return ResourceManager.GetString("RoutePreviewModeEnabled", resourceCulture);
            }
        }
        
        public static string RoutePreviewModeEnabled_Description {
            get {
                return ResourceManager.GetString("RoutePreviewModeEnabled_Description", resourceCulture);
            }
        }
        
        public static string RouteResequence {
            get {
                return ResourceManager.GetString("RouteResequence", resourceCulture);
            }
        }
        
        public static string RouteView_Button_Complete {
            get {
                return ResourceManager.GetString("RouteView_Button_Complete", resourceCulture);
            }
        }
        
        public static string RouteView_Button_Event {
            get {
                return ResourceManager.GetString("RouteView_Button_Event", resourceCulture);
            }
        }
        
        public static string RouteView_Button_HideCommute {
            get {
                return ResourceManager.GetString("RouteView_Button_HideCommute", resourceCulture);
            }
        }
        
        public static string RouteView_Button_Logout {
            get {
                return ResourceManager.GetString("RouteView_Button_Logout", resourceCulture);
            }
        }
        
        public static string RouteView_Button_Messages {
            get {
                return ResourceManager.GetString("RouteView_Button_Messages", resourceCulture);
            }
        }
        
        public static string RouteView_Button_MessagesInitial {
            get {
                return ResourceManager.GetString("RouteView_Button_MessagesInitial", resourceCulture);
            }
        }
        
        public static string RouteView_Button_RouteMapTitle {
            get {
                return ResourceManager.GetString("RouteView_Button_RouteMapTitle", resourceCulture);
            }
        }
        
        public static string RouteView_Button_ShowCommute {
            get {
                return ResourceManager.GetString("RouteView_Button_ShowCommute", resourceCulture);
            }
        }
        
        public static string RouteView_Button_StartBreak {
            get {
                return ResourceManager.GetString("RouteView_Button_StartBreak", resourceCulture);
            }
        }
        
        public static string RouteView_Button_TrackingOff {
            get {
                return ResourceManager.GetString("RouteView_Button_TrackingOff", resourceCulture);
            }
        }
        
        public static string RouteView_Button_TrackingOn {
            get {
                return ResourceManager.GetString("RouteView_Button_TrackingOn", resourceCulture);
            }
        }
        
        public static string RouteView_DriverFeedback_Label {
            get {
                return ResourceManager.GetString("RouteView_DriverFeedback_Label", resourceCulture);
            }
        }
        
        public static string RouteView_DriverFeedback_Title {
            get {
                return ResourceManager.GetString("RouteView_DriverFeedback_Title", resourceCulture);
            }
        }
        
        public static string RouteView_DriverInstructions_Title {
            get {
                return ResourceManager.GetString("RouteView_DriverInstructions_Title", resourceCulture);
            }
        }
        
        public static string RouteView_DriverMessageDialogue_Title {
            get {
                return ResourceManager.GetString("RouteView_DriverMessageDialogue_Title", resourceCulture);
            }
        }
        
        public static string RouteView_End {
            get {
                return ResourceManager.GetString("RouteView_End", resourceCulture);
            }
        }
        
        public static string RouteView_Notes {
            get {
                return ResourceManager.GetString("RouteView_Notes", resourceCulture);
            }
        }
        
        public static string RouteView_RecordGroupReject_Title {
            get {
                return ResourceManager.GetString("RouteView_RecordGroupReject_Title", resourceCulture);
            }
        }
        
        public static string RouteView_RecordVisitReject_Message {
            get {
                return ResourceManager.GetString("RouteView_RecordVisitReject_Message", resourceCulture);
            }
        }
        
        public static string RouteView_RecordVisitReject_Title {
            get {
                return ResourceManager.GetString("RouteView_RecordVisitReject_Title", resourceCulture);
            }
        }
        
        public static string RouteView_RouteJobDriverMessageDialogue_Title {
            get {
                return ResourceManager.GetString("RouteView_RouteJobDriverMessageDialogue_Title", resourceCulture);
            }
        }
        
        public static string RouteView_RouteJobNotes {
            get {
                return ResourceManager.GetString("RouteView_RouteJobNotes", resourceCulture);
            }
        }
        
        public static string RouteView_RouteJobNotes_Title {
            get {
                return ResourceManager.GetString("RouteView_RouteJobNotes_Title", resourceCulture);
            }
        }
        
        public static string RouteView_RouteJobPONumber_Label {
            get {
                return ResourceManager.GetString("RouteView_RouteJobPONumber_Label", resourceCulture);
            }
        }
        
        public static string RouteView_RouteJobReleaseNumber_Label {
            get {
                return ResourceManager.GetString("RouteView_RouteJobReleaseNumber_Label", resourceCulture);
            }
        }
        
        public static string RouteView_RouteVisitDriverMessageDialogue_Title {
            get {
                return ResourceManager.GetString("RouteView_RouteVisitDriverMessageDialogue_Title", resourceCulture);
            }
        }
        
        public static string RouteView_RouteVisitNotes {
            get {
                return ResourceManager.GetString("RouteView_RouteVisitNotes", resourceCulture);
            }
        }
        
        public static string RouteView_RouteVisitNotes_FeedbackHint {
            get {
                return ResourceManager.GetString("RouteView_RouteVisitNotes_FeedbackHint", resourceCulture);
            }
        }
        
        public static string RouteView_RouteVisitNotes_Title {
            get {
                return ResourceManager.GetString("RouteView_RouteVisitNotes_Title", resourceCulture);
            }
        }
        
        public static string RouteView_SiteOrderNotes {
            get {
                return ResourceManager.GetString("RouteView_SiteOrderNotes", resourceCulture);
            }
        }
        
        public static string RouteView_Start {
            get {
                return ResourceManager.GetString("RouteView_Start", resourceCulture);
            }
        }
        
        public static string RouteView_Title {
            get {
                return ResourceManager.GetString("RouteView_Title", resourceCulture);
            }
        }
        
        public static string RouteView_TitleInitial {
            get {
                return ResourceManager.GetString("RouteView_TitleInitial", resourceCulture);
            }
        }
        
        public static string RouteVisit {
            get {
                return ResourceManager.GetString("RouteVisit", resourceCulture);
            }
        }
        
        public static string RouteVisitConfirmationSummary {
            get {
                return ResourceManager.GetString("RouteVisitConfirmationSummary", resourceCulture);
            }
        }
        
        public static string RouteVisitRejectView_Images_DeletePhotoConfirmationMessage {
            get {
                return ResourceManager.GetString("RouteVisitRejectView_Images_DeletePhotoConfirmationMessage", resourceCulture);
            }
        }
        
        public static string RouteVisitRejectView_Images_DeletePhotoConfirmationTitle {
            get {
                return ResourceManager.GetString("RouteVisitRejectView_Images_DeletePhotoConfirmationTitle", resourceCulture);
            }
        }
        
        public static string RouteVisitsRejectView_Callout_Title {
            get {
                return ResourceManager.GetString("RouteVisitsRejectView_Callout_Title", resourceCulture);
            }
        }
        
        public static string RouteVisitsRejectView_DistanceAscending {
            get {
                return ResourceManager.GetString("RouteVisitsRejectView_DistanceAscending", resourceCulture);
            }
        }
        
        public static string RouteVisitsRejectView_DistanceDescending {
            get {
                return ResourceManager.GetString("RouteVisitsRejectView_DistanceDescending", resourceCulture);
            }
        }
        
        public static string RouteVisitsRejectView_Filters {
            get {
                return ResourceManager.GetString("RouteVisitsRejectView_Filters", resourceCulture);
            }
        }
        
        public static string RouteVisitsRejectView_HouseNumber {
            get {
                return ResourceManager.GetString("RouteVisitsRejectView_HouseNumber", resourceCulture);
            }
        }
        
        public static string RouteVisitsRejectView_List_Header {
            get {
                return ResourceManager.GetString("RouteVisitsRejectView_List_Header", resourceCulture);
            }
        }
        
        public static string RouteVisitsRejectView_NoVisitSelected {
            get {
                return ResourceManager.GetString("RouteVisitsRejectView_NoVisitSelected", resourceCulture);
            }
        }
        
        public static string RouteVisitsRejectView_Position {
            get {
                return ResourceManager.GetString("RouteVisitsRejectView_Position", resourceCulture);
            }
        }
        
        public static string RouteVisitsRejectView_RejectReason {
            get {
                return ResourceManager.GetString("RouteVisitsRejectView_RejectReason", resourceCulture);
            }
        }
        
        public static string RouteVisitsRejectView_SelectReason {
            get {
                return ResourceManager.GetString("RouteVisitsRejectView_SelectReason", resourceCulture);
            }
        }
        
        public static string RouteVisitsRejectView_SelectStreet {
            get {
                return ResourceManager.GetString("RouteVisitsRejectView_SelectStreet", resourceCulture);
            }
        }
        
        public static string RouteVisitsRejectView_SortBy {
            get {
                return ResourceManager.GetString("RouteVisitsRejectView_SortBy", resourceCulture);
            }
        }
        
        public static string RouteVisitsRejectView_StreetName {
            get {
                return ResourceManager.GetString("RouteVisitsRejectView_StreetName", resourceCulture);
            }
        }
        
        public static string RouteVisitsRejectView_Title {
            get {
                return ResourceManager.GetString("RouteVisitsRejectView_Title", resourceCulture);
            }
        }
        
        public static string Save {
            get {
                return ResourceManager.GetString("Save", resourceCulture);
            }
        }
        
        public static string SaveChanges {
            get {
                return ResourceManager.GetString("SaveChanges", resourceCulture);
            }
        }
        
        public static string Scan {
            get {
                return ResourceManager.GetString("Scan", resourceCulture);
            }
        }
        
        public static string ScannedItemsCount {
            get {
                return ResourceManager.GetString("ScannedItemsCount", resourceCulture);
            }
        }
        
        public static string ScannedItemsDetailsSummary {
            get {
                return ResourceManager.GetString("ScannedItemsDetailsSummary", resourceCulture);
            }
        }
        
        public static string ScannedItemView_Title {
            get {
                return ResourceManager.GetString("ScannedItemView_Title", resourceCulture);
            }
        }
        
        public static string Scanner {
            get {
                return ResourceManager.GetString("Scanner", resourceCulture);
            }
        }
        
        public static string Schedule_JobContextMenu_Close {
            get {
                return ResourceManager.GetString("Schedule_JobContextMenu_Close", resourceCulture);
            }
        }
        
        public static string Schedule_JobContextMenu_CompleteDescription {
            get {
                return ResourceManager.GetString("Schedule_JobContextMenu_CompleteDescription", resourceCulture);
            }
        }
        
        public static string Schedule_JobContextMenu_DestinationTurnByTurn_Description {
            get {
                return ResourceManager.GetString("Schedule_JobContextMenu_DestinationTurnByTurn_Description", resourceCulture);
            }
        }
        
        public static string Schedule_JobContextMenu_DisposalDescription {
            get {
                return ResourceManager.GetString("Schedule_JobContextMenu_DisposalDescription", resourceCulture);
            }
        }
        
        public static string Schedule_JobContextMenu_FindOnMapDescription {
            get {
                return ResourceManager.GetString("Schedule_JobContextMenu_FindOnMapDescription", resourceCulture);
            }
        }
        
        public static string Schedule_JobContextMenu_JobActions {
            get {
                return ResourceManager.GetString("Schedule_JobContextMenu_JobActions", resourceCulture);
            }
        }
        
        public static string Schedule_JobContextMenu_JobHasNoGPS {
            get {
                return ResourceManager.GetString("Schedule_JobContextMenu_JobHasNoGPS", resourceCulture);
            }
        }
        
        public static string Schedule_JobContextMenu_LabelDescription {
            get {
                return ResourceManager.GetString("Schedule_JobContextMenu_LabelDescription", resourceCulture);
            }
        }
        
        public static string Schedule_JobContextMenu_NavigateDescription {
            get {
                return ResourceManager.GetString("Schedule_JobContextMenu_NavigateDescription", resourceCulture);
            }
        }
        
        public static string Schedule_JobContextMenu_OpenJobDescription {
            get {
                return ResourceManager.GetString("Schedule_JobContextMenu_OpenJobDescription", resourceCulture);
            }
        }
        
        public static string Schedule_JobContextMenu_PicturesDescription {
            get {
                return ResourceManager.GetString("Schedule_JobContextMenu_PicturesDescription", resourceCulture);
            }
        }
        
        public static string Schedule_JobContextMenu_RejectDescription {
            get {
                return ResourceManager.GetString("Schedule_JobContextMenu_RejectDescription", resourceCulture);
            }
        }
        
        public static string Schedule_JobContextMenu_SourceTurnByTurn_Description {
            get {
                return ResourceManager.GetString("Schedule_JobContextMenu_SourceTurnByTurn_Description", resourceCulture);
            }
        }
        
        public static string Schedule_JobContextMenu_StreetView_Description {
            get {
                return ResourceManager.GetString("Schedule_JobContextMenu_StreetView_Description", resourceCulture);
            }
        }
        
        public static string Schedule_JobContextMenu_TurnByTurn_Description {
            get {
                return ResourceManager.GetString("Schedule_JobContextMenu_TurnByTurn_Description", resourceCulture);
            }
        }
        
        public static string ScheduleJobListRow_TextView_SubTitle {
            get {
                return ResourceManager.GetString("ScheduleJobListRow_TextView_SubTitle", resourceCulture);
            }
        }
        
        public static string ScheduleJobListRow_TextView_Title {
            get {
                return ResourceManager.GetString("ScheduleJobListRow_TextView_Title", resourceCulture);
            }
        }
        
        public static string ScheduleJobPrintPreview_Action {
            get {
                return ResourceManager.GetString("ScheduleJobPrintPreview_Action", resourceCulture);
            }
        }
        
        public static string ScheduleJobPrintPreview_Container {
            get {
                return ResourceManager.GetString("ScheduleJobPrintPreview_Container", resourceCulture);
            }
        }
        
        public static string ScheduleJobPrintPreview_ContainerDescription {
            get {
                return ResourceManager.GetString("ScheduleJobPrintPreview_ContainerDescription", resourceCulture);
            }
        }
        
        public static string ScheduleJobPrintPreview_ContainerID {
            get {
                return ResourceManager.GetString("ScheduleJobPrintPreview_ContainerID", resourceCulture);
            }
        }
        
        public static string ScheduleJobPrintPreview_ContainerType {
            get {
                return ResourceManager.GetString("ScheduleJobPrintPreview_ContainerType", resourceCulture);
            }
        }
        
        public static string ScheduleJobPrintPreview_CustomerSigned {
            get {
                return ResourceManager.GetString("ScheduleJobPrintPreview_CustomerSigned", resourceCulture);
            }
        }
        
        public static string ScheduleJobPrintPreview_Date {
            get {
                return ResourceManager.GetString("ScheduleJobPrintPreview_Date", resourceCulture);
            }
        }
        
        public static string ScheduleJobPrintPreview_Driver {
            get {
                return ResourceManager.GetString("ScheduleJobPrintPreview_Driver", resourceCulture);
            }
        }
        
        public static string ScheduleJobPrintPreview_DriverName {
            get {
                return ResourceManager.GetString("ScheduleJobPrintPreview_DriverName", resourceCulture);
            }
        }
        
        public static string ScheduleJobPrintPreview_DutyOfCareTransferNote {
            get {
                return ResourceManager.GetString("ScheduleJobPrintPreview_DutyOfCareTransferNote", resourceCulture);
            }
        }
        
        public static string ScheduleJobPrintPreview_No {
            get {
                return ResourceManager.GetString("ScheduleJobPrintPreview_No", resourceCulture);
            }
        }
        
        public static string ScheduleJobPrintPreview_NoSignatureReason {
            get {
                return ResourceManager.GetString("ScheduleJobPrintPreview_NoSignatureReason", resourceCulture);
            }
        }
        
        public static string ScheduleJobPrintPreview_PrimaryContact {
            get {
                return ResourceManager.GetString("ScheduleJobPrintPreview_PrimaryContact", resourceCulture);
            }
        }
        
        public static string ScheduleJobPrintPreview_PrintedSignatureName {
            get {
                return ResourceManager.GetString("ScheduleJobPrintPreview_PrintedSignatureName", resourceCulture);
            }
        }
        
        public static string ScheduleJobPrintPreview_ProductDescription {
            get {
                return ResourceManager.GetString("ScheduleJobPrintPreview_ProductDescription", resourceCulture);
            }
        }
        
        public static string ScheduleJobPrintPreview_ProductID {
            get {
                return ResourceManager.GetString("ScheduleJobPrintPreview_ProductID", resourceCulture);
            }
        }
        
        public static string ScheduleJobPrintPreview_Quantity {
            get {
                return ResourceManager.GetString("ScheduleJobPrintPreview_Quantity", resourceCulture);
            }
        }
        
        public static string ScheduleJobPrintPreview_SIC {
            get {
                return ResourceManager.GetString("ScheduleJobPrintPreview_SIC", resourceCulture);
            }
        }
        
        public static string ScheduleJobPrintPreview_Signature {
            get {
                return ResourceManager.GetString("ScheduleJobPrintPreview_Signature", resourceCulture);
            }
        }
        
        public static string ScheduleJobPrintPreview_SiteAddress {
            get {
                return ResourceManager.GetString("ScheduleJobPrintPreview_SiteAddress", resourceCulture);
            }
        }
        
        public static string ScheduleJobPrintPreview_TicketNo {
            get {
                return ResourceManager.GetString("ScheduleJobPrintPreview_TicketNo", resourceCulture);
            }
        }
        
        public static string ScheduleJobPrintPreview_TimeOffSite {
            get {
                return ResourceManager.GetString("ScheduleJobPrintPreview_TimeOffSite", resourceCulture);
            }
        }
        
        public static string ScheduleJobPrintPreview_TimeOnSite {
            get {
                return ResourceManager.GetString("ScheduleJobPrintPreview_TimeOnSite", resourceCulture);
            }
        }
        
        public static string ScheduleJobPrintPreview_Title {
            get {
                return ResourceManager.GetString("ScheduleJobPrintPreview_Title", resourceCulture);
            }
        }
        
        public static string ScheduleJobPrintPreview_VehicleRegistration {
            get {
                return ResourceManager.GetString("ScheduleJobPrintPreview_VehicleRegistration", resourceCulture);
            }
        }
        
        public static string ScheduleJobPrintPreview_Waste {
            get {
                return ResourceManager.GetString("ScheduleJobPrintPreview_Waste", resourceCulture);
            }
        }
        
        public static string ScheduleJobPrintPreview_WasteRegulation {
            get {
                return ResourceManager.GetString("ScheduleJobPrintPreview_WasteRegulation", resourceCulture);
            }
        }
        
        public static string ScheduleJobPrintPreview_WasteRegulationNote {
            get {
                return ResourceManager.GetString("ScheduleJobPrintPreview_WasteRegulationNote", resourceCulture);
            }
        }
        
        public static string ScheduleJobPrintPreview_Yes {
            get {
                return ResourceManager.GetString("ScheduleJobPrintPreview_Yes", resourceCulture);
            }
        }
        
        public static string ScheduleListRow_Header_Description {
            get {
                return ResourceManager.GetString("ScheduleListRow_Header_Description", resourceCulture);
            }
        }
        
        public static string ScheduleListRow_Header_JobsRemaining {
            get {
                return ResourceManager.GetString("ScheduleListRow_Header_JobsRemaining", resourceCulture);
            }
        }
        
        public static string ScheduleListRow_Header_ScheduledDate {
            get {
                return ResourceManager.GetString("ScheduleListRow_Header_ScheduledDate", resourceCulture);
            }
        }
        
        public static string ScheduleListRow_Header_Status {
            get {
                return ResourceManager.GetString("ScheduleListRow_Header_Status", resourceCulture);
            }
        }
        
        public static string ScheduleListRow_Status_InProgress {
            get {
                return ResourceManager.GetString("ScheduleListRow_Status_InProgress", resourceCulture);
            }
        }
        
        public static string ScheduleListRow_Status_NotStarted {
            get {
                return ResourceManager.GetString("ScheduleListRow_Status_NotStarted", resourceCulture);
            }
        }
        
        public static string ScheduleResequence {
            get {
                return ResourceManager.GetString("ScheduleResequence", resourceCulture);
            }
        }
        
        public static string ScheduleRoutePathBetweenMapsPointsEnabled {
            get {
                return ResourceManager.GetString("ScheduleRoutePathBetweenMapsPointsEnabled", resourceCulture);
            }
        }
        
        public static string ScheduleRoutePathBetweenMapsPointsEnabled_Description {
            get {
                return ResourceManager.GetString("ScheduleRoutePathBetweenMapsPointsEnabled_Description", resourceCulture);
            }
        }
        
        public static string ScheduleView_ActionButton_Complete {
            get {
                return ResourceManager.GetString("ScheduleView_ActionButton_Complete", resourceCulture);
            }
        }
        
        public static string ScheduleView_ActionButton_CompleteJob {
            get {
                return ResourceManager.GetString("ScheduleView_ActionButton_CompleteJob", resourceCulture);
            }
        }
        
        public static string ScheduleView_ActionButton_DoJob {
            get {
                return ResourceManager.GetString("ScheduleView_ActionButton_DoJob", resourceCulture);
            }
        }
        
        public static string ScheduleView_ActionButton_Event {
            get {
                return ResourceManager.GetString("ScheduleView_ActionButton_Event", resourceCulture);
            }
        }
        
        public static string ScheduleView_ActionButton_Event_RecordBlockageEvent {
            get {
                return ResourceManager.GetString("ScheduleView_ActionButton_Event_RecordBlockageEvent", resourceCulture);
            }
        }
        
        public static string ScheduleView_ActionButton_Event_RecordDisposalEvent {
            get {
                return ResourceManager.GetString("ScheduleView_ActionButton_Event_RecordDisposalEvent", resourceCulture);
            }
        }
        
        public static string ScheduleView_ActionButton_Event_RecordMiscEvent {
            get {
                return ResourceManager.GetString("ScheduleView_ActionButton_Event_RecordMiscEvent", resourceCulture);
            }
        }
        
        public static string ScheduleView_ActionButton_Event_RecordRefuelEvent {
            get {
                return ResourceManager.GetString("ScheduleView_ActionButton_Event_RecordRefuelEvent", resourceCulture);
            }
        }
        
        public static string ScheduleView_ActionButton_Event_ViewHistoryEvent {
            get {
                return ResourceManager.GetString("ScheduleView_ActionButton_Event_ViewHistoryEvent", resourceCulture);
            }
        }
    }
}
