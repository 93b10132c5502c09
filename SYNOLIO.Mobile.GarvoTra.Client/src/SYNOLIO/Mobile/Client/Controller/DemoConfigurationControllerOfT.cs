/*
 * Lets the user start the app in a prepared demo or normally, then moves on to the controller from
 * GetControllerTypeToLoadOnFinish. When demo features are off, no view handlers are attached and
 * the first activation moves straight on. Demos are subdirectories of an AppDemos folder. Starting
 * one rebuilds a __Current__ working directory, then copies the demo's versioned persisted data on
 * a background thread. It logs out and logs in with credentials read from the demo data, and only
 * on success switches the working directory to __Current__ and moves on.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using SYNOLIO.GPSMatching;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.Client.Broadcast.Controller;
using SYNOLIO.Mobile.Client.Broadcast.Dialog;
using SYNOLIO.Mobile.Client.Resources;
using SYNOLIO.Mobile.Client.View;
using Microsoft.Maui.Storage;

namespace SYNOLIO.Mobile.Client.Controller
{
    public class DemoConfigurationController<T> : Controller<T> where T : IDemoConfigurationView
    {
        /// <summary>
        /// When it names a listed demo, every activation starts that demo without user input; an
        /// unlisted name only raises a notification.
        /// </summary>
        public string AutoLoadDemoName { get; set; }

        protected string RootWorkingDirectory { get; set; }

        protected IFileSystem Io { get; private set; }

        protected string DemosDirectory
        {
            get
            {
                // Built from the root data directory, not the current one, so it stays the same
                // while a demo's working directory is active.
                return Path.Combine(GetRootFileDataDirectory(), "AppDemos");
            }
        }

        protected string[] DemoNames { get; set; }

        protected string SelectedDemoName { get; set; }

        /// <summary>
        /// Uses the platform's FileSystem.Current; the other constructor accepts any IFileSystem.
        /// </summary>
        public DemoConfigurationController(SYNOLIO.Broadcast.IBroadcastController broadcastController, IToaster toaster)
            : this(FileSystem.Current, broadcastController, toaster)
        {
        }

        public DemoConfigurationController(IFileSystem io, SYNOLIO.Broadcast.IBroadcastController broadcastController, IToaster toaster)
            : base(broadcastController, toaster)
        {
            this.Io = io;
        }

        /// <summary>
        /// Subclasses override this to choose the screen shown after the demo choice;
        /// LoginController by default.
        /// </summary>
        public virtual Type GetControllerTypeToLoadOnFinish()
        {
            return typeof(LoginController);
        }

        public override void AttachView(T viewType)
        {
            // With demo features off, no handler is attached to the view's events.
            if (!ApplicationManager.Instance.GetConfiguration().IsDemoFeaturesActive)
                return;

            viewType.StartDemo += OnStartDemo;
            viewType.StartNormally += OnStartNormally;
            // ContinueDemo is wired straight to OnFinished, so it moves on without any demo setup.
            viewType.ContinueDemo += OnFinished;
        }

        protected override void OnFirstActivated(object sender, EventArgs e)
        {
            base.OnFirstActivated(sender, e);

            if (!ApplicationManager.Instance.GetConfiguration().IsDemoFeaturesActive)
            {
                // Demo features off: skip straight to the next controller on the first activation.
                this.OnFinished();
                return;
            }

            // A demo already running keeps its name selected in the view.
            if (ApplicationManager.Instance.IsDemo)
            {
                this.SelectedDemoName = ApplicationManager.Instance.DemoName;
            }
        }

        protected override void OnActivated(object sender, EventArgs e)
        {
            base.OnActivated(sender, e);

            if (!ApplicationManager.Instance.GetConfiguration().IsDemoFeaturesActive)
                return;

            // A missing AppDemos folder gives an empty list rather than failing.
            if (!Directory.Exists(this.DemosDirectory))
            {
                this.DemoNames = new string[0];
            }
            else
            {
                var currentDemoDirectoryFullPath = Path.Combine(this.DemosDirectory, "__Current__");
                // GetDirectories returns full paths, so __Current__ is excluded by full-path
                // comparison. Each remaining entry is then cut to its last segment, so
                // root/AppDemos/Retail becomes Retail.
                this.DemoNames = Directory.GetDirectories(this.DemosDirectory)
                    .Where(directoryName => directoryName != currentDemoDirectoryFullPath).Select(d => d.Substring(d.LastIndexOf(Path.DirectorySeparatorChar) + 1)).ToArray();
            }

            this.View.SetDemoNames(this.DemoNames);
            this.View.SetCurrentDemoName(this.SelectedDemoName);
            this.View.SetIsDemoCurrentlyRunning(ApplicationManager.Instance.IsDemo);

            if (!string.IsNullOrEmpty(this.AutoLoadDemoName))
            {
                if (this.DemoNames.Contains(this.AutoLoadDemoName))
                {
                    this.View.SetCurrentDemoName(this.AutoLoadDemoName);
                    this.OnStartDemo();
                }
                else
                {
                    this.Broadcast(new NotificationMessage("AutoLoadDemoName property ignored - '" + this.AutoLoadDemoName + "' is no longer available.", true));
                }
            }
        }

        protected override void OnDeactivated(object sender, EventArgs e)
        {
            if (!ApplicationManager.Instance.GetConfiguration().IsDemoFeaturesActive)
                return;

            // Remembers the view's choice so the next activation shows it again.
            this.SelectedDemoName = this.View.GetDemoName();

            base.OnDeactivated(sender, e);
        }

        private void OnStartDemo()
        {
            this.SelectedDemoName = this.View.GetDemoName();
            this.SetupDemo(this.SelectedDemoName, () =>
            {
                // Runs on the setup thread after a successful login. The working directory moves
                // to the freshly built __Current__ before the next controller is shown.
                ApplicationManager.ChangeWorkingDirectory(Path.Combine(this.DemosDirectory, "__Current__"));
                this.OnFinished();
            });
        }

        private void SetupDemo(string demoName, Action onComplete)
        {
            // An empty name shows an error dialog and leaves the disk untouched.
            if (string.IsNullOrEmpty(demoName))
            {
                this.Broadcast(new ShowMessageDialogMessage(this, strings.Error, strings.CannotSetupDemoDemoNameRequired));
                return;
            }

            var currentDemoWorkingDirectory = Path.Combine(this.DemosDirectory, "__Current__");

            // __Current__ is deleted and recreated so no data from a previous demo survives.
            if (Directory.Exists(currentDemoWorkingDirectory))
            {
                Directory.Delete(currentDemoWorkingDirectory, true);
            }
            Directory.CreateDirectory(currentDemoWorkingDirectory);

            var currentDemoConfiguredPersistDirectory = Path.Combine(currentDemoWorkingDirectory, "Persist");
            // Persisted data is kept per application version, so only the folder for the running
            // version is prepared and copied.
            var currentDemoPersistDirectory = Path.Combine(currentDemoConfiguredPersistDirectory, ApplicationManager.Instance.ApplicationVersion);

            if (Directory.Exists(currentDemoPersistDirectory))
            {
                Directory.Delete(currentDemoPersistDirectory, true);
            }
            Directory.CreateDirectory(currentDemoPersistDirectory);

            var demoWorkingDirectory = Path.Combine(this.DemosDirectory, demoName);

            // Missing demo folders throw FileNotFoundException on the calling thread, before any
            // background work starts.
            if (!Directory.Exists(demoWorkingDirectory))
            {
                throw new FileNotFoundException("Demo Working Directory is missing!");
            }

            var demoConfiguredPersistDirectory = Path.Combine(demoWorkingDirectory, "Persist");
            var demoPersistDirectory = Path.Combine(demoConfiguredPersistDirectory, ApplicationManager.Instance.ApplicationVersion);

            if (!Directory.Exists(demoPersistDirectory))
            {
                throw new FileNotFoundException("Demo Persist Directory is missing!");
            }

            this.Broadcast(new NotificationMessage(string.Format("Setting up demo {0} - Started", demoName)));

            this.View.SetDemoLoadProgress(string.Format(strings.LoadingDemo, demoName), false);

            // Setup runs on a below-normal priority thread so the caller returns at once; the view
            // hears of progress only through SetDemoLoadProgress.
            new Thread(() =>
                       {
                           ApplicationManager.InitThread();

                           // The copy goes to a .persist folder under the demo's name in the
                           // AppDemos folder of GetDemoRootDirectory, not into __Current__.
                           var demoPath =
                               Path.Combine(
                                   Path.Combine(
                                       Path.Combine(ApplicationManager.GetDemoRootDirectory(), "AppDemos"),
                                       demoName),
                                   ".persist");

                           Directory.CreateDirectory(demoPath);

                           FileSystemHelper.DirectoryCopy(demoPersistDirectory, demoPath, true);

                           ApplicationManager.Instance.IsDemo = true;
                           ApplicationManager.Instance.DemoName = demoName;

                           ApplicationManager.Instance.Logout();


                           this.View.SetDemoLoadProgress(strings.LoginPleaseWait, true);

                           // Username and device pin come from the first app type data record,
                           // trimmed, and the password is a fixed value. An empty record list
                           // makes the index throw on this thread.
                           var username = ApplicationManager.Instance.GetDataAccess().GetAppTypeData(AppData.AppTypeData)[0].LoginDetails.Trim();
                           var password = "123456";

                           var pin = ApplicationManager.Instance.GetDataAccess().GetAppTypeData(AppData.AppTypeData)[0].DevicePin.Trim();
                           var errorMessage = string.Empty;

                           // When login fails its error is shown and the working directory is
                           // unchanged.
                           if (ApplicationManager.Instance.LoginWithPin(username, password, pin, ref errorMessage) == LoginStatus.Success)
                           {
                               onComplete();
                           }
                           else
                           {
                               this.Broadcast(new ShowMessageDialogMessage(this, strings.Error, errorMessage));
                           }
                       }) { Priority = ThreadPriority.BelowNormal }.Start();
        }

        private void OnStartNormally()
        {
            if (ApplicationManager.Instance.IsDemo)
            {
                // Only a running demo changed the working directory, so only then is it reset, by
                // passing null.
                ApplicationManager.ChangeWorkingDirectory(null);
            }

            OnFinished();
        }

        private void OnFinished()
        {
            this.Broadcast(new ShowControllerMessage(this, this.GetControllerTypeToLoadOnFinish(), null, true));
        }

        private string GetRootFileDataDirectory()
        {
            var currentWorkingDirectory = ApplicationManager.Instance.GetFileDataDirectory();

            // Finds the first AppDemos segment in the path. With '/' as separator,
            // X/AppDemos/__Current__ gives X, while a path without the segment is returned
            // unchanged.
            var indexOf = currentWorkingDirectory.IndexOf(Path.DirectorySeparatorChar + "AppDemos" + Path.DirectorySeparatorChar);

            if (indexOf == -1)
            {
                return currentWorkingDirectory;
            }

            return currentWorkingDirectory.Substring(0, indexOf);
        }
    }
}
