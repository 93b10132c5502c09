namespace SYNOLIO.Mobile.Client.Controller
{
    using SYNOLIO.Broadcast;
    using SYNOLIO.Mobile.Broadcast.Notification;
    using SYNOLIO.Mobile.Client.Broadcast.Controller;
    using SYNOLIO.Mobile.Client.Broadcast.Dialog;
    using SYNOLIO.Mobile.Client.Configuration;
    using SYNOLIO.Mobile.Client.Resources;
    using SYNOLIO.Mobile.Client.View;
    using SYNOLIO.Mobile.Entity;
    using System;
    using System.Net;


    /// <summary>
    /// The startup wizard controller
    /// </summary>
    /// <seealso cref="SYNOLIO.Mobile.Client.Controller.Controller{T}" />
    public abstract class StartupWizardController<T> : Controller<T> where T : IStartupWizardView
    {
        /// <summary>
        /// The isFirstAttach. Whether it is the first time the view is attached.
        /// </summary>
        private bool isFirstAttach = true;

        /// <summary>
        /// The IConfigurationHelper for this controller
        /// </summary>
        private IConfigurationHelper<GroupedConfigurationSetting> configurationHelper;

        /// <summary>
        /// Gets or sets the configuration data.
        /// </summary>
        /// <value>The configuration data.</value>
        public ConfigurationCollection ConfigurationData { get; set; }

        /// <summary>
        /// Gets the configuration data.
        /// </summary>
        /// <value>The configuration data.</value>
        public ConfigurationCollection OriginalConfigurationData { get; protected set; }

        private bool isConnectionValid;
        private string testUrl = "http://myservice.com/test.svc";

        /// <summary>
        /// Initializes a new instance of the <see cref="StartupWizardController" /> class.
        /// </summary>
        /// <param name="broadcastController">The broadcast controller.</param>
        /// <param name="toaster">The toaster.</param>
        /// <param name="configurationHelper">The configuration helper.</param>
        protected StartupWizardController(IBroadcastController broadcastController,
            IToaster toaster,
            IConfigurationHelper<GroupedConfigurationSetting> configurationHelper = null)
            : base(broadcastController, toaster)
        {
            // With no helper injected, a SettingConfigurationHelper is created so the controller
            // always has one to load and save through.
            this.configurationHelper = configurationHelper ?? new SettingConfigurationHelper();
        }

        public override void AttachView(T view)
        {
            base.AttachView(view);
            view.Save = this.OnSave;

            // The page flags must be set before the view builds its pages; with no page required
            // the view calls Save at once, which then goes straight on to the follow-on controller.
            if (this.isFirstAttach)
            {
                this.isFirstAttach = false;
                this.OriginalConfigurationData = new ConfigurationCollection(ApplicationManager.Instance.GetConfiguration());
                this.ConfigurationData = new ConfigurationCollection(ApplicationManager.Instance.GetConfiguration());
                if (!this.IsWizardRequired())
                    view.Save = () => this.BroadcastController.BroadcastMessage(new ShowControllerMessage(this, this.GetControllerShownIfWizardNotRequired(), null, true));
            }
        }

        /// <summary>
        /// Called when [activated].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        protected override void OnActivated(object sender, EventArgs e)
        {
            base.OnActivated(sender, e);

            // The helper is reloaded on every activation, before the view is filled, so the view
            // never shows settings from before the last load.
            this.configurationHelper.Load();
            this.View.SetConfiguration(this.ConfigurationData);
        }

        /// <summary>
        /// Called when [deactivated].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        protected override void OnDeactivated(object sender, EventArgs e)
        {
            // The view's edits are captured before base deactivation so they are still there when
            // the view is activated again.
            this.ConfigurationData = this.View.GetConfiguration();
            base.OnDeactivated(sender, e);
        }

        /// <summary>
        /// Gets the type of the controller shown if wizard not required.
        /// </summary>
        /// <returns>Type.</returns>
        protected virtual Type GetControllerShownIfWizardNotRequired()
        {
            return typeof(DemoConfigurationController);
        }
        /// <summary>
        /// Determines whether [is wizard required].
        /// </summary>
        /// <returns><c>true</c> if [is wizard required]; otherwise, <c>false</c>.</returns>
        protected virtual bool IsWizardRequired()
        {
            // Once the application is flagged as configured, no connection check runs and neither
            // page-required flag is pushed to the view.
            if (ApplicationManager.Instance.GetConfiguration().IsApplicationConfigured)
            {
                return false;
            }

            bool serverAddressRequired = false;
            bool deviceNameRequired = false;

            // The server page is needed when the saved address is empty or cannot be reached.
            // ValidConnection makes a blocking HTTP request on the calling thread.
            if (string.IsNullOrEmpty(this.OriginalConfigurationData.ServerAddress) || (!ValidConnection()))
            {
                serverAddressRequired = true;
            }
            else
            {
                serverAddressRequired = false;
            }

            this.View.SetServerAddressPageRequired(serverAddressRequired);

            // The device name is read from the edited ConfigurationData, while the server address
            // above is read from OriginalConfigurationData.
            if (!string.IsNullOrEmpty(this.ConfigurationData.DeviceFriendlyName))
            {
                deviceNameRequired = false;
            }
            else
            {
                // Falls back to the name the view reports. It is stored in ConfigurationData so
                // OnSave keeps it without the user typing it.
                var deviceName = this.View.GetDeviceName();
                if (!string.IsNullOrEmpty(deviceName))
                {
                    this.ConfigurationData.DeviceFriendlyName = deviceName;
                    deviceNameRequired = false;
                }
                else
                {
                    deviceNameRequired = true;
                }
            }

            this.View.SetDeviceNamePageRequired(deviceNameRequired);

            // The wizard is needed when either page is needed.
            return serverAddressRequired || deviceNameRequired;
        }

        /// <summary>
        /// Determines whether [is configuration changed].
        /// </summary>
        /// <returns><c>true</c> if [is configuration changed]; otherwise, <c>false</c>.</returns>
        protected virtual bool IsConfigurationChanged()
        {
            // Plain string equality, so a null value and an empty string count as different.
            return this.ConfigurationData.ServerAddress != this.OriginalConfigurationData.ServerAddress ||
                (this.ConfigurationData.DeviceFriendlyName != this.OriginalConfigurationData.DeviceFriendlyName);
        }

        /// <summary>
        /// Executed when the save button is pressed
        /// </summary>
        protected virtual void OnSave()
        {
            // Only the server address and the configured flag go through the helper. The device
            // name is saved separately through SaveDataMessage below.
            this.configurationHelper.ConfigurationCollection.ServerAddress = this.ConfigurationData.ServerAddress;
            this.configurationHelper.ConfigurationCollection.IsApplicationConfigured = true;
            this.configurationHelper.Save();

            if (string.IsNullOrEmpty(this.ConfigurationData.DeviceFriendlyName))
            {
                // An empty name is replaced with a new GUID string, 36 characters such as
                // "3f2b...-...", so the device always has a name to save.
                ApplicationManager.Instance.DeviceFriendlyName = Guid.NewGuid().ToString();
            }
            else
            {
                ApplicationManager.Instance.DeviceFriendlyName = this.ConfigurationData.DeviceFriendlyName;
            }

            this.Broadcast(new SYNOLIO.Mobile.Client.Broadcast.IO.SaveDataMessage(SYNOLIO.Mobile.Client.ApplicationManager.Instance.DeviceFriendlyNameFilePath, ApplicationManager.Instance.DeviceFriendlyName, null));

            // The callback runs once the success dialog is dismissed.
            this.Broadcast(new ShowMessageDialogMessage(
                this,
                strings.Success,
                strings.SettingsSaved,
                false,
                () =>
                {
                    // Reinitialise comes first so that both copies below are built from the
                    // configuration just saved.
                    Client.ApplicationManager.Reinitialise();
                    // Both copies are built from the same source, so IsConfigurationChanged
                    // returns false right after a save.
                    this.OriginalConfigurationData = new ConfigurationCollection(Client.ApplicationManager.Instance.GetConfiguration());
                    this.ConfigurationData = new ConfigurationCollection(Client.ApplicationManager.Instance.GetConfiguration());

                    // Since IsApplicationConfigured was saved as true, this goes to the follow-on
                    // controller whenever the reloaded configuration reports that flag.
                    if (!IsWizardRequired())
                    {
                        this.BroadcastController.BroadcastMessage(new ShowControllerMessage(this, this.GetControllerShownIfWizardNotRequired(), null, true));
                    }
                    else
                    {
                        // Otherwise the wizard controller type is shown again.
                        this.BroadcastController.BroadcastMessage(new ShowControllerMessage(this, this.GetType(), null, true));
                    }
                }, true));
        }
        /// <summary>
        /// Whether registered URL can be accessed.
        /// </summary>
        /// <returns></returns>
        private bool ValidConnection()
        {
            string serverURL = this.OriginalConfigurationData.ServerAddress;
            try
            {

                // An address containing the placeholder test URL counts as unreachable, and no
                // request is sent.
                if (string.IsNullOrEmpty(serverURL) || serverURL.Contains(testUrl))
                {
                    return false;
                }

                HttpWebRequest getRequest = (HttpWebRequest)WebRequest.Create(serverURL);
                // KeepAlive is off so the check opens a fresh connection rather than reusing a
                // pooled one.
                getRequest.KeepAlive = false;

                // For many non-success statuses GetResponse throws WebException, so those cases
                // end in the catch below rather than the else branch.
                HttpWebResponse serverResponse = (HttpWebResponse)getRequest.GetResponse();

                if (serverResponse.StatusCode == HttpStatusCode.OK)
                {
                    serverResponse.Close();

                    this.isConnectionValid = true;
                }
                else
                {
                    serverResponse.Close();
                    this.isConnectionValid = false;
                }
            }
            catch (Exception ex)
            {
                // Any failure is broadcast as a notification, and the check reports false.
                this.Broadcast(new NotificationMessage(ex.Message, null));
                this.isConnectionValid = false;
            }
            // The result is also kept in a field, so it reflects the last check made.
            return this.isConnectionValid;
        }
    }
    /// <summary>
    /// A class containing configuration data for the application
    /// </summary>
    public class ConfigurationCollection
    {
        /// <summary>
        /// Gets or sets the server address.
        /// </summary>
        /// <value>The server address.</value>
        public string ServerAddress { get; set; }

        /// <summary>
        /// Gets or sets the device friendly name.
        /// </summary>
        /// <value>The device friendly name.</value>
        public string DeviceFriendlyName { get; set; }

        public bool IsApplicationConfigured { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ConfigurationCollection"/> class.
        /// </summary>
        /// <param name="configuration">The configuration.</param>
        public ConfigurationCollection(IConfigurationCollection configuration)
        {
            // DeviceFriendlyName is not copied, so it stays null in a new collection.
            this.ServerAddress = configuration.ServerAddress;
            this.IsApplicationConfigured = configuration.IsApplicationConfigured;
        }
    }
}
