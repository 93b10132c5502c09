using System.IO;

namespace SYNOLIO.Mobile.Client
{
    /// <summary>
    /// Describes an AppCenter integration object.
    /// NOTE: Clients must call Start on an instance of this object, usually during their application's Init override, to start
    /// App Center with their configured values.
    /// </summary>
    public abstract class AppCenterIntegration
    {
        /// <summary>
        /// The name of the file containing the persisted App Center App Secret.
        /// </summary>
        private const string AppSecretPersistedFileName = "AppCenterAppSecret.key";

        /// <summary>
        /// Whether App Center has been started already.
        /// </summary>
        private bool isAppCenterStarted;

        /// <summary>
        /// Starts App Center with the specified appSecret.
        /// </summary>
        /// <param name="appSecret">The application secret.</param>
        protected abstract void StartAppCenter(string appSecret);

        /// <summary>
        /// Sets the application center log level to that configured.
        /// </summary>
        /// <param name="configuredAppCenterLogLevel">The configured application center log level.</param>
        protected abstract void SetAppCenterLogLevel(ConfigurationLogLevel configuredAppCenterLogLevel);

        /// <summary>
        /// Defines the interface that the client's configuration collection must support to allow the AppCenterIntegration to configure appropriately.
        /// </summary>
        public interface IConfigurationCollection
        {
            /// <summary>
            /// Gets or sets the application centers application secret.
            /// </summary>
            string AppCenterAppSecret { get; set; }

            /// <summary>
            /// Gets or sets the application centers log level.
            /// </summary>
            ConfigurationLogLevel AppCenterLogLevel { get; set; }
        }

        /// <summary>
        /// Gets the configuration.
        /// </summary>
        /// <value>The configuration.</value>
        protected IConfigurationCollection Configuration { get; private set; }

        /// <summary>
        /// Starts AppCenter.
        /// NOTE: Clients must call this, usually during their application's Init override.
        /// </summary>
        public void Start()
        {
            // Start is a no-op once App Center has started, so repeated calls start it at most
            // once per instance.
            if (this.isAppCenterStarted)
            {
                return;
            }

            var appSecret = "<APP_CENTER_APP_SECRET>";

            if (!string.IsNullOrWhiteSpace(appSecret))
            {
                this.StartAppCenter(appSecret);
                // The flag is set only after StartAppCenter returns, so a blank secret or a
                // throwing start leaves it false and a later Start call tries again.
                this.isAppCenterStarted = true;
            }
        }

        /// <summary>
        /// Configures the specified configuration collection.
        /// </summary>
        /// <param name="configurationCollection">The configuration collection.</param>
        public void Configure(IConfigurationCollection configurationCollection)
        {
            // A null collection is ignored: the previous Configuration stays and the persisted
            // secret is neither written nor deleted.
            if (configurationCollection != null)
            {
                // Configuration is replaced before persisting, so it holds the new collection even
                // if the file write below throws.
                this.Configuration = configurationCollection;
                // Persist then set the configuration
                this.SetPersistedAppCenterAppSecret(configurationCollection.AppCenterAppSecret);
                // The log level is applied only after the secret is persisted; an IO failure there
                // skips this call.
                this.SetAppCenterLogLevel(configurationCollection.AppCenterLogLevel);
            }
        }

        /// <summary>
        /// Gets any App Center App Secret that was previously persisted (see SetPersistedAppCenterAppSecret).
        /// </summary>
        /// <returns>The persisted App Center App Secret, or null.</returns>
        protected virtual string GetPersistedAppCenterAppSecret()
        {
            var folderPath = ApplicationManager.GetPrivateAppDataFolderPath();
            if (Directory.Exists(folderPath))
            {
                var appSecretPath = Path.Combine(folderPath, AppSecretPersistedFileName);
                if (File.Exists(appSecretPath))
                {
                    // The text is returned as read, without trimming, so stray newlines in the
                    // file reach the caller.
                    return File.ReadAllText(appSecretPath);
                }
            }

            return null;
        }

        /// <summary>
        /// Persists the specified App Secret to the Private App Data folder.
        /// NOTE: The persisted value can be retrieved using GetPersistedAppCenterAppSecret.
        /// </summary>
        /// <param name="appCenterAppSecret">The App Secret.  If null or empty, any previously persisted value is deleted.</param>
        protected virtual void SetPersistedAppCenterAppSecret(string appCenterAppSecret)
        {
            var folderPath = ApplicationManager.GetPrivateAppDataFolderPath();
            // The folder is created first so that WriteAllText does not fail on a missing
            // directory.
            if (!Directory.Exists(folderPath))
            {
                Directory.CreateDirectory(folderPath);
            }

            var appSecretPath = Path.Combine(folderPath, AppSecretPersistedFileName);
            // Only null or empty deletes the file; a whitespace-only secret is written as is.
            // File.Delete does not throw when the file is absent, so clearing twice is harmless.
            if (string.IsNullOrEmpty(appCenterAppSecret))
            {
                File.Delete(appSecretPath);
            }
            else
            {
                // Overwrites any earlier secret in full.
                File.WriteAllText(appSecretPath, appCenterAppSecret);
            }
        }

        /// <summary>
        /// The log level for Configuration.
        /// </summary>
        public enum ConfigurationLogLevel
        {
            /// <summary>
            /// The verbose
            /// </summary>
            Verbose = 0,

            /// <summary>
            /// The debug
            /// </summary>
            Debug,

            /// <summary>
            /// The information
            /// </summary>
            Info,

            /// <summary>
            /// The warn
            /// </summary>
            Warn,

            /// <summary>
            /// The error
            /// </summary>
            Error,

            /// <summary>
            /// The assert
            /// </summary>
            Assert,

            /// <summary>
            /// None
            /// </summary>
            None
        }
    }
}
