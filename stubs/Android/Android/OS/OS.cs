// Stand-in of Mono.Android (.NET for Android): Android.OS.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Runtime;

namespace Android.OS
{
    public sealed class Bundle : Java.Lang.Object
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public Bundle() { }
        public Bundle(Bundle other) { if (other != null) foreach (var kv in other.values) values[kv.Key] = kv.Value; }

        public bool ContainsKey(string key) => values.ContainsKey(key);
        public void Remove(string key) => values.Remove(key);
        public ICollection<string> KeySet() => values.Keys.ToList();
        public bool IsEmpty => values.Count == 0;
        public int Size() => values.Count;

        private T Get<T>(string key, T defaultValue) => key != null && values.TryGetValue(key, out var v) && v is T t ? t : defaultValue;

        public void PutString(string key, string value) => values[key] = value;
        public string GetString(string key) => Get<string>(key, null);
        public string GetString(string key, string defaultValue) => Get(key, defaultValue);
        public void PutBoolean(string key, bool value) => values[key] = value;
        public bool GetBoolean(string key) => Get(key, false);
        public bool GetBoolean(string key, bool defaultValue) => Get(key, defaultValue);
        public void PutInt(string key, int value) => values[key] = value;
        public int GetInt(string key) => Get(key, 0);
        public int GetInt(string key, int defaultValue) => Get(key, defaultValue);
        public void PutLong(string key, long value) => values[key] = value;
        public long GetLong(string key) => Get(key, 0L);
        public long GetLong(string key, long defaultValue) => Get(key, defaultValue);
        public void PutDouble(string key, double value) => values[key] = value;
        public double GetDouble(string key) => Get(key, 0d);
        public double GetDouble(string key, double defaultValue) => Get(key, defaultValue);
        public void PutBundle(string key, Bundle value) => values[key] = value;
        public Bundle GetBundle(string key) => Get<Bundle>(key, null);
        public void PutStringArray(string key, string[] value) => values[key] = value;
        public string[] GetStringArray(string key) => Get<string[]>(key, null);
        public void PutIntArray(string key, int[] value) => values[key] = value;
        public int[] GetIntArray(string key) => Get<int[]>(key, null);
        public void PutBooleanArray(string key, bool[] value) => values[key] = value;
        public bool[] GetBooleanArray(string key) => Get<bool[]>(key, null);
        public void PutByteArray(string key, byte[] value) => values[key] = value;
        public byte[] GetByteArray(string key) => Get<byte[]>(key, null);
        public void PutStringArrayList(string key, IList<string> value) => values[key] = value == null ? null : new List<string>(value);
        public IList<string> GetStringArrayList(string key) => Get<IList<string>>(key, null);
        public void PutParcelable(string key, IParcelable value) => values[key] = value;
        public Java.Lang.Object GetParcelable(string key) => Get<IParcelable>(key, null) as Java.Lang.Object;

        internal object GetValue(string key) => Get<object>(key, null);
        internal void PutValue(string key, object value) => values[key] = value;
    }

    public interface IParcelable : IJavaObject
    {
        int DescribeContents();
        void WriteToParcel(Parcel dest, ParcelableWriteFlags flags);
    }

    public interface IParcelableCreator : IJavaObject
    {
        Java.Lang.Object CreateFromParcel(Parcel source);
        Java.Lang.Object[] NewArray(int size);
    }

    [Flags]
    public enum ParcelableWriteFlags
    {
        None = 0,
        ReturnValue = 1,
    }

    public sealed class Parcel : Java.Lang.Object
    {
        /// <summary>
        /// Values are kept as objects in write order, and each read takes the next one, so reads
        /// must match the writes in order and type: a mismatch throws InvalidCastException and
        /// reading past the end throws InvalidOperationException, where Android's byte buffer gives
        /// zero or null.
        /// </summary>
        private readonly Queue<object> values = new Queue<object>();

        public static Parcel Obtain() => new Parcel();

        public void WriteInt(int value) => values.Enqueue(value);
        public int ReadInt() => (int)values.Dequeue();
        public void WriteString(string value) => values.Enqueue(value);
        public string ReadString() => (string)values.Dequeue();
        public void WriteBundle(Bundle value) => values.Enqueue(value);
        public Bundle ReadBundle() => (Bundle)values.Dequeue();
        public void Recycle() => values.Clear();
    }

    public interface IBinder : IJavaObject
    {
    }

    public class Binder : Java.Lang.Object, IBinder
    {
        public Binder() { }
        public Binder(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
    }

    public enum BuildVersionCodes
    {
        Kitkat = 19,
        Lollipop = 21,
        M = 23,
        N = 24,
        O = 26,
        P = 28,
        Q = 29,
        R = 30,
        S = 31,
        Tiramisu = 33,
        UpsideDownCake = 34,
    }

    public static class Build
    {
        public static string Manufacturer => "StandIn";
        public static string Model => "StandIn Tablet";
        public static IList<string> SupportedAbis => new[] { System.Runtime.InteropServices.RuntimeInformation.ProcessArchitecture == System.Runtime.InteropServices.Architecture.Arm64 ? "arm64-v8a" : "x86_64" };

        public static class VERSION
        {
            public static BuildVersionCodes SdkInt => BuildVersionCodes.UpsideDownCake;
            public static string Sdk => ((int)SdkInt).ToString();
            public static string Release => "14";
        }
    }

    public static class Environment
    {
        public static string DirectoryDownloads => "Download";
        public static Java.IO.File DataDirectory => new Java.IO.File(Android.StandIn.Screen.DataFolder);
        public static bool IsExternalStorageManager => true;

        public static Java.IO.File GetExternalStoragePublicDirectory(string type)
        {
            var dir = new Java.IO.File(System.IO.Path.Combine(Android.StandIn.Screen.DataFolder, "external", type));
            // Creates the folder under the data folder; Android returns the path without making
            // sure it exists.
            dir.Mkdirs();
            return dir;
        }
    }

    public static class Process
    {
        public static int MyPid() => System.Environment.ProcessId;
    }

    public class Vibrator : Java.Lang.Object
    {
        public void Vibrate(long milliseconds) { }
    }

    public enum WakeLockFlags
    {
        Partial = 1,
    }

    public sealed class PowerManager : Java.Lang.Object
    {
        public WakeLock NewWakeLock(WakeLockFlags flags, string tag) => new WakeLock();

        public sealed class WakeLock : Java.Lang.Object
        {
            public bool IsHeld { get; private set; }
            public void Acquire() => IsHeld = true;
            /// <summary>
            /// Any Release clears the lock here; Android's wake locks are reference counted by
            /// default, so each Acquire needs its own Release.
            /// </summary>
            public void Release() => IsHeld = false;
        }
    }

    public static class StrictMode
    {
        public static void SetThreadPolicy(ThreadPolicy policy) { }

        public sealed class ThreadPolicy : Java.Lang.Object
        {
            public sealed class Builder : Java.Lang.Object
            {
                public Builder DetectAll() => this;
                public Builder PenaltyLog() => this;
                public ThreadPolicy Build() => new ThreadPolicy();
            }
        }
    }

    [Flags]
    public enum ParcelFileMode
    {
        ReadOnly = 0x10000000,
    }

    public sealed class ParcelFileDescriptor : Java.Lang.Object
    {
        private ParcelFileDescriptor(Java.IO.File file) { File = file; }

        internal Java.IO.File File { get; }

        public static ParcelFileDescriptor Open(Java.IO.File file, ParcelFileMode mode) => new ParcelFileDescriptor(file);

        public void Close() { }
    }

    public static class SystemClock
    {
        /// <summary>
        /// Counts from the first use of SystemClock in this process; Android counts from boot,
        /// leaving out deep sleep.
        /// </summary>
        private static readonly System.Diagnostics.Stopwatch uptime = System.Diagnostics.Stopwatch.StartNew();

        public static long UptimeMillis() => uptime.ElapsedMilliseconds;
    }

    public sealed class Looper : Java.Lang.Object
    {
        private Looper() { }

        public static Looper MainLooper { get; } = new Looper();

        /// <summary>
        /// Null on any thread but the UI loop's; on Android any thread that has prepared a looper
        /// gets its own.
        /// </summary>
        public static Looper MyLooper() => Android.StandIn.UiLoop.IsUiThread ? MainLooper : null;
    }
}
