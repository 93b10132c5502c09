/*
 * Supplies the composed services and startup values the application runs on: managers for logging,
 * UI event logging, sync, entities, requests, controllers, files, hardware, RTSP, images and
 * updates, along with paths, names and the main controller types. It also registers or unregisters
 * entity, stop-list and hardware handlers, starts or stops the hardware and RTSP managers, and can
 * reload, optionally against a new working directory. IApplicationManager.Initialise has an
 * overload that takes a bootstrapper.
 */
using System;
using System.IO.Abstractions;
using System.Threading.Tasks;
using SYNOLIO.Mobile.Client.Configuration;
using SYNOLIO.Mobile.Client.IO;
using SYNOLIO.Mobile.Log;
using SYNOLIO.Mobile.Client.Persistance;
using SYNOLIO.Mobile.Client.Request;
using SYNOLIO.Mobile.Client.Request.Location;
using SYNOLIO.Mobile.Client.Sync;
using SYNOLIO.Mobile.Client.HardwareIntegration;
using SYNOLIO.Mobile.Client.DeviceInformation;
using SYNOLIO.Mobile.Client.Images;
using SYNOLIO.Mobile.Client.RTSP;
using SYNOLIO.Mobile.Client.Update;
using SYNOLIO.Mobile.Client.Persistance.Backup;
using SYNOLIO.Broadcast;
using SYNOLIO.Security;

namespace SYNOLIO.Mobile.Client
{
    public interface IApplicationBootstrapper

    {
        bool IsHardwareServicesConfigured { get; }
        bool ConfigurationInitialised { get; }
        string ApplicationName { get; }
        string DeviceName { get; }
        string DeviceFriendlyName { get; }
        string ApplicationVersion { get; }
        string PersistentStoragePath { get; }
        Type MainControllerType { get; }
        Type HelperLoginControllerType { get; }
        IBroadcastController BroadcastController { get; }
        ILogManager LogManager { get; }
        ILogManager UiEventLogManager { get; }
        ISyncManager SyncManager { get; }
        IMobileEntityManager EntityManager { get; }
        IRequestManager RequestManager { get; }
        IControllerManager ControllerManager { get; }
        IFileManager FileManager { get; }
        IHardwareIntegrationManager HardwareIntegrationManager { get; }
        IRtspManager RtspManager { get; }
        IImageService ImageService { get; }
        IClientUpdateManager ClientUpdateManager { get; }
        IVersioningHandler VersioningHandler { get; }

        /// <summary>
        /// DeviceService and BackupProvider are the only settable members here, so they can be
        /// assigned after the bootstrapper is built.
        /// </summary>
        IDeviceService DeviceService { get; set; }
        IConnectivityService ConnectivityService { get; }
        IBackupProvider BackupProvider { get; set; }

        /// <summary>
        /// This method returns a bool, string and int in one tuple. Unlike
        /// IApplicationManager.AllowUserLogin, which pairs the bool with a LoginErrorType, it uses
        /// a string and an int whose meanings the implementation defines.
        /// </summary>
        Tuple<bool, string, int> AllowUserLogin(string username, string password);
        string WorkingDirectory { get; }
        Type FinalSyncController { get; }

        /// <summary>
        /// routeId defaults to null, so callers without a route can omit it.
        /// </summary>
        void RegisterEntityHandlers(string username, string password, int? routeId = null);
        void RegisterStopListHandler(int routeId);
        void UnRegisterStopListHandler();
        void RegisterHardwareEntityHandlers();
        void StopHardwareIntegrationManager();
        void StartRtspManager(int? photoCaptureDelay);
        void StopRtspManager();

        IConfigurationCollection GetConfiguration();
        string GetConfigurationTemplate();
        string GetWorkingDirectory();

        void Reload();
        void Reload(string newWorkingDirectory);

        /// <summary>
        /// This method takes an already validated password and a login token. isOffline defaults to
        /// false when omitted.
        /// </summary>
        Task InitializeSqlDataAndTokenStorage(string username, string validatedPassword, string loginToken, bool isOffline = false);
    }
}
