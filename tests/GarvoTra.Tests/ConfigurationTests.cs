using System;
using System.IO;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Configuration;
using Xunit;

namespace GarvoTra.Tests
{
    public class ConfigurationTests
    {
        // IConfigurationCollection has no implementation in the framework; the app's lives in SYNOLIO.Mobile.GarvoTra.Client.
        class Settings : IConfigurationCollection
        {
            public string ApplicationName { get; set; } public string ServerAddress { get; set; } public int PollingPeriod { get; set; }
            public int SnoozePeriod { get; set; } public string LogFilePath { get; set; } public int MaxLoginAttempts { get; set; }
            public bool SendOutboundItemsIndividually { get; set; } public int LoginTimeout { get; set; } public int RegisterDeviceTimeout { get; set; }
            public int EntityDownloadTimeout { get; set; } public int EntityUploadTimeout { get; set; } public int RouteEntityDownloadTimeout { get; set; }
            public bool IsDemoFeaturesActive { get; set; } public int EntitySendFailResendInterval { get; set; }
            public int EntitySendFailMaxResendLimit { get; set; } public bool IsHardwareIntegrationEnabled { get; set; }
            public bool EnforceStopListSync { get; set; } public HardwareServicesLocationEnum HardwareServicesLocation { get; set; }
            public string HardwareIntegrationServerDomainName { get; set; } public string HardwareIntegrationServerUserPassword { get; set; }
            public string SettingsPassword { get; set; } public string BluetoothPrinterDevice { get; set; }
            public string BluetoothPrinterDeviceAddress { get; set; } public int HardwareIntegrationProcessingFrequencyInSeconds { get; set; }
            public int HardwareIntegrationAutoAcceptTimeoutInSeconds { get; set; } public int HardwareIntegrationAcceptLiftsFromPreviousDayInMinutes { get; set; }
            public string ERPServiceURL { get; set; } public int DeviceLocation_General_UpdateFrequencyInMilliseconds { get; set; }
            public bool DeviceLocation_SpeedTracking_Enabled { get; set; } public int DeviceLocation_SpeedTracking_MinSpeedInMetresForDisabledUI { get; set; }
            public int DeviceLocation_ValidLocationAgeInMilliseconds { get; set; } public bool DeviceLocation_VehicleTrail_Enabled { get; set; }
            public int DeviceLocation_VehicleTrail_FrequencyInMilliseconds { get; set; } public bool IsAutoLogonEnabled { get; set; }
            public int AutoLogonExpiryPeriodInHours { get; set; } public bool IsApplicationConfigured { get; set; }
            public bool IsAutomaticCrashReportingEnabled { get; set; } public bool IsBaleScannerFlashLightOn { get; set; }
            public int DefaultSentQueueArchiveInDays { get; set; } public bool IsBaleScannerVisible { get; set; }
            public bool IsCollectionViewCameraEnabled { get; set; } public int MaxGeofenceAllowed { get; set; } public string DvrApiUrl { get; set; }
            public string DvrRtspAddress { get; set; } public string HelperLogin_Username { get; set; } public int HelperLogin_RouteId { get; set; }
            public int HelperLogin_VehicleId { get; set; } public bool IsRouteWasteTransferEventTriggered { get; set; }
            public bool IsQuickCompleteJobEnabled { get; set; } public bool ShowPaymentInfoOnMobile { get; set; }
            public bool IsYardLocationMandatory { get; set; } public bool IsMobileDisposalTicketNumberMandatory { get; set; } public string UserName { get; set; }
            public string DeviceId { get; set; } public string StopListStorageLocation { get; set; } public bool ShowPointsOfInterestOnMap { get; set; }
            public DateTime? StopListSyncedTime { get; set; } public bool NoManualLift { get; set; } public string OpenTelemetryEndpoint { get; set; }
            public string OpenTelemetryToken { get; set; } public bool ReorderNearDisposalSites { get; set; } public bool IsHelperLoginMode => false;
        }

        const string Template = "<settings><setting key='ServerAddress' value='http://template' /><setting key='PollingPeriod' value='5' />"
            + "<setting key='HardwareServicesLocation' value='OnDevice' /></settings>";

        static SettingConfigurationHelper Helper(string path, Settings settings) =>
            new() { ConfigurationFilePath = path, ConfigurationCollection = settings, TemplateContentFactory = () => Template };

        [Fact]
        public void SavedValuesLoadBack()
        {
            var path = Path.GetTempFileName();
            File.WriteAllText(path, Template);
            var saved = new Settings { ServerAddress = "http://server", PollingPeriod = 45, HardwareServicesLocation = HardwareServicesLocationEnum.OnNetwork };
            var helper = Helper(path, saved);
            helper.Load();
            helper.Save();

            var loaded = new Settings();
            var reader = Helper(path, loaded);
            reader.Load();
            reader.Initialise();
            File.Delete(path);

            Assert.Equal((saved.ServerAddress, saved.PollingPeriod, saved.HardwareServicesLocation), (loaded.ServerAddress, loaded.PollingPeriod, loaded.HardwareServicesLocation));
            Assert.Contains(reader.GetSettings(), s => s.Key == "PollingPeriod" && s.Value == "45");
        }
    }
}
