/*
 * Answers connectivity questions on Android: whether Wi-Fi or mobile data is connected, whether
 * Wi-Fi is enabled, whether a VPN interface is up, and which network type is active. Each
 * owner-based query casts its owner to a Context. Anything that is not a Context fails the
 * permission check, so the query reports false or an empty result without touching system
 * services. The callback and Task variants share the same private Check methods and compute their
 * answer synchronously on the calling thread. The request agents reach the service only through
 * Instance.
 */
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Net;
using Android.Net.Wifi;
using SYNOLIO.Mobile.Client.Request;
using System;
using System.Net.NetworkInformation;

namespace SYNOLIO.Mobile.Client.Android.Request.Connectivity
{
    public class ConnectivityService : IConnectivityService
    {
        #region Permissions
        private const string INTERNET_PERMISSION = "android.permission.INTERNET";

        private const string WIFI_STATE_PERMISSION = "android.permission.ACCESS_WIFI_STATE";

        private const string NETWORK_STATE_PERMISSION = "android.permission.ACCESS_NETWORK_STATE";
        #endregion

        /// <summary>
        /// Created on first access of Instance and reused afterwards. The class keeps no other
        /// state, so every query reads the system services afresh.
        /// </summary>
        private static ConnectivityService _instance;
        public static ConnectivityService Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ConnectivityService();
                }

                return _instance;
            }
        }

        /// <summary>
        /// Returns true if there is at least one type of network connectivity,
        /// i.e. mobile, wifi, bluetooth, etc
        /// </summary>
        /// <returns></returns>
        public bool IsConnected()
        {
            // Uses the application context rather than a caller's context, so this check needs no
            // owner. Only entries whose type name is WIFI or MOBILE, compared case-insensitively,
            // count toward the result. Any exception while reading the system service makes the
            // method return false.
            try
            {
                var connectivityManager = (ConnectivityManager)global::Android.App.Application.Context.GetSystemService(Context.ConnectivityService);
                var networks = connectivityManager.GetAllNetworkInfo();

                var wifi = false;
                var mobileData = false;

                foreach (NetworkInfo info in networks)
                {
                    if (info.TypeName.Equals("WIFI", StringComparison.InvariantCultureIgnoreCase)) if (info.IsConnected) wifi = true;
                    if (info.TypeName.Equals("MOBILE", StringComparison.InvariantCultureIgnoreCase)) if (info.IsConnected) mobileData = true;
                }

                return wifi || mobileData;
            }
            catch
            {
                return false;
            }
        }

        #region Permissions

        public bool IsInternetPermission(Context owner)
        {
            return IsPermission(owner, INTERNET_PERMISSION);
        }

        public bool IsWifiStatePermission(Context owner)
        {
            return IsPermission(owner, WIFI_STATE_PERMISSION);
        }

        public bool IsNetworkStatePermission(Context owner)
        {
            return IsPermission(owner, NETWORK_STATE_PERMISSION);
        }

        /// <summary>
        /// Returns false for a null owner, which is also what a non-Context owner becomes after the
        /// 'as Context' casts in the public methods. Otherwise the permission must be reported as
        /// Granted.
        /// </summary>
        private bool IsPermission(Context owner, String permissionName)
        {
            bool result = false;
            if (owner != null)
            {
                result = owner.CheckCallingOrSelfPermission(permissionName) == global::Android.Content.PM.Permission.Granted;
            }
            return result;
        }
        #endregion

        #region Wifi
        /// <summary>
        /// Invokes the callback synchronously before returning. It passes false when the owner is
        /// not a Context, the Wi-Fi state permission is missing, or no WifiManager is returned.
        /// </summary>
        public void IsWifiEnabled(object owner, Action<bool> callback)
        {
            var context = owner as Context;

            callback.Invoke(CheckWifiEnabled(context));
        }

        /// <summary>
        /// Requires ACCESS_WIFI_STATE rather than INTERNET. The permission check runs first, so a
        /// null context never reaches GetSystemService.
        /// </summary>
        private bool CheckWifiEnabled(Context context)
        {
            var result = false;

            if (IsWifiStatePermission(context))
            {
                var wifiManager = (WifiManager)context.GetSystemService(Context.WifiService);
                if (wifiManager != null)
                {
                    result = wifiManager.IsWifiEnabled;
                }
            }

            return result;
        }

        public void IsWifiConnected(object owner, Action<bool, string> callback)
        {
            var context = owner as Context;

            var result = CheckWifiConnected(context, out string additionalInfo);
            callback.Invoke(result, additionalInfo);
        }

        /// <summary>
        /// Task.FromResult wraps an answer that is already computed, so the returned task is
        /// complete before the caller awaits it.
        /// </summary>
        public Task<StateInfo> IsWifiConnectedAsync(object owner)
        {
            var context = owner as Context;
            var result = CheckWifiConnected(context, out string additionalInfo);
            return Task.FromResult(new StateInfo(result, additionalInfo));
        }

        /// <summary>
        /// Parameterless variant that uses the application context. Unlike CheckWifiConnected, it
        /// needs ACCESS_WIFI_STATE and treats Wi-Fi as connected when the supplicant state is
        /// Completed, not by checking the active network type. The SSID falls back to an empty
        /// string when the manager or connection info is null.
        /// </summary>
        public StateInfo IsWifiConnected()
        {
            if (IsWifiStatePermission(Application.Context))
            {
                var wifiManager = Application.Context.GetSystemService(Context.WifiService) as WifiManager;
                bool state = wifiManager?.ConnectionInfo?.SupplicantState == SupplicantState.Completed;
                var ssid = wifiManager?.ConnectionInfo?.SSID ?? string.Empty;

                return new StateInfo(state, ssid);
            }

            return new StateInfo(false, "No Wifi permission");
        }

        /// <summary>
        /// additionalInfo stays null when the INTERNET permission is missing or no
        /// ConnectivityManager is returned, so callers must allow a null text. Otherwise only an
        /// active, connected network of type Wifi gives true. For example, an active connected
        /// mobile network gives false with the 'enabled but not connected' text.
        /// </summary>
        private bool CheckWifiConnected(Context context, out string additionalInfo)
        {
            var result = false;
            additionalInfo = null;

            if (IsInternetPermission(context))
            {
                var connectivityManager = (ConnectivityManager)context.GetSystemService(Context.ConnectivityService);

                if (connectivityManager != null)
                {
                    NetworkInfo networkInfo = connectivityManager.ActiveNetworkInfo;
                    result = networkInfo != null && networkInfo.IsConnected && networkInfo.Type == ConnectivityType.Wifi;

                    if (result)
                    {
                        additionalInfo = "WiFi is enabled and connected to " + networkInfo.ExtraInfo;
                    }
                    else
                    {
                        additionalInfo = "WiFi is enabled but not connected";
                    }
                }
            }

            return result;
        }
        #endregion

        #region Mobile Data
        public void IsMobileDataConnected(object owner, Action<bool, string> callback)
        {
            var context = owner as Context;

            var result = CheckMobileDataConnected(context, out string additionalInfo);
            callback.Invoke(result, additionalInfo);
        }

        public Task<StateInfo> IsMobileDataConnectedAsync(object owner)
        {
            var context = owner as Context;

            var result = CheckMobileDataConnected(context, out string additionalInfo);
            return Task.FromResult(new StateInfo(result, additionalInfo));
        }

        /// <summary>
        /// Checks the active network first and falls back to scanning every network entry. The
        /// final !result step overwrites additionalInfo, so false always comes with the 'not
        /// available' text, including when the permission or manager is missing.
        /// </summary>
        private bool CheckMobileDataConnected(Context context, out string additionalInfo)
        {
            bool result = false;
            additionalInfo = null;

            if (IsInternetPermission(context))
            {
                ConnectivityManager connectivityManager = (ConnectivityManager)context.GetSystemService(Context.ConnectivityService);

                if (connectivityManager != null)
                {
                    NetworkInfo networkInfo = connectivityManager.ActiveNetworkInfo;
                    result = networkInfo != null && networkInfo.IsConnected && networkInfo.Type == ConnectivityType.Mobile;

                    if (result)
                    {
                        additionalInfo = "Mobile data connected to " + networkInfo.ExtraInfo;
                    }
                    else
                    {
                        // Check if there are no connection but mobile data is available
                        foreach (NetworkInfo info in connectivityManager.GetAllNetworkInfo())
                        {
                            // Any mobile entry with non-blank ExtraInfo counts as available, even
                            // though it is not active. Appending to the initially null text yields
                            // just the message, and several matches are joined with no separator.
                            // Example: with Wi-Fi active and one mobile entry whose ExtraInfo is
                            // "x", the result is true and "Mobile data not active but available
                            // with x".
                            if (info.Type == ConnectivityType.Mobile && !string.IsNullOrWhiteSpace(info.ExtraInfo))
                            {
                                result = true;
                                additionalInfo += "Mobile data not active but available with " + info.ExtraInfo;
                            }
                        }
                    }
                }
            }

            if (!result)
            {
                additionalInfo = "Mobile data is not available on the device";
            }

            return result;
        }
        #endregion

        #region VPN
        public void IsVPNConnected(object owner, Action<bool, string> callback)
        {
            var context = owner as Context;

            var result = CheckVPNConnected(context, out string additionalInfo);
            callback.Invoke(result, additionalInfo);
        }

        private bool CheckVPNConnected(Context context, out string additionalInfo)
        {
            bool result = false;
            additionalInfo = null;

            if (IsInternetPermission(context))
            {
                // Check each network interface if its one of the interface indicating a VPN
                foreach (var info in NetworkInterface.GetAllNetworkInterfaces())
                {
                    // Only interfaces whose status is Up or Unknown are inspected; every other
                    // status is skipped.
                    if (!info.OperationalStatus.Equals(OperationalStatus.Up) &&
                        !info.OperationalStatus.Equals(OperationalStatus.Unknown))
                        continue;

                    // Names are compared exactly and case-sensitively. Each match appends its
                    // text, so two matching interfaces give "VPN connectedVPN connected". With no
                    // match, the text is replaced at the end.
                    if (info.Name.Equals("ipsec0") || info.Name.Equals("tun0") || info.Name.Equals("ppp0"))
                    {
                        result = true;
                        additionalInfo += "VPN connected";
                    }
                }
            }

            if (!result)
            {
                additionalInfo = "VPN not connected on the device";
            }

            return result;
        }
        #endregion

        /// <summary>
        /// Returns one of three fixed texts for a known state. It returns an empty string when the
        /// owner is not a Context, the INTERNET permission is missing, no manager is returned, or
        /// the active connected network is neither mobile nor Wi-Fi.
        /// </summary>
        public string GetConnectionType(object owner)
        {
            var context = owner as Context;

            if (IsInternetPermission(context))
            {
                ConnectivityManager connectivityManager = (ConnectivityManager)context.GetSystemService(Context.ConnectivityService);

                if (connectivityManager != null)
                {
                    NetworkInfo networkInfo = connectivityManager.ActiveNetworkInfo;

                    if (networkInfo == null || !networkInfo.IsConnected)
                    {
                        return "Device is not connected to the internet";
                    }

                    if (networkInfo.Type == ConnectivityType.Mobile)
                    {
                        return "Mobile Network";
                    }

                    if (networkInfo.Type == ConnectivityType.Wifi)
                    {
                        return "Wifi";
                    }
                }
            }

            return string.Empty;
        }
    }
}
