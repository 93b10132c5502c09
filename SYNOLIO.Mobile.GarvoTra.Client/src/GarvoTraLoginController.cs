/*
 * Specializes the shared login controller for this app by wiring a printer test from the view,
 * tying the location manager's lifecycle to the screen's activate, deactivate and close events,
 * choosing the settings and diagnostics controllers to open, and logging each successful login.
 * The printer test runs on its own thread between a loading dialog and an optional error dialog.
 * Login logging fetches all user entities through a broadcast callback and posts an activity entry
 * only for a matching user.
 */
using SYNOLIO.Mobile.GarvoTra.Client.Services;
using SYNOLIO.Mobile.GarvoTra.Client.View;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client.Broadcast;
using SYNOLIO.Mobile.Client.Broadcast.Dialog;
using SYNOLIO.Mobile.Client.Broadcast.Entity;
using SYNOLIO.Mobile.Client.Controller;
using SYNOLIO.Mobile.Client.View;
using System;
using System.Linq;
using System.Threading;
using SYNOLIO.Mobile.GarvoTra.Client.Resources;

namespace SYNOLIO.Mobile.GarvoTra.Client
{
    public class GarvoTraLoginController : LoginController<IGarvoTraLoginView>
    {
        
        public GarvoTraLoginController(IBroadcastController broadcastController, IToaster toaster, ISettingsService settingsService, IHereMapsInstaller hereMapsInstaller, IUserService userService, IAsyncBroadcaster asyncBroadcaster, ICloudBackupService cloudBackupService) : base(broadcastController, toaster, settingsService, hereMapsInstaller, userService, asyncBroadcaster, cloudBackupService)
        {
        }
        public override void AttachView(IGarvoTraLoginView viewType)
        {
            base.AttachView(viewType);
            // Subscribed after the base view wiring so the view's printer-test request reaches
            // OnTestPrinter.
            viewType.TestPrinter += OnTestPrinter;

        }
        /// <summary>
        /// Called when [activated].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected override void OnActivated(object sender, EventArgs e)
        {
            // Only creation is requested here; starting happens in OnLocationManagerCreated once
            // the manager exists.
            CreateLocationManager();
            base.OnActivated(sender, e);
        }

        /// <summary>
        /// Called when [location manager created].
        /// </summary>
        protected override void OnLocationManagerCreated()
        {
            base.OnLocationManagerCreated();

            StartLocationManager();
        }

        /// <summary>
        /// Called when [deactivated].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected override void OnDeactivated(object sender, EventArgs e)
        {
            // Deactivation only stops the manager through this hook; it is destroyed when the
            // screen closes, and OnLocationManagerDestroyed then kills it.
            OnLocationManagerDeactivated();
            base.OnDeactivated(sender, e);
        }

        /// <summary>
        /// Called when [location manager destroyed].
        /// </summary>
        protected override void OnLocationManagerDestroyed()
        {
            base.OnLocationManagerDestroyed();

            KillLocationManager();
        }

        /// <summary>
        /// Called when [closed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected override void OnClosed(object sender, EventArgs e)
        {
            DestroyLocationManager();
            base.OnClosed(sender, e);
        }

        protected override Type GetSettingsControllerType()
        {
            return typeof(GarvoTraSettingsController);
        }

        protected override Type GetSystemDiagnosticsControllerType()
        {
            return typeof(GarvoTraSystemDiagnosticsController);
        }
        private void OnTestPrinter()
        {
            // A separate thread lets the view's event handler return at once while the test and
            // its dialogs run.
            new Thread(ThreadTestPrinter)
            {
                Priority = ThreadPriority.Normal
            }.Start();
        }

        private void ThreadTestPrinter()
        {
            // The exception is kept rather than rethrown, so the loading dialog is hidden in
            // finally before any error dialog appears.
            Exception error = null;

            try
            {
                ShowLoadingDialog(strings.PerformingPrinterTest);
                View.PerformPrinterTest();
            }
            catch (Exception ex)
            {
                error = ex;
            }
            finally
            {
                HideLoadingDialog();

                // A successful test only hides the loading dialog; only a thrown exception
                // produces the error message.
                if (error != null)
                {
                    Broadcast(new ShowMessageDialogMessage(this, strings.PrinterTestErrorHeader, strings.PrinterTestErrorMessage));
                }
            }
        }

        protected override void OnLoggedIn()
        {
            // This initial value is always replaced inside the callback, either by a match or by
            // null.
            SysUserEntity loggedInUser = new SysUserEntity();
            Broadcast(new GetAllEntitiesMessage<SysUserEntity>(sysUsers =>
            {
                // Both sides are lowercased, so a login of "Driver1" matches a stored "driver1";
                // users with a null name are skipped.
                var username = Mobile.Client.ApplicationManager.Instance.LoggedInUsername.ToLower();
                loggedInUser = sysUsers.FirstOrDefault(x => x.SysUserName != null && x.SysUserName.ToLower() == username);
                // With no matching user, nothing is posted and the login goes unrecorded.
                if (loggedInUser != null)
                {
                    var loginEntity = new UserActivityLogEntity
                    {
                        LastLogonDateTime = DateTime.UtcNow,
                        SysUserId = loggedInUser.SysUserId,
                    };

                    Broadcast(new PostEntityMessage<UserActivityLogEntity>(loginEntity));
                }
            }));
        }
    }
}
