// Stand-in of Mono.Android (.NET for Android): Android.Content.PM. Only the app itself is installed.
using System;
using System.Collections.Generic;
using Android.StandIn;

namespace Android.Content.PM
{
    public enum Permission
    {
        Denied = -1,
        Granted = 0,
    }

    public enum ScreenOrientation
    {
        Unspecified = -1,
        Landscape = 0,
        Portrait = 1,
        ReverseLandscape = 8,
        ReversePortrait = 9,
    }

    [Flags]
    public enum ConfigChanges
    {
        KeyboardHidden = 32,
        Orientation = 128,
        ScreenSize = 1024,
    }

    [Flags]
    public enum PackageInfoFlags
    {
        Activities = 1,
        MatchDefaultOnly = 65536,
    }

    public class ApplicationInfo : Java.Lang.Object
    {
        public string PackageName { get; set; }
        public bool Enabled { get; set; } = true;
    }

    public class ActivityInfo : Java.Lang.Object
    {
        public string PackageName { get; set; }
        public string Name { get; set; }
    }

    public class ResolveInfo : Java.Lang.Object
    {
        public ActivityInfo ActivityInfo { get; set; }
    }

    public class PackageInfo : Java.Lang.Object
    {
        public string PackageName { get; set; }
        public string VersionName { get; set; }
    }

    public class PackageManager : Java.Lang.Object
    {
        internal static readonly PackageManager Instance = new PackageManager();

        // Activities of other apps that answer an intent; the stand-in plays the camera.
        public IList<ResolveInfo> QueryIntentActivities(Intent intent, PackageInfoFlags flags)
        {
            // The flags are ignored in this stub, whereas on Android MatchDefaultOnly keeps only
            // activities that take the default category.
            var result = new List<ResolveInfo>();
            if (ExternalApps.Answers(intent)) result.Add(new ResolveInfo { ActivityInfo = new ActivityInfo { PackageName = ExternalApps.PackageFor(intent), Name = "StandIn" } });
            return result;
        }

        public Intent GetLaunchIntentForPackage(string packageName) =>
            packageName == Screen.PackageName ? new Intent(Screen.Application, ExternalApps.LauncherActivity) : null;

        public ApplicationInfo GetApplicationInfo(string packageName, PackageInfoFlags flags) =>
            packageName == Screen.PackageName ? new ApplicationInfo { PackageName = packageName } : throw new NameNotFoundException(packageName);

        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags) =>
            packageName == Screen.PackageName ? new PackageInfo { PackageName = packageName, VersionName = Screen.AppAssembly?.GetName().Version?.ToString() } : throw new NameNotFoundException(packageName);

        public class NameNotFoundException : Java.Lang.Exception
        {
            public NameNotFoundException(string name) : base(name) { }
        }
    }
}
