#pragma warning disable CS8981
namespace SYNOLIO.Mobile.Client.Resources
{
    /// <summary>
    /// The manifest base name below is a literal string, so renaming or moving this class does not
    /// change which resources are read; renaming the embedded resource instead would make GetString
    /// throw MissingManifestResourceException on first use.
    /// </summary>
    public class strings
    {
        /// <summary>
        /// Holds the single manager after the first read of ResourceManager; being static, it is
        /// shared by every property in the class.
        /// </summary>
        private static global::System.Resources.ResourceManager resourceMan;

        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                // Created on first use, so nothing is loaded until some string is actually read.
                if (resourceMan == null)
                {
                    // The given assembly is searched for the neutral resources; culture-specific
                    // values come from its satellite assemblies, falling back through parent
                    // cultures to the neutral ones.
                    resourceMan = new global::System.Resources.ResourceManager("SYNOLIO.Mobile.Client.Resources.strings", typeof(strings).Assembly);
                }
                // ResourceManager keeps the resource sets it has loaded per culture, so repeated
                // property reads do not reload the resources.
                return resourceMan;
            }
        }

        /// <summary>
        /// Left null, GetString uses the thread's CurrentUICulture on each call; once set, it
        /// overrides that for every property here, so one assignment switches the language of all
        /// these strings.
        /// </summary>
        public static global::System.Globalization.CultureInfo Culture { get; set; }

        /// <summary>
        /// Every property below follows this pattern: the key is the property name spelt exactly
        /// the same, lookup is case-sensitive by default, and GetString returns null when no
        /// culture in the fallback chain has the key, so callers can receive null rather than an
        /// exception.
        /// </summary>
        public static string BeingRegisteredWith => ResourceManager.GetString("BeingRegisteredWith", Culture);

        public static string BeingUnregisteredWith => ResourceManager.GetString("BeingUnregisteredWith", Culture);

        public static string CantConnect => ResourceManager.GetString("CantConnect", Culture);

        public static string CompletingItemOfTypeWithId => ResourceManager.GetString("CompletingItemOfTypeWithId", Culture);

        public static string ConfirmingCancelForItemWithIt => ResourceManager.GetString("ConfirmingCancelForItemWithIt", Culture);

        public static string ConnectionError => ResourceManager.GetString("ConnectionError", Culture);
        public static string ConnectionErrorHeader => ResourceManager.GetString("ConnectionErrorHeader", Culture);
        public static string CouldNotDownloadFromServerBecauseWorkingOffline => ResourceManager.GetString("CouldNotDownloadFromServerBecauseWorkingOffline", Culture);

        public static string CouldNotNotifyServerAboutReceiptBecauseWorkingOffline => ResourceManager.GetString("CouldNotNotifyServerAboutReceiptBecauseWorkingOffline", Culture);

        public static string DeletingFile => ResourceManager.GetString("DeletingFile", Culture);

        public static string DownloadingFromServer => ResourceManager.GetString("DownloadingFromServer", Culture);

        public static string EmptyEntityWillBeDeletedAndDownloadedAgain => ResourceManager.GetString("EmptyEntityWillBeDeletedAndDownloadedAgain", Culture);

        public static string EmptyFileWillBeDeleted => ResourceManager.GetString("EmptyFileWillBeDeleted", Culture);

        public static string EntryAlreadyExistedInPathWillBeOverwritten => ResourceManager.GetString("EntryAlreadyExistedInPathWillBeOverwritten", Culture);

        public static string EntryAlreadyExistedWasOverwritten => ResourceManager.GetString("EntryAlreadyExistedWasOverwritten", Culture);

        public static string ErrorOccurredTryingToNotifyServerOfItemsReceived => ResourceManager.GetString("ErrorOccurredTryingToNotifyServerOfItemsReceived", Culture);

        public static string ErrorOccurredTryingToPersistInboundEntities => ResourceManager.GetString("ErrorOccurredTryingToPersistInboundEntities", Culture);

        public static string ErrorOccurredTryingToPullItemsToInboundQueue => ResourceManager.GetString("ErrorOccurredTryingToPullItemsToInboundQueue", Culture);

        public static string ExceptionDuringPoll => ResourceManager.GetString("ExceptionDuringPoll", Culture);

        public static string FailedToExecuteTakePhoto => ResourceManager.GetString("FailedToExecuteTakePhoto", Culture);

        public static string FileAlreadyExistedWasOverwritten => ResourceManager.GetString("FileAlreadyExistedWasOverwritten", Culture);

        public static string GetAbsolutePathReturnedEmpty => ResourceManager.GetString("GetAbsolutePathReturnedEmpty", Culture);

        public static string Idle => ResourceManager.GetString("Idle", Culture);

        /// <summary>
        /// InvalidDevicePin sits in this first run of properties, while related keys such as
        /// InvalidLoginAttempt are in the second run, so when adding a key, search both runs.
        /// </summary>
        public static string InvalidDevicePin => ResourceManager.GetString("InvalidDevicePin", Culture);

        public static string LoadFileFailed => ResourceManager.GetString("LoadFileFailed", Culture);

        public static string LoadingInboundData => ResourceManager.GetString("LoadingInboundData", Culture);

        public static string LoadingOutboundData => ResourceManager.GetString("LoadingOutboundData", Culture);

        public static string LoginFailed => ResourceManager.GetString("LoginFailed", Culture);

        public static string NoFolderFoundNoPicturesTransferred => ResourceManager.GetString("NoFolderFoundNoPicturesTransferred", Culture);

        public static string NotifiedServerClearingQueue => ResourceManager.GetString("NotifiedServerClearingQueue", Culture);

        public static string NotifyingServerAboutReceiptOfCountItems => ResourceManager.GetString("NotifyingServerAboutReceiptOfCountItems", Culture);

        public static string NotifyingServerOfReceivedItems => ResourceManager.GetString("NotifyingServerOfReceivedItems", Culture);

        public static string ProblemSendingItemOfTypeToServer => ResourceManager.GetString("ProblemSendingItemOfTypeToServer", Culture);

        public static string ReceivedCountItemsFromServer => ResourceManager.GetString("ReceivedCountItemsFromServer", Culture);

        public static string RejectingItemOfTypeWithId => ResourceManager.GetString("RejectingItemOfTypeWithId", Culture);

        public static string RequestingInboundItems => ResourceManager.GetString("RequestingInboundItems", Culture);

        public static string SendingOutboundItems => ResourceManager.GetString("SendingOutboundItems", Culture);

        public static string SentItemsToServer => ResourceManager.GetString("SentItemsToServer", Culture);

        public static string ServerHasNoNewItems => ResourceManager.GetString("ServerHasNoNewItems", Culture);
            /// <summary>
            /// A second run of properties starts here, again in ordinal key order like the first
            /// run from BeingRegisteredWith to ServerHasNoNewItems; ordinal order puts uppercase
            /// before lowercase, so CANCEL precedes CannotSetupDemoDemoNameRequired. A key already
            /// present in either run cannot be added again, because duplicate property names in one
            /// class do not compile.
            /// </summary>
            public static string All => ResourceManager.GetString("All", Culture);
        /// <summary>
        /// Most setting keys in this run come in pairs, NAME and NAME_Description, read through two
        /// separate properties; the two lookups are independent, so a missing description gives
        /// null without affecting the name.
        /// </summary>
        public static string ApplicationImage => ResourceManager.GetString("ApplicationImage", Culture);
        public static string ApplicationImage_Description => ResourceManager.GetString("ApplicationImage_Description", Culture);
        public static string ApplicationName => ResourceManager.GetString("ApplicationName", Culture);
        public static string ApplicationName_Description => ResourceManager.GetString("ApplicationName_Description", Culture);
        public static string AttemptingLoginForUser => ResourceManager.GetString("AttemptingLoginForUser", Culture);
        /// <summary>
        /// Looked up in capitals; with the default case-sensitive lookup, an entry named Cancel
        /// would not match.
        /// </summary>
        public static string CANCEL => ResourceManager.GetString("CANCEL", Culture);
        public static string CannotSetupDemoDemoNameRequired => ResourceManager.GetString("CannotSetupDemoDemoNameRequired", Culture);
        public static string ClientUpdate_UpdateAvailable => ResourceManager.GetString("ClientUpdate_UpdateAvailable", Culture);
        public static string ClientUpdate_UpdateDownloadInProgress => ResourceManager.GetString("ClientUpdate_UpdateDownloadInProgress", Culture);
        public static string ClientUpdate_UpdateDownloadPaused => ResourceManager.GetString("ClientUpdate_UpdateDownloadPaused", Culture);
        public static string ClientUpdate_UpdateDownloaded => ResourceManager.GetString("ClientUpdate_UpdateDownloaded", Culture);
        public static string ClientUpdate_UpdateNotAvailable => ResourceManager.GetString("ClientUpdate_UpdateNotAvailable", Culture);
        public static string Confirm => ResourceManager.GetString("Confirm", Culture);
        /// <summary>
        /// The underscores are part of one flat key string; ResourceManager does not treat the
        /// DeviceLocation prefix as a section.
        /// </summary>
        public static string DeviceLocation_General_UpdateFrequencyInMilliseconds => ResourceManager.GetString("DeviceLocation_General_UpdateFrequencyInMilliseconds", Culture);
        public static string DeviceLocation_General_UpdateFrequencyInMilliseconds_Description => ResourceManager.GetString("DeviceLocation_General_UpdateFrequencyInMilliseconds_Description", Culture);
        public static string DeviceLocation_SpeedTracking_Enabled => ResourceManager.GetString("DeviceLocation_SpeedTracking_Enabled", Culture);
        public static string DeviceLocation_SpeedTracking_Enabled_Description => ResourceManager.GetString("DeviceLocation_SpeedTracking_Enabled_Description", Culture);
        public static string DeviceLocation_SpeedTracking_MinSpeedInMetresForDisabledUI => ResourceManager.GetString("DeviceLocation_SpeedTracking_MinSpeedInMetresForDisabledUI", Culture);
        public static string DeviceLocation_SpeedTracking_MinSpeedInMetresForDisabledUI_Description => ResourceManager.GetString("DeviceLocation_SpeedTracking_MinSpeedInMetresForDisabledUI_Description", Culture);
        public static string DeviceLocation_ValidLocationAgeInMilliseconds => ResourceManager.GetString("DeviceLocation_ValidLocationAgeInMilliseconds", Culture);
        public static string DeviceLocation_ValidLocationAgeInMilliseconds_Description => ResourceManager.GetString("DeviceLocation_ValidLocationAgeInMilliseconds_Description", Culture);
        public static string DeviceLocation_VehicleTrail_Enabled => ResourceManager.GetString("DeviceLocation_VehicleTrail_Enabled", Culture);
        public static string DeviceLocation_VehicleTrail_Enabled_Description => ResourceManager.GetString("DeviceLocation_VehicleTrail_Enabled_Description", Culture);
        public static string DeviceLocation_VehicleTrail_FrequencyInMilliseconds => ResourceManager.GetString("DeviceLocation_VehicleTrail_FrequencyInMilliseconds", Culture);
        public static string DeviceLocation_VehicleTrail_FrequencyInMilliseconds_Description => ResourceManager.GetString("DeviceLocation_VehicleTrail_FrequencyInMilliseconds_Description", Culture);
        public static string EntityDownloadTimeout => ResourceManager.GetString("EntityDownloadTimeout", Culture);
        public static string EntityDownloadTimeout_Description => ResourceManager.GetString("EntityDownloadTimeout_Description", Culture);
        public static string EntitySendFailMaxResendLimit => ResourceManager.GetString("EntitySendFailMaxResendLimit", Culture);
        public static string EntitySendFailMaxResendLimit_Description => ResourceManager.GetString("EntitySendFailMaxResendLimit_Description", Culture);
        public static string EntitySendFailResendInterval => ResourceManager.GetString("EntitySendFailResendInterval", Culture);
        public static string EntitySendFailResendInterval_Description => ResourceManager.GetString("EntitySendFailResendInterval_Description", Culture);
        public static string EntityUploadTimeout => ResourceManager.GetString("EntityUploadTimeout", Culture);
        public static string EntityUploadTimeout_Description => ResourceManager.GetString("EntityUploadTimeout_Description", Culture);
        public static string Error => ResourceManager.GetString("Error", Culture);
        public static string FailedToRefreshImages => ResourceManager.GetString("FailedToRefreshImages", Culture);
        public static string InitialisationError => ResourceManager.GetString("InitialisationError", Culture);
        public static string InitialisationErrorText => ResourceManager.GetString("InitialisationErrorText", Culture);
        public static string InvalidLoginAttempt => ResourceManager.GetString("InvalidLoginAttempt", Culture);
        public static string IsDemoFeaturesActive => ResourceManager.GetString("IsDemoFeaturesActive", Culture);
        public static string IsDemoFeaturesActive_Description => ResourceManager.GetString("IsDemoFeaturesActive_Description", Culture);
        public static string IsMobileDisposalTicketNumberMandatory => ResourceManager.GetString("IsMobileDisposalTicketNumberMandatory", Culture);
        public static string IsMobileDisposalTicketNumberMandatory_Description => ResourceManager.GetString("IsMobileDisposalTicketNumberMandatory_Description", Culture);
        public static string IsQuickCompleteJobEnabled => ResourceManager.GetString("IsQuickCompleteJobEnabled", Culture);
        public static string IsQuickCompleteJobEnabled_Description => ResourceManager.GetString("IsQuickCompleteJobEnabled_Description", Culture);
        public static string IsYardLocationMandatory => ResourceManager.GetString("IsYardLocationMandatory", Culture);
        public static string IsYardLocationMandatory_Description => ResourceManager.GetString("IsYardLocationMandatory_Description", Culture);
        public static string LastKnownUser => ResourceManager.GetString("LastKnownUser", Culture);
        public static string LoadingDemo => ResourceManager.GetString("LoadingDemo", Culture);
        public static string LocationServiceWarning_Message => ResourceManager.GetString("LocationServiceWarning_Message", Culture);
        /// <summary>
        /// This key spells its words differently from LocationServiceWarning_Message above, so the
        /// two are looked up independently and cannot be built from a shared prefix; each must
        /// match its resource entry character for character.
        /// </summary>
        public static string LocationServicesWarninig_Message_Title => ResourceManager.GetString("LocationServicesWarninig_Message_Title", Culture);
        public static string LogFilePath => ResourceManager.GetString("LogFilePath", Culture);
        public static string LogFilePath_Description => ResourceManager.GetString("LogFilePath_Description", Culture);
        public static string LoginPleaseWait => ResourceManager.GetString("LoginPleaseWait", Culture);
        public static string LoginTimeout => ResourceManager.GetString("LoginTimeout", Culture);
        public static string LoginTimeout_Description => ResourceManager.GetString("LoginTimeout_Description", Culture);
        public static string ManuallyLiftedBeforeConfirmation => ResourceManager.GetString("ManuallyLiftedBeforeConfirmation", Culture);
        public static string ManuallyLiftedBeforeConfirmationLiftText => ResourceManager.GetString("ManuallyLiftedBeforeConfirmationLiftText", Culture);
        public static string MaxLoginAttempts => ResourceManager.GetString("MaxLoginAttempts", Culture);
        public static string MaxLoginAttempts_Description => ResourceManager.GetString("MaxLoginAttempts_Description", Culture);
        public static string MaximumLoginAttemptsExceeded => ResourceManager.GetString("MaximumLoginAttemptsExceeded", Culture);
        public static string NoNetworkLoggingInOffline => ResourceManager.GetString("NoNetworkLoggingInOffline", Culture);
        public static string Notice => ResourceManager.GetString("Notice", Culture);
        public static string PassedLoginCheck => ResourceManager.GetString("PassedLoginCheck", Culture);
        public static string PersistentStoragePath => ResourceManager.GetString("PersistentStoragePath", Culture);
        public static string PersistentStoragePath_Description => ResourceManager.GetString("PersistentStoragePath_Description", Culture);
        public static string PollingPeriod => ResourceManager.GetString("PollingPeriod", Culture);
        public static string PollingPeriod_Description => ResourceManager.GetString("PollingPeriod_Description", Culture);
        public static string RegisterDeviceTimeout => ResourceManager.GetString("RegisterDeviceTimeout", Culture);
        public static string RegisterDeviceTimeout_Description => ResourceManager.GetString("RegisterDeviceTimeout_Description", Culture);
        /// <summary>
        /// Unlike EntityDownloadTimeout above, this key has no _Description companion property in
        /// this class, so nothing here reads a description for it.
        /// </summary>
        public static string RouteEntityDownloadTimeout => ResourceManager.GetString("RouteEntityDownloadTimeout", Culture);
        public static string SendOutboundItemsIndividually => ResourceManager.GetString("SendOutboundItemsIndividually", Culture);
        public static string SendOutboundItemsIndividually_Description => ResourceManager.GetString("SendOutboundItemsIndividually_Description", Culture);
        public static string ServerAddress => ResourceManager.GetString("ServerAddress", Culture);
        public static string ServerAddress_Description => ResourceManager.GetString("ServerAddress_Description", Culture);
        public static string SettingsSaved => ResourceManager.GetString("SettingsSaved", Culture);
        public static string ShowPaymentInfoOnMobile => ResourceManager.GetString("ShowPaymentInfoOnMobile", Culture);
        public static string ShowPaymentInfoOnMobile_Description => ResourceManager.GetString("ShowPaymentInfoOnMobile_Description", Culture);
        public static string SnoozePeriod => ResourceManager.GetString("SnoozePeriod", Culture);
        public static string SnoozePeriod_Description => ResourceManager.GetString("SnoozePeriod_Description", Culture);
        public static string StopListStorageLocation => ResourceManager.GetString("StopListStorageLocation", Culture);
        public static string StopListStorageLocation_Description => ResourceManager.GetString("StopListStorageLocation_Description", Culture);
        public static string Success => ResourceManager.GetString("Success", Culture);
        public static string SyncingSignature => ResourceManager.GetString("SyncingSignature", Culture);
        public static string SystemDiagnosticsResultInfo => ResourceManager.GetString("SystemDiagnosticsResultInfo", Culture);
        public static string SystemDiagnosticsResultsTitle => ResourceManager.GetString("SystemDiagnosticsResultsTitle", Culture);
        public static string UploadFailed => ResourceManager.GetString("UploadFailed", Culture);
        public static string UploadFailedDueToUnknownError => ResourceManager.GetString("UploadFailedDueToUnknownError", Culture);
        public static string UploadLogConfirmationText => ResourceManager.GetString("UploadLogConfirmationText", Culture);
        public static string UploadLogConfirmingWithUser => ResourceManager.GetString("UploadLogConfirmingWithUser", Culture);
        public static string UploadLogNotRequired => ResourceManager.GetString("UploadLogNotRequired", Culture);
        public static string UploadLogNotRequiredText => ResourceManager.GetString("UploadLogNotRequiredText", Culture);
        public static string UploadLogUploadCommencing => ResourceManager.GetString("UploadLogUploadCommencing", Culture);
        public static string UploadLogUploadComplete => ResourceManager.GetString("UploadLogUploadComplete", Culture);
        public static string UploadLogUploadFailedNotification => ResourceManager.GetString("UploadLogUploadFailedNotification", Culture);
        /// <summary>
        /// The only key in the class that starts with a lowercase letter; it comes last because
        /// ordinal order places lowercase after uppercase.
        /// </summary>
        public static string save_message => ResourceManager.GetString("save_message", Culture);
    }
}
