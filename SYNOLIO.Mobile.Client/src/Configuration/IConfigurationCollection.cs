/*
 * Holds the application's settings as one flat set of properties: server and polling values,
 * request timeouts, hardware integration, Bluetooth printer, device location, auto-logon, helper
 * login, map and telemetry options. Every member has a getter and setter except IsHelperLoginMode,
 * which is read-only here. IConfigurationHelper exposes an instance through its
 * ConfigurationCollection property, and IWindowsConfigurationCollection extends this contract with
 * serial GPS settings.
 */
using System;

namespace SYNOLIO.Mobile.Client.Configuration
{
    public interface IConfigurationCollection
    {
        string ApplicationName { get; set; }
        string ServerAddress { get; set; }
        int PollingPeriod { get; set; }
        int SnoozePeriod { get; set; }
        string LogFilePath { get; set; }
        int MaxLoginAttempts { get; set; }
        bool SendOutboundItemsIndividually { get; set; }

        // request timeouts - all in milliseconds
        int LoginTimeout { get; set; }
        int RegisterDeviceTimeout { get; set; }
        int EntityDownloadTimeout { get; set; }
        int EntityUploadTimeout { get; set; }
        int RouteEntityDownloadTimeout { get; set; }
        /// <summary>
        /// The milliseconds note above covers only the timeout group. From here on, units come from
        /// each name, such as seconds, minutes, hours or days.
        /// </summary>
        bool IsDemoFeaturesActive { get; set; }
        int EntitySendFailResendInterval { get; set; }
        int EntitySendFailMaxResendLimit { get; set; }
        bool IsHardwareIntegrationEnabled { get; set; }
        bool EnforceStopListSync { get; set; }

        /// <summary>
        /// Defaults to NotSet (0) unless the implementation assigns another value.
        /// </summary>
        HardwareServicesLocationEnum HardwareServicesLocation { get; set; }
        string HardwareIntegrationServerDomainName { get; set; }
        string HardwareIntegrationServerUserPassword { get; set; }
        string SettingsPassword { get; set; }
        string BluetoothPrinterDevice { get; set; }
        string BluetoothPrinterDeviceAddress { get; set; }
        int HardwareIntegrationProcessingFrequencyInSeconds { get; set; }
        int HardwareIntegrationAutoAcceptTimeoutInSeconds { get; set; }
        int HardwareIntegrationAcceptLiftsFromPreviousDayInMinutes { get; set; }
        string ERPServiceURL { get; set; }
        int DeviceLocation_General_UpdateFrequencyInMilliseconds { get; set; }
        bool DeviceLocation_SpeedTracking_Enabled { get; set; }
        int DeviceLocation_SpeedTracking_MinSpeedInMetresForDisabledUI { get; set; }
        int DeviceLocation_ValidLocationAgeInMilliseconds { get; set; }
        bool DeviceLocation_VehicleTrail_Enabled { get; set; }
        int DeviceLocation_VehicleTrail_FrequencyInMilliseconds { get; set; }
        bool IsAutoLogonEnabled { get; set; }
        int AutoLogonExpiryPeriodInHours { get; set; }
        bool IsApplicationConfigured { get; set; }
        bool IsAutomaticCrashReportingEnabled { get; set; }
        bool IsBaleScannerFlashLightOn { get; set; }
        int DefaultSentQueueArchiveInDays { get; set; }
        bool IsBaleScannerVisible { get; set; }
        bool IsCollectionViewCameraEnabled { get; set; }
        // geofence configuration
        int MaxGeofenceAllowed { get; set; }
        /// <summary>
        /// This member has no setter on this interface, so callers holding only this contract
        /// cannot assign it.
        /// </summary>
        bool IsHelperLoginMode { get; }
        string DvrApiUrl { get; set; }
        string DvrRtspAddress { get; set; }
        string HelperLogin_Username { get; set; }
        /// <summary>
        /// The helper-login route and vehicle ids are plain ints, not nullable, so zero is a
        /// possible value when unset.
        /// </summary>
        int HelperLogin_RouteId { get; set; }
        int HelperLogin_VehicleId { get; set; }
        bool IsRouteWasteTransferEventTriggered { get; set; }
        bool IsQuickCompleteJobEnabled { get; set; }
        bool ShowPaymentInfoOnMobile { get; set; }
        bool IsYardLocationMandatory { get; set; }
        bool IsMobileDisposalTicketNumberMandatory { get; set; }
        string UserName { get; set; }
        string DeviceId { get; set; }
        string StopListStorageLocation { get; set; }
        bool ShowPointsOfInterestOnMap { get; set; }
        /// <summary>
        /// This value is nullable, so "never synced" can be told apart from any real DateTime.
        /// </summary>
        DateTime? StopListSyncedTime { get; set; }
        bool NoManualLift { get; set; }
        string OpenTelemetryEndpoint { get; set; }
        string OpenTelemetryToken { get; set; }
        bool ReorderNearDisposalSites { get; set; }
    }
}
