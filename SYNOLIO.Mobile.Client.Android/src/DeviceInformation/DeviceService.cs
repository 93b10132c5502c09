/*
 * Gathers device facts for diagnostics: fixed values come straight from Build, storage sizes from
 * the data directory, and RAM and app memory figures from a timer. Every ten seconds the timer
 * reads /proc/meminfo and queries the activity manager. CreateDeviceInfoFile writes a one-off text
 * summary of these values into the app's working directory. The RAM values stay null until the
 * first timer run, so a summary written earlier shows them empty.
 */
using Android.App;
using Android.Content;
using Android.Net;
using Android.OS;
using Java.IO;
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

using SYNOLIO.Mobile.Client.DeviceInformation;
using SYNOLIO.Mobile.Client.Persistance;
using SYNOLIO.Mobile.Entity;
using SYNOLIO.Mobile.Entity.Util;

namespace SYNOLIO.Mobile.Client.Android.DeviceInformation
{
    /// <summary>
    /// The device information service
    /// </summary>
    public class DeviceService : IDeviceService
    {
        const string DeviceInfoFileName = "deviceinfo.txt";
        const string FriendlyNameFileName = "Device.FriendlyName";

        IConnectivityService connectivityService;
        global::Android.Content.Context context;
        System.Timers.Timer refreshDataTimer;
        IAppStorageAccess appStorageAccess;

        const string TotalMemoryProperty = "MemTotal";
        const string FreeMemoryProperty = "MemFree";
        /// <summary>
        /// Milliseconds between memory refreshes.
        /// </summary>
        const int RefreshDataInterval = 10000; // 10 seconds

        public string DeviceId { get; private set; }
        public string DeviceName { get { return Build.Model; } }
        public string Manufacturer { get { return Build.Manufacturer; } }
        public string AndroidVersion { get { return Build.VERSION.Release; } }
        public string DeviceTotalMemory { get { return GetTotalSpace(); } }
        public string DeviceResolutionDpi { get { return GetDisplayResolution(); } }
        public string SDKVersion { get { return Build.VERSION.Sdk; } }
        public string DeviceAvailableMemory { get { return GetAvailableSpace(); } }
        public string TotalRamMemory { get; private set; }
        public string FreeRamMemory { get; private set; }
        public MemoryInfo AppMemoryInfo { get; private set; }
        public string InternetConnectionType { get { return connectivityService.GetConnectionType(context); } }
        /// <summary>
        /// Reports the first supported ABI, which Android lists in order of preference, or
        /// "Unknown" when there is none.
        /// </summary>
        public string DeviceArchitecture { get { return Build.SupportedAbis.FirstOrDefault() ?? "Unknown"; } }

        public DeviceService(IConnectivityService connectivityService, global::Android.Content.Context context, IAppStorageAccess appStorageAccess)
        {
            this.connectivityService = connectivityService;
            this.context = context;
            this.appStorageAccess = appStorageAccess;

            // The timer starts on construction, so the first refresh happens about ten seconds
            // later.
            this.refreshDataTimer = new System.Timers.Timer(RefreshDataInterval);
            this.refreshDataTimer.Elapsed += Timer_Elapsed;
            this.refreshDataTimer.Start();
        }

        private void Timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // The timer is stopped while refreshing so a slow read cannot overlap the next tick,
            // and it is started again even after an error, which is only written to the console.
            refreshDataTimer.Stop();
            try
            {
                TotalRamMemory = GetMemInfo(TotalMemoryProperty);
                FreeRamMemory = GetMemInfo(FreeMemoryProperty);

                RefreshAppMemoryInfo();
            }
            catch (Exception ex)
            {
                System.Console.WriteLine("Error refreshing app memory info: " + ex.Message);
            }
            refreshDataTimer.Start();
        }

        private string GetDisplayResolution()
        {
            return $"{context.Resources.DisplayMetrics.WidthPixels} X {context.Resources.DisplayMetrics.HeightPixels}";
        }

        /// <summary>
        /// Query the OS to update the app's current memory info
        /// </summary>
        public void RefreshAppMemoryInfo()
        {
            // Asks for the memory info of this process alone by passing its own pid, and takes the
            // single result if there is one.
            var runtimeInfo = ((ActivityManager)context.GetSystemService(Context.ActivityService)).GetProcessMemoryInfo(new int[] { Process.MyPid() }).FirstOrDefault();

            if (runtimeInfo != null)
            {
                // The PSS figures arrive in kilobytes and are multiplied by 1024 to give bytes,
                // e.g. 51200 kB becomes 52428800; managed memory comes from the GC without forcing
                // a collection.
                AppMemoryInfo = new MemoryInfo()
                {
                    ManagedMemory = GC.GetTotalMemory(forceFullCollection: false),
                    UnmanagedMemory = runtimeInfo.TotalPss * 1024L,
                    DalvikMemory = runtimeInfo.DalvikPss * 1024L,
                    NativePss = runtimeInfo.NativePss * 1024L,
                    OtherPss = runtimeInfo.OtherPss * 1024L
                };
            }
        }

        private string GetMemInfo(string propertyName)
        {
            try
            {
                using (var reader = new RandomAccessFile("/proc/meminfo", "r"))
                {
                    string line = string.Empty;

                    // Scans line by line and uses the first line containing the property name; a
                    // line such as "MemTotal: 3809316 kB" splits on the colon into two parts, and
                    // the value part is converted.
                    while ((line = reader.ReadLine()) != null)
                    {
                        if (line.Contains(propertyName))
                        {
                            var parts = line.Split(":", StringSplitOptions.None);
                            return parts.Length == 2 ? parts[1].ToDataStorageUnit() : "N/A";
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // A read failure returns N/A with the exception text appended, and a property that
                // is never found returns plain N/A.
                return $"N/A, {ex}";
            }

            return "N/A";
        }

        private string GetTotalSpace()
        {
            var path = global::Android.OS.Environment.DataDirectory;

            // 1073741824 is 2^30, so bytes become gigabytes rounded to four decimals, e.g.
            // 34359738368 bytes gives "32 GB".
            return $"{Math.Round((double)path.TotalSpace / 1073741824, 4)} GB";
        }

        private string GetAvailableSpace()
        {
            var path = global::Android.OS.Environment.DataDirectory;

            // this is the real hard-disk space available to the system
            return $"{Math.Round((double)path.FreeSpace / 1073741824, 4)} GB";
        }

        public async Task CreateDeviceInfoFile()
        {
            var filePath = Path.Combine(appStorageAccess.WorkingDirectoryPath, DeviceInfoFileName);

            // The file is written only once; an existing file is left as it is, even if the device
            // values have changed since.
            if (!System.IO.File.Exists(filePath))
            {
                var friendlyNameFilePath = Path.Combine(appStorageAccess.WorkingDirectoryPath, FriendlyNameFileName);

                string friendlyName = string.Empty;

                // A non-blank friendly name file overrides the device model as the reported name.
                if (System.IO.File.Exists(friendlyNameFilePath))
                {
                    friendlyName = System.IO.File.ReadAllText(friendlyNameFilePath);
                }

                using (var file = System.IO.File.Create(filePath))
                {
                    var sb = new StringBuilder();

                    sb.Append(string.Format("Device Name: {0} \r\n", string.IsNullOrWhiteSpace(friendlyName) ? DeviceName : friendlyName));
                    sb.Append($"Manufacturer: {Manufacturer} \r\n");
                    sb.Append($"Android Version: {AndroidVersion} \r\n");
                    sb.Append($"SDK Version: {SDKVersion} \r\n");
                    sb.Append($"Total Space On Device: {DeviceTotalMemory} \r\n");
                    sb.Append($"Available Space On Device: {DeviceAvailableMemory} \r\n");
                    sb.Append($"Display Resolution: {DeviceResolutionDpi} \r\n");
                    sb.Append($"RAM: {TotalRamMemory} \r\n");
                    sb.Append($"Internet Connection Type: {InternetConnectionType} \r\n");
                    // The application version is read from the assembly that contains this class.
                    sb.Append($"Application Version: {this.GetType().Assembly.GetName().Version.ToString()}");

                    byte[] text = Encoding.UTF8.GetBytes(sb.ToString());

                    await file.WriteAsync(text, 0, text.Length);
                }
            }
        }

        public void SetDeviceId(string deviceId)
        {
            DeviceId = deviceId;
        }
    }
}
