using SYNOLIO.Mobile.Client.Persistance;

namespace SYNOLIO.Mobile.Client.Android
{
    /// <summary>
    /// The app's folders on external storage: "mobile" is the working directory and
    /// "mobile/persist" holds the database and the files kept across installations. A running
    /// demo works in its own directory, so its "persist" folder is the one under that directory.
    /// </summary>
    public class AppStorageAccess : IAppStorageAccess
    {
        private static string ExternalFilesDir(string type) => global::Android.App.Application.Context.GetExternalFilesDir(type).Path;

        public string InternalStoragePath => PersistentStoragePath;

        public string BackupLocationPath => System.IO.Path.Combine(WorkingDirectoryPath, "Backup");

        public string WorkingDirectoryPath => ExternalFilesDir("mobile");

        public string PersistentStoragePath => ApplicationManager.IsInitialised ? System.IO.Path.Combine(ApplicationManager.Instance.GetWorkingDirectory(), "persist") : ExternalFilesDir("mobile/persist");

        public string FileManagerStoragePath => WorkingDirectoryPath;

        public string GeneralFileDirPath => ExternalFilesDir(null);

        // Outside the working directory, which is what gets zipped into it.
        public string ZipFileDirPath => ExternalFilesDir("zip");

        public string AutoUpgradePath => ExternalFilesDir("update");

        // Where the configuration was kept before it moved to the working directory.
        public string MigratedConfigPath => System.IO.Path.Combine(global::Android.App.Application.Context.FilesDir.Path, "application.config");
    }
}
