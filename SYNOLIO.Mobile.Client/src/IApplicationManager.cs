/*
 * Central application contract. It holds the login state (token, user, vehicle, ERP and vehicle
 * identifiers), the service managers, and the sync, hardware and RTSP controls. It raises events
 * for data refresh, outbound errors, authorisation loss, hardware status and sync stop. It can be
 * initialised directly or from an IApplicationBootstrapper and a file system abstraction. It
 * covers login, post-login, helper login, logout, reinitialising, demo saving and online or
 * offline switching. As an IBroadcaster it also takes part in message broadcasting.
 */
using System;
using System.IO.Abstractions;
using System.Security.Policy;
using System.Threading.Tasks;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client.Broadcast;
using SYNOLIO.Mobile.Client.Configuration;
using SYNOLIO.Mobile.Client.Controller;
using SYNOLIO.Mobile.Client.DeviceInformation;
using SYNOLIO.Mobile.Client.HardwareIntegration;
using SYNOLIO.Mobile.Client.Images;
using SYNOLIO.Mobile.Client.IO;
using SYNOLIO.Mobile.Client.Log;
using SYNOLIO.Mobile.Client.Persistance;
using SYNOLIO.Mobile.Client.Persistance.Encryption;
using SYNOLIO.Mobile.Client.RTSP;
using SYNOLIO.Mobile.Client.Request;
using SYNOLIO.Mobile.Client.Request.Location;
using SYNOLIO.Mobile.Client.Sync;
using SYNOLIO.Mobile.Client.Sync.Handler;
using SYNOLIO.Mobile.Client.Update;
using SYNOLIO.Mobile.Entity;
using SYNOLIO.Mobile.Hardware.Services.Integration.Client.Messaging.v1;
using SYNOLIO.Security;
using SYNOLIO.Mobile.Client.Persistance.Backup;
using FileManager = SYNOLIO.Mobile.Client.IO.FileManager;
using StatusAwareMobileEntity = SYNOLIO.Mobile.Entity.StatusAwareMobileEntity;

namespace SYNOLIO.Mobile.Client
{
    public interface IApplicationManager : IBroadcaster
    {
        AuthenticationToken AuthToken { get; }

        string ApplicationName { get; }
        string ApplicationVersion { get; }
        /// <summary>
        /// This value is nullable and settable, so null means no route is queued for reload.
        /// </summary>
        int? ReloadRouteId { get; set; }
        bool ConfigurationInitialised { get; }
        string DemoName { get; set; }
        string DeviceName { get; }
        /// <summary>
        /// DeviceFriendlyName is settable while DeviceName is read-only. DeviceFriendlyNameFilePath
        /// gives the file path paired with the friendly name.
        /// </summary>
        string DeviceFriendlyName { get; set; }
        string DeviceFriendlyNameFilePath { get; }
        IAppStorageAccess AppStorageAccess { get; } 
        HardwareServicesConnectionStatus HWServicesConnectionStatus { get; }
        HardwareStatusEventEntity HWServicesHardwareStatus { get; }
        HardwareTriggeredEventEntity HWServicesHardwareTriggeredEvent { get; }
        IRtspManager RtspManager { get; }
        IImageService ImageService { get; }
        IFileManager FileManager { get; }
        IRequestManager RequestManager { get; }
        IMobileEntityManager EntityManager { get; }
        IHardwareIntegrationManager HardwareIntegrationManager { get; }

        bool IsDvrEnabled { get; }
        IDeviceService DeviceService { get; }
        IConnectivityService ConnectivityService { get; }

        event EventHandler<EntityEventArgs> AppDataNewOutboundError;
        /// <summary>
        /// GeofenceEvent is a property rather than an event, so any caller can replace or clear the
        /// whole delegate instead of only adding or removing handlers.
        /// </summary>
        EventHandler<GeofenceEventMetadata> GeofenceEvent { get; set; }
        event EventHandler AppDataRefreshed;
        event EventHandler Unauthorised;
        event EventHandler<HardwareServicesConnectionStatus> HWServicesConnectionStatusUpdated;
        event EventHandler<HardwareStatusEventEntity> HWServicesHardwareStatusUpdated;
        event EventHandler<HardwareTriggeredEventEntity> HWServicesHardwareTriggeredEventReceived;
        event EventHandler<StopListTriggeredEvent> HWServicesStopListTriggeredEventReceived;
        event EventHandler ServerSynchronisationStopped;

        bool IsDemo { get; set; }
        bool IsHardwareServicesConfigured { get; }
        bool IsLoginNetworkError { get; }
        bool IsAutoLoginAttempt { get; set; }
        bool IsFullSyncAttempt { get; set; }
        string LoggedInUsername { get; }
        IClientUpdateManager ClientUpdateManager { get; }
        BaseVehicleEntity LoggedInVehicle { get; }
        int LoggedInUserId { get; }
        string ERPIdentifier { get; }
        VehicleIdentifier VehicleIdentifier { get; }
        /// <summary>
        /// StopListPollingPeriod is nullable, so null is a distinct state from any period value.
        /// </summary>
        int? StopListPollingPeriod { get; set; }

        /// <summary>
        /// checks if user has permission to access this application and start the app. 
        /// </summary>
        Tuple<bool, LoginErrorType> AllowUserLogin(string username, string password);

        /// <summary>
        /// This is a method, separate from the Unauthorised event, that callers invoke directly.
        /// </summary>
        void OnUnauthorised();
        void ForceSync();
        void PauseSync();
        void ResumeSync();

        IConfigurationCollection GetConfiguration();
        string GetConfigurationTemplate();
        string GetFileDataDirectory();
        string GetWorkingDirectory();

        void Initialise();

        /// <summary>
        /// This overload receives the bootstrapper and an IFileSystem abstraction, so file access
        /// can be supplied by the caller rather than fixed.
        /// </summary>
        void Initialise(IApplicationBootstrapper bootstrapper, IFileSystem fileSystemImplementation);

        void ForceSyncForNewGuid(string guid);

        /// <summary>
        /// callingController defaults to null, so Logout can be called without a controller.
        /// </summary>
        void Logout(IController callingController = null);

        /// <summary>
        /// PerformPostLogin receives the encrypted password, not the plain one, and a flag marking
        /// whether the login was automatic.
        /// </summary>
        Task PerformPostLogin(IController loginController, string username, string encryptedPassword, bool isAutoLoginAttempt);

        void ShowHelperLogin(IController loginController);

        /// <summary>
        /// isManualReinitialize defaults to false, so a plain call counts as non-manual.
        /// </summary>
        void Reinitialise(bool isManualReinitialize=false);

        /// <summary>
        /// This overload adds an overwriteExisting flag. Both overloads signal completion through
        /// onComplete instead of a return value.
        /// </summary>
        void SaveDemo(string demoName, bool overwriteExisting, Action onComplete);
        void SaveDemo(string demoName, Action onComplete);

        void StartHardwareEntityHandlers();
        void StopHardwareIntegrationManager();
        void StartRtspManager(int? photoCaptureDelay);
        void StopRtspManager();
        /// <summary>
        /// Both flags default to null, so callers can pass either one alone by name.
        /// </summary>
        void SendHwServicesStoplistSettings(bool? hardwareNoTagStopEnabled = null, bool? hardwareStoplistEnabled = null);
        string UpdateStopList(string fileData, string deviceGuid);
        void SendHwServicesTriggeredEventsSettings(int? zeroWeightAlertLimit, int? noRFIDAlertLimit);
        void SetLoggedInVehicle(BaseVehicleEntity vehicle);
        void SetLoggedInUserId(int userId);
        void SetERPIdentifier(string erpIdentifier);
        void SetVehicleIdentifier(VehicleIdentifier vehicleIdentifier);
        void Uninitialise();

        void WorkOffline();
        void WorkOnline();
        bool IsSettingsPasswordValid(string input);
        void StopSync();
        void RegisterStopListHandler(int routeId);
        void UnRegisterStopListHandler();
        void StartStopListSync();
        void StopStopListSync();

        /// <summary>
        /// LoginWithPin returns a LoginStatus and can also write a message through the ref
        /// parameter. The caller must pass a string variable that is already assigned.
        /// </summary>
        LoginStatus LoginWithPin(string username, string password, string pin, ref string errorMessage);
        IDataAccess GetDataAccess();
    }
}
