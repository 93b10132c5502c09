// Stand-in of Mono.Android (.NET for Android): Android.Net, Android.Net.Wifi.
using System;
using System.Collections.Generic;
using Android.OS;

namespace Android.Net
{
    public sealed class Uri : Java.Lang.Object, IParcelable
    {
        private readonly string value;

        private Uri(string value) { this.value = value; }

        public static Uri Parse(string uriString) => new Uri(uriString);
        public static Uri FromFile(Java.IO.File file) => new Uri("file://" + file.AbsolutePath);

        public string Scheme => value.Contains(':') ? value.Substring(0, value.IndexOf(':')) : null;

        // The local file a file:// or content:// (FileProvider) uri stands for.
        public string Path
        {
            get
            {
                if (value.StartsWith("file://")) return value.Substring(7);
                if (value.StartsWith("content://"))
                {
                    var rest = value.Substring(10);
                    var slash = rest.IndexOf('/');
                    return slash < 0 ? rest : rest.Substring(slash);
                }
                return System.Uri.TryCreate(value, UriKind.Absolute, out var u) ? u.AbsolutePath : value;
            }
        }

        public int DescribeContents() => 0;
        public void WriteToParcel(Parcel dest, ParcelableWriteFlags flags) => dest.WriteString(value);

        public override string ToString() => value;
        public override bool Equals(object obj) => obj is Uri u && u.value == value;
        public override int GetHashCode() => value.GetHashCode();
    }

    public enum ConnectivityType
    {
        Mobile = 0,
        Wifi = 1,
    }

    public class NetworkInfo : Java.Lang.Object
    {
        internal NetworkInfo(ConnectivityType type) { Type = type; }

        public bool IsConnected => true;
        public ConnectivityType Type { get; }
        public string TypeName => Type == ConnectivityType.Wifi ? "WIFI" : "MOBILE";
        public string ExtraInfo => Type == ConnectivityType.Wifi ? "\"StandIn\"" : null;
    }

    public class ConnectivityManager : Java.Lang.Object
    {
        /// <summary>
        /// Always a connected Wi-Fi network here; Android gives null when no network is active.
        /// </summary>
        public NetworkInfo ActiveNetworkInfo => new NetworkInfo(ConnectivityType.Wifi);
        public NetworkInfo[] GetAllNetworkInfo() => new[] { new NetworkInfo(ConnectivityType.Wifi) };
    }
}

namespace Android.Net.Wifi
{
    public enum SupplicantState
    {
        Completed = 9,
    }

    public class WifiManager : Java.Lang.Object
    {
        public bool IsWifiEnabled => true;
        public WifiInfo ConnectionInfo => new WifiInfo();
    }

    public class WifiInfo : Java.Lang.Object
    {
        /// <summary>
        /// Always Completed with a fixed quoted SSID; Android reports the live supplicant state and
        /// the network's own name.
        /// </summary>
        public SupplicantState SupplicantState => SupplicantState.Completed;
        public string SSID => "\"StandIn\"";
    }
}
