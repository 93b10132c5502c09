/*
 * Runs a login screen: it wires view events, registers broadcast handlers while the screen is
 * active, and drives the login sequence. A login goes through an optional location check, a
 * credential check, an ApplicationManager permission check, an optional upgrade prompt, a settings
 * refresh, a map app check, and then post-login work. Failed attempts are counted against
 * MaxLoginAttempts, and when that count is reached the controller closes. The fields
 * isLoginProgress, isAutoUpgradeProcess and latestProgressMessage are shared between the login
 * flow and OnActivated, so a reactivated view shows the same progress state again. Client update
 * states arrive through the listener interface and update the status text and the update buttons.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.GarvoTra.Client.Services;
using SYNOLIO.Mobile.GarvoTra.Entity.LocalPersistence;
using SYNOLIO.Mobile.Broadcast;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.Client.Broadcast;
using SYNOLIO.Mobile.Client.Broadcast.Controller;
using SYNOLIO.Mobile.Client.Broadcast.Dialog;
using SYNOLIO.Mobile.Client.Broadcast.IO;
using SYNOLIO.Mobile.Client.Broadcast.Location;
using SYNOLIO.Mobile.Client.Broadcast.Notification;
using SYNOLIO.Mobile.Client.Broadcast.Update;
using SYNOLIO.Mobile.Client.Request.Dialog;
using SYNOLIO.Mobile.Client.Resources;
using SYNOLIO.Mobile.Client.Sync;
using SYNOLIO.Mobile.Client.Update;
using SYNOLIO.Mobile.Client.View;
using SYNOLIO.Mobile.Entity;
using SYNOLIO.Security;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SYNOLIO.Mobile.Client.Controller
{
    /// <summary>
    /// Implements IStateListener so that clientUpdateStateHandler, built with this instance, can
    /// pass each client update state to OnReceived.
    /// </summary>
    public class LoginController<T> : Controller<T>, ClientUpdateStateMessageHandler.IStateListener where T : ILoginView
    {
        /// <summary>
        /// FailedLoginAttempt compares the counter with this value using equality. The counter
        /// rises by one per Login call, so with 3 the limit takes effect on the third consecutive
        /// failure.
        /// </summary>
        private const int MaxLoginAttempts = 3;
        private bool isInteractionEnabled = true;
        /// <summary>
        /// Incremented at the start of every Login call, including calls with empty credentials. It
        /// is reset to 0 after a full successful login or when the limit is reached, and
        /// OnActivated shows it to the user while it is above 0.
        /// </summary>
        private int loginAttempts;
        private readonly ProgressNotificationMessageHandler progressMessageHandler;
        private readonly ClientUpdateStateMessageHandler clientUpdateStateHandler;

        protected SYNOLIO.Mobile.Client.Configuration.IConfigurationCollection Configuration => ApplicationManager.Instance.GetConfiguration();

        /// <summary>
        /// Set by ToggleUserInteraction to the inverse of the interaction flag. OnActivated reads
        /// it to keep the view disabled and showing progress, and to skip auto logon and the
        /// helper-login prefill while a login is running.
        /// </summary>
        private bool isLoginProgress;
        /// <summary>
        /// True only while TryUpgradeApp runs. OnActivated then leaves progress visibility alone,
        /// because the upgrade dialog hides and reshows the progress itself.
        /// </summary>
        private bool isAutoUpgradeProcess;
        /// <summary>
        /// The last formatted progress text, kept so OnActivated can put it back on a view that was
        /// shown again during a login.
        /// </summary>
        private string latestProgressMessage;

        private AboutInformation aboutInfo;
        /// <summary>
        /// Set to true once stored credentials within their expiry are tried. Nothing in this class
        /// sets it back to false, so AutoLogon makes at most one login per controller instance. The
        /// value is also passed to PerformPostLogin.
        /// </summary>
        private bool isAutoLoginAttempt;

        private readonly ISettingsService settingsService;
        private readonly IUserService userService;

        private readonly IStatusFileUploader statusFileUploader;

        private readonly IHereMapsInstaller hereMapsInstaller;

        private readonly IAsyncBroadcaster asyncBroadcaster;
        private readonly ICloudBackupService cloudBackupService;

        public int UploadlogSleepTime { get; set; } = 1500;

        public LoginController(IBroadcastController broadcastController, IToaster toaster, ISettingsService settingsService,
            IHereMapsInstaller hereMapsInstaller, IUserService userService, IAsyncBroadcaster asyncBroadcaster,
            ICloudBackupService cloudBackupService, IStatusFileUploader statusFileUploader = null)
            : base(broadcastController, toaster)
        {
            // Created with this controller as the state listener. It is registered on each
            // activation and unregistered on each deactivation.
            clientUpdateStateHandler = new ClientUpdateStateMessageHandler(this);
            this.settingsService = settingsService;
            this.userService = userService;
            this.hereMapsInstaller = hereMapsInstaller;
            // Falls back to a new StatusFileUploader when the optional constructor argument is
            // null.
            this.statusFileUploader = statusFileUploader ?? new StatusFileUploader();
            this.asyncBroadcaster = asyncBroadcaster;
            this.cloudBackupService = cloudBackupService;

            // Progress messages are formatted only while a view is attached; messages that arrive
            // with no view are dropped. For example, Message "Syncing" with ProgressValue 2 and
            // ProgressMaxValue 5 produces "(2/5) Syncing".
            progressMessageHandler = new ProgressNotificationMessageHandler(
                (progressMessage) =>
                {
                    if (View != null)
                    {
                        latestProgressMessage = string.Format("({1}/{2}) {0}", progressMessage.Message, progressMessage.ProgressValue, progressMessage.ProgressMaxValue);
                        View.SetLoginProgressMessage(latestProgressMessage);
                    }
                });
        }

        /// <summary>
        /// Exit and OnResumeAction are assigned, replacing any earlier value, while the other
        /// events use +=, so attaching the same view again adds those handlers a second time.
        /// Settings, demo and diagnostics are wired only when their controller-type getter returns
        /// non-null, which lets subclasses turn them on or off by overriding.
        /// </summary>
        public override void AttachView(T viewType)
        {
            // The map installer gets the view as its context before any handler that might use it
            // is wired.
            hereMapsInstaller.AttachContext(viewType);

            viewType.Exit = OnExit;
            viewType.UploadLog += UploadLog;
            viewType.About += OnShowAboutDialog;
            viewType.InstallClientUpdate += OnInstallClientUpdate;
            viewType.OnResumeAction = () => hereMapsInstaller.OnResume();

            if (GetSettingsControllerType() != null)
            {
                viewType.Settings += OnSettings;
            }

            if (GetDemoConfigurationControllerType() != null)
            {
                viewType.ResetDemo += OnResetDemo;
                viewType.ConfigureDemo += OnConfigureDemo;
            }

            if (GetSystemDiagnosticsControllerType() != null)
            {
                viewType.SystemDiagnostics += OnSystemDiagnostics;
            }

        }

        protected override void OnFirstActivated(object sender, EventArgs e)
        {
            base.OnFirstActivated(sender, e);
        }

        /// <summary>
        /// This method is async void, so an exception thrown in it cannot reach the caller. The
        /// outer try/catch therefore keeps failures inside the method.
        /// </summary>
        protected override async void OnActivated(object sender, EventArgs e)
        {
            try
            {
                base.OnActivated(sender, e);

                // Handlers are registered on every activation, because OnDeactivated unregisters
                // them on every deactivation.
                BroadcastController.RegisterHandler(progressMessageHandler);
                BroadcastController.RegisterHandler(clientUpdateStateHandler);

                // With speed tracking enabled, the Login delegate goes through PreLogin, which
                // must pass the location check before the real Login runs.
                if (ApplicationManager.Instance.GetConfiguration().DeviceLocation_SpeedTracking_Enabled)
                {
                    View.Login = PreLogin;
                }
                else
                {
                    View.Login = Login;
                }
                View.HelperLogin = HelperLogin;
                // Without initialised configuration, only an error dialog is shown, and
                // acknowledging it closes the controller. The labels, aboutInfo and the attempt
                // message are skipped.
                if (!ApplicationManager.Instance.ConfigurationInitialised)
                {
                    ShowConfigInitError();
                }
                else
                {
                    // aboutInfo is built only here, so OnShowAboutDialog does nothing until an
                    // activation has happened with initialised configuration.
                    aboutInfo =
                        new AboutInformation
                        {
                            ApplicationName = ApplicationManager.Instance.ApplicationName,
                            ApplicationVersion = ApplicationManager.Instance.ApplicationVersion,
                            DeviceName = ApplicationManager.Instance.DeviceFriendlyName,
                            DeviceGUID = ApplicationManager.Instance.DeviceName
                        };

                    View.SetApplicationName(ApplicationManager.Instance.ApplicationName);
                    View.SetApplicationVersion(ApplicationManager.Instance.ApplicationVersion);
                    View.SetDeviceFriendlyName(ApplicationManager.Instance.DeviceFriendlyName);

                    // Keeps the view disabled if a login started before this activation is still
                    // running.
                    View.SetInteractionEnabled(!isLoginProgress);

                    if (!isAutoUpgradeProcess)
                    {
                        if (isLoginProgress)
                        {
                            View.ShowLoginProgress();
                            if (!string.IsNullOrEmpty(latestProgressMessage))
                            {
                                View.SetLoginProgressMessage(latestProgressMessage);
                            }
                        }
                        else
                        {
                            View.HideLoginProgress();
                        }
                    }

                    // For example, after two failed attempts the user is shown 2 of 3 again when
                    // the screen comes back. With no failures, the status is cleared.
                    if (loginAttempts > 0)
                    {
                        Broadcast(
                            new NotificationMessage(
                                string.Format(strings.InvalidLoginAttempt, loginAttempts, MaxLoginAttempts), true));
                    }
                    else
                    {
                        View.SetStatus(string.Empty);
                    }
                }

                // Cleared on each activation. AutoLogon sets it again only when it actually tries
                // stored credentials.
                ApplicationManager.Instance.IsAutoLoginAttempt = false;

                // Auto logon runs only when it is enabled in configuration, has not already been
                // tried by this instance, and no login is in progress.
                if (Configuration.IsAutoLogonEnabled && !isAutoLoginAttempt && !isLoginProgress)
                {
                    // The whole auto logon is wrapped in one disable/enable pair. AutoLogon calls
                    // Login with showProgress false, so Login does not toggle interaction itself.
                    ToggleUserInteraction(false);

                    try
                    {
                        await AutoLogon();
                    }
                    catch (Exception exception)
                    {
                        Broadcast(new NotificationMessage(exception, "OnActivated"));
                    }

                    ToggleUserInteraction(true);
                }

                // In helper-login mode the configured helper username is filled in and the
                // password is cleared on each activation, unless a login is running.
                if (Configuration.IsHelperLoginMode && !isLoginProgress)
                {
                    View.SetUsername(ApplicationManager.Instance.GetConfiguration().HelperLogin_Username);
                    View.SetPassword(string.Empty);
                }
            }
            catch (Exception ex)
            {
                //This is to catch a threading issue in iOS
                Console.Write(ex.Message);
            }
            
        }

        /// <summary>
        /// Unregistering and clearing the Login and HelperLogin delegates means an inactive view
        /// cannot start a login or receive progress and update states.
        /// </summary>
        protected override void OnDeactivated(object sender, EventArgs e)
        {
            BroadcastController.UnregisterHandler(progressMessageHandler);
            BroadcastController.UnregisterHandler(clientUpdateStateHandler);

            View.Login = null;
            View.HelperLogin = null;
            base.OnDeactivated(sender, e);
        }

        /// <summary>
        /// Returning null, as this default does, stops AttachView from wiring the Settings event.
        /// </summary>
        protected virtual Type GetSettingsControllerType()
        {
            return null;
        }

        /// <summary>
        /// Returning non-null wires ResetDemo and ConfigureDemo. A subclass that returns null
        /// leaves them unwired, and both handlers throw if they are called anyway.
        /// </summary>
        protected virtual Type GetDemoConfigurationControllerType()
        {
            return typeof(DemoConfigurationController);
        }

        protected virtual Type GetSystemDiagnosticsControllerType()
        {
            return null;
        }

        private void ShowConfigInitError()
        {
            Broadcast(
                new ShowMessageDialogMessage(this, strings.InitialisationError,
                    strings.InitialisationErrorText, true,
                    OnAckInitError, true));
        }

        private void OnAckInitError()
        {
            Close();
        }

        /// <summary>
        /// The &amp;&amp; short-circuits, so Login runs only after the location check returns true.
        /// </summary>
        private async Task<bool> PreLogin(string username, string password, bool showProgress = true)
        {
            return await CanLoginWithoutLocationService() && await Login(username, password, showProgress);
        }

        /// <summary>
        /// Returns true straight away when the location test result is Allow. Otherwise the test's
        /// message is put in front of the warning text in a choice dialog, and only the
        /// YesLoginNoLocation choice lets the login continue.
        /// </summary>
        private async Task<bool> CanLoginWithoutLocationService()
        {
            var result = await asyncBroadcaster.BroadcastAsync(new LocationAvailableMessage<(TestResultEnum result, string message)>(this));
            if (result.result == TestResultEnum.Allow)
            {
                return true;
            }

            var res = await asyncBroadcaster.BroadcastAsync(new ShowChoiceDialogMessage(this,
                strings.LocationServicesWarninig_Message_Title,
                result.message + strings.LocationServiceWarning_Message, false));

            return res == DialogChoice.YesLoginNoLocation;
        }

        /// <summary>
        /// Returns true only for a completed login. A rejected login through CanLogin or an
        /// exception both fall through to the final return false.
        /// </summary>
        private async Task<bool> Login(string username, string password, bool showProgress = true)
        {
            // Captured before any check so PerformLogin can report the full login duration.
            var loginStartTime = DateTime.UtcNow;
            LogMessage("#Stats: Login Start : " + loginStartTime.ToString());
            // Callers that manage interaction themselves, such as AutoLogon, pass false.
            if (showProgress)
            {
                ToggleUserInteraction(false);
            }

            try
            {
                loginAttempts++;

                LogMessage(string.Format(strings.AttemptingLoginForUser, username));
                // Empty credentials return here, and the finally block still re-enables
                // interaction.
                if (!HasValidCredentials(username, password))
                {
                    return false;
                }

                if (await CanLogin(username, password))
                {
                    LogMessage(strings.PassedLoginCheck);

                    // This flag is read after CanLogin and means the login went ahead without
                    // network access.
                    if (ApplicationManager.Instance.IsLoginNetworkError)
                    {
                        Toaster.ShowToast(strings.NoNetworkLoggingInOffline);
                    }

                    // Offers an upgrade before settings are refreshed. It only contacts the update
                    // manager when there was no login network error.
                    await TryUpgradeApp();

                    await settingsService.Refresh();

                    // If the map app cannot be ensured, the login stops with false and the attempt
                    // counter is not reset.
                    if (!await hereMapsInstaller.EnsureAppExists())
                    {
                        return false;
                    }

                    await PerformLogin(username, password, loginStartTime);

                    // The counter is reset only after PerformLogin has completed.
                    loginAttempts = 0;

                    return true;
                }
            }
            catch (Exception ex)
            {
                // Any exception ends in the final return false. The counter keeps this attempt.
                Broadcast(new NotificationMessage("Stats: Login End : FAIL :" + DateTime.UtcNow.ToString()));
                Broadcast(new NotificationMessage(ex, "Login"));
            }
            finally
            {
                // Runs for every exit path, including the early returns, so a visible login always
                // ends with interaction enabled again.
                if (showProgress)
                {
                    ToggleUserInteraction(true);
                }
            }

            return false;
        }

        /// <summary>
        /// Task.Run moves AllowUserLogin off the calling thread. Item1 is the allow flag, and Item2
        /// is the error type passed to FailedLoginAttempt.
        /// </summary>
        private async Task<bool> CanLogin(string username, string password)
        {

            var loginResult = await Task.Run(() => ApplicationManager.Instance.AllowUserLogin(username, password));
            if (!loginResult.Item1)
            {
                FailedLoginAttempt(loginResult.Item2);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns the dialog's answer when a new version is found. Otherwise it returns true,
        /// including when the check throws.
        /// </summary>
        private async Task<bool> TryUpgradeApp()
        {
            isAutoUpgradeProcess = true;
            try
            {
                if (!ApplicationManager.Instance.IsLoginNetworkError && ApplicationManager.Instance.ClientUpdateManager != null)
                {
                    var newVersion = await ApplicationManager.Instance.ClientUpdateManager.GetNewVersion();
                    if (newVersion != null)
                    {
                        // Progress is hidden while the upgrade dialog is open and shown again
                        // afterwards, whatever the answer.
                        View.HideLoginProgress();
                        var requireUpgrade = await View.ShowAutoUpgradeDialog(newVersion, this);
                        View.ShowLoginProgress();
                        return requireUpgrade;
                    }
                }
            }
            catch (Exception e)
            {
                Broadcast(new NotificationMessage(e, "TryUpgradeApp"));
            }
            finally
            {
                // Cleared in finally so OnActivated goes back to managing progress visibility even
                // if the check fails.
                isAutoUpgradeProcess = false;
            }
            return true;
        }

        /// <summary>
        /// A null or empty username or password counts as a failed attempt with
        /// LoginErrorType.None, so no error popup is shown.
        /// </summary>
        private bool HasValidCredentials(string username, string password)
        {
            if (string.IsNullOrEmpty(username) || string.IsNullOrEmpty(password))
            {
                FailedLoginAttempt(LoginErrorType.None);

                return false;
            }

            return true;
        }

        /// <summary>
        /// PerformPostLogin is awaited first. userService then receives the AuthToken read after
        /// that call completes, and the OnLoggedIn hook runs only after both.
        /// </summary>
        private async Task PerformLogin(string username, string password, DateTime loginStartTime)
        {
            await ApplicationManager.Instance.PerformPostLogin(this, username, password, isAutoLoginAttempt);
            await userService.Login(username, password, ApplicationManager.Instance.AuthToken);
           
            OnLoggedIn();

            TimeSpan timeDifference = DateTime.UtcNow - loginStartTime;
            Broadcast(new NotificationMessage("#Stats: Login End : PASS : Duration :" + timeDifference.ToString()));
            // Clears the password from the view once the login has gone through.
            View.SetPassword(string.Empty);
        }

        private void HelperLogin()
        {
            ApplicationManager.Instance.ShowHelperLogin(this);
        }

        /// <summary>
        /// On reaching the limit, the username and password are cleared, the counter is reset and
        /// the controller is closed.
        /// </summary>
        private void FailedLoginAttempt(LoginErrorType errorType)
        {
            if (loginAttempts == MaxLoginAttempts)
            {
                Broadcast(new NotificationMessage(strings.MaximumLoginAttemptsExceeded, true));

                View.SetUsername(string.Empty);
                View.SetPassword(string.Empty);
                loginAttempts = 0;
                Close();
            }

            Broadcast(new NotificationMessage(string.Format(strings.InvalidLoginAttempt, loginAttempts, MaxLoginAttempts), true));
            View.HideLoginProgress();
            // An error popup is shown only for a specific error type, not for the None used by
            // empty credentials.
            if (errorType != LoginErrorType.None)
            {
                View.ShowErrorPopup(errorType);
            }
            // Re-enables interaction here as well, because a failure can happen while progress is
            // showing.
            ToggleUserInteraction(true);
        }

        /// <summary>
        /// This is the single place where isLoginProgress changes, so progress visibility, the
        /// enabled state and the flag stay consistent with each other.
        /// </summary>
        private void ToggleUserInteraction(bool interactionEnabled)
        {
            isLoginProgress = !interactionEnabled;

            if (interactionEnabled)
            {
                View.HideLoginProgress();
            }
            else
            {
                View.ShowLoginProgress();
            }

            isInteractionEnabled = interactionEnabled;
            View.SetInteractionEnabled(isInteractionEnabled);
        }

        private void OnShowAboutDialog()
        {
            if (aboutInfo != null)
            {
                View.ShowAboutDialog(aboutInfo);
            }
        }

        /// <summary>
        /// Confirms with the user first. On Yes, it disables interaction, shows the uploading
        /// dialog and runs the cloud backup, and the finally block restores both. An
        /// UploadBackupException reports its own message together with the backup size. Any other
        /// exception gets a generic error dialog and a logged exception.
        /// </summary>
        protected void UploadLog()
        {
            Broadcast(new NotificationMessage(strings.UploadLogConfirmingWithUser));

            Broadcast(
                new ShowChoiceDialogMessage(this, strings.Confirm, strings.UploadLogConfirmationText, false,
                    async (choice) =>
                    {
                        if (choice != DialogChoice.Yes)
                        {
                            Broadcast(new NotificationMessage(strings.UploadLogNotRequired));
                            Broadcast(new ShowMessageDialogMessage(this, strings.Notice, strings.UploadLogNotRequiredText));
                        }
                        else
                        {
                            View.SetInteractionEnabled(false);
                            Broadcast(new NotificationMessage(strings.UploadLogUploadCommencing));
                            View.SetUploadingLogDialog(true);
                            try
                            {
                                await cloudBackupService.Backup();

                                Broadcast(new NotificationMessage(strings.UploadLogUploadComplete));
                            }
                            catch (Exception e)
                            { 
                                Broadcast(new NotificationMessage(strings.UploadLogUploadFailedNotification));

                                if (e is UploadBackupException uploadBackupException)
                                {
                                    Broadcast(new ShowMessageDialogMessage(this, strings.UploadFailed, e.Message));
                                    // The ?? gives the notification an empty title if the
                                    // localized string is null. The dictionary attaches the
                                    // formatted backup size and the reason for the failure.
                                    Broadcast(new NotificationMessage(strings.UploadFailed ?? "", e, new Dictionary<string, string>
                                    {
                                        { "BackupSize", uploadBackupException.BackupSizeFormatted },
                                        { "BackupFailedReason", e.Message},
                                    }));
                                }
                                else
                                {
                                    Broadcast(new ShowMessageDialogMessage(this, strings.Error, string.Format(strings.UploadFailedDueToUnknownError, e.Message)));
                                    Broadcast(new NotificationMessage(e, "UploadLog"));
                                }
                            }
                            finally
                            {
                                View.SetUploadingLogDialog(false);
                                View.SetInteractionEnabled(true);
                            }
                        }
                    }, true));
        }

        private void OnExit()
        {
            Close();
        }

        /// <summary>
        /// Only reachable when AttachView wired Settings, which needs a non-null controller type.
        /// </summary>
        private void OnSettings()
        {
            Broadcast(new ShowControllerMessage(this, GetSettingsControllerType()));
        }

        private void OnSystemDiagnostics()
        {
            Broadcast(new ShowControllerMessage(this, GetSystemDiagnosticsControllerType()));
        }

        /// <summary>
        /// Throws if no demo controller type is available. Does nothing when no demo name is set.
        /// Otherwise it opens the demo configuration with AutoLoadDemoName set to the current demo
        /// name.
        /// </summary>
        private void OnResetDemo()
        {
            var demoName = ApplicationManager.Instance.DemoName;
            var demoConfigurationControllerType = GetDemoConfigurationControllerType() ??
                                                  throw new InvalidOperationException(
                                                      "OnResetDemo cannot be called if GetDemoConfigurationControllerType returns null");

            if (!string.IsNullOrEmpty(demoName))
            {
                var parameters = new Dictionary<string, object>
                {
                    { "AutoLoadDemoName", demoName }
                };

                Broadcast(new ShowControllerMessage(this, demoConfigurationControllerType, parameters, true));
            }
        }

        /// <summary>
        /// Opens the same demo controller as OnResetDemo but without parameters, so no demo is
        /// loaded automatically.
        /// </summary>
        private void OnConfigureDemo()
        {
            var demoConfigurationControllerType = GetDemoConfigurationControllerType() ??
                                                  throw new InvalidOperationException(
                                                      "OnConfigureDemo cannot be called if GetDemoConfigurationControllerType returns null");

            Broadcast(new ShowControllerMessage(this, demoConfigurationControllerType, null, true));
        }

        /// <summary>
        /// Works in two steps: it asks for the path of the downloaded installer, and the callback
        /// then broadcasts a request to run that file.
        /// </summary>
        private void OnInstallClientUpdate()
        {
            Broadcast(new GetDownloadedClientInstallerMessage(filePath =>
            {
                Broadcast(new RunInstallerMessage(this, filePath));
            }));
        }

        /// <summary>
        /// Completes once the stored user data has been handled, whether or not a login was
        /// attempted. An exception inside the callback faults the task.
        /// </summary>
        private Task AutoLogon()
        {
            // Bridges the callback-based LoadDataMessage to an awaitable task. The caller resumes
            // only when the callback completes it.
            TaskCompletionSource<bool> taskCompletionSource = new TaskCompletionSource<bool>();
            Broadcast(
                new LoadDataMessage(
                    strings.LastKnownUser,
                    async (loadedData) =>
                    {
                        try
                        {
                            if (loadedData != null)
                            {
                                var autoLogonSummary = JsonConvert.DeserializeObject<AutoLogonSummary>(loadedData);

                                // Expiry is compared in seconds. For example, with
                                // AutoLogonExpiryPeriodInHours 24 the limit is 86400. A summary
                                // created 30 hours earlier is 108000 seconds old, so it is skipped
                                // and the task still completes.
                                if ((DateTime.UtcNow - autoLogonSummary.CreationTimestamp).TotalSeconds <
                                    ApplicationManager.Instance.GetConfiguration().AutoLogonExpiryPeriodInHours * 3600)
                                {
                                    var username = autoLogonSummary.Username;
                                    // The stored password is encrypted and is decrypted here just
                                    // before use.
                                    var password = ((IStringEncryptor)new StringEncryptor()).Decrypt(autoLogonSummary.Password);
                                    // Both flags are set before Login, so PerformPostLogin and
                                    // other readers of ApplicationManager see this login as an
                                    // auto logon.
                                    isAutoLoginAttempt = true;
                                    ApplicationManager.Instance.IsAutoLoginAttempt = true;
                                    await Login(username, password, false);
                                }
                            }

                            // Reached when there is no data, when the data has expired, and when a
                            // login was attempted, whatever that login returned.
                            taskCompletionSource.SetResult(true);
                        }
                        catch (Exception exception)
                        {
                            taskCompletionSource.TrySetException(exception);
                        }
                    }));

            return taskCompletionSource.Task;
        }

        /// <summary>
        /// View?. is used because update states can arrive with no view attached. A reset is
        /// offered only once a download has started, and installing is offered only once the
        /// download is complete. Any state not listed leaves the view unchanged.
        /// </summary>
        void ClientUpdateStateMessageHandler.IStateListener.OnReceived(ClientUpdateState state)
        {
           
            switch (state)
            {
                case ClientUpdateState.UpdateAvailable:
                    View?.SetStatus(strings.ClientUpdate_UpdateAvailable);
                    View?.SetClientUpdateCanBeReset(false);
                    View?.SetClientUpdateInstallAvailable(false);
                    break;

                case ClientUpdateState.UpdateNotAvailable:
                    View?.SetStatus(strings.ClientUpdate_UpdateNotAvailable);
                    View?.SetClientUpdateCanBeReset(false);
                    View?.SetClientUpdateInstallAvailable(false);
                    break;

                case ClientUpdateState.Downloading:
                    View?.SetStatus(strings.ClientUpdate_UpdateDownloadInProgress);
                    View?.SetClientUpdateCanBeReset(true);
                    View?.SetClientUpdateInstallAvailable(false);
                    break;

                case ClientUpdateState.DownloadPaused:
                    View?.SetStatus(strings.ClientUpdate_UpdateDownloadPaused);
                    View?.SetClientUpdateCanBeReset(true);
                    View?.SetClientUpdateInstallAvailable(false);
                    break;

                case ClientUpdateState.DownloadComplete:
                case ClientUpdateState.DownloadedInstallInProgress:
                    View?.SetStatus(strings.ClientUpdate_UpdateDownloaded);
                    View?.SetClientUpdateCanBeReset(true);
                    View?.SetClientUpdateInstallAvailable(true);
                    break;
            }
        }

        /// <summary>
        /// An empty hook that runs after post-login and the user service login, before the duration
        /// is broadcast and the password is cleared.
        /// </summary>
        protected virtual void OnLoggedIn()
        { 
        
        }

    }
}
