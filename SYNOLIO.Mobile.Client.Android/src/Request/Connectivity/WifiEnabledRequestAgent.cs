/*
 * Android agent that asks whether Wi-Fi is enabled. ConnectivityService answers synchronously and
 * reports false when the owner is not a Context or the Wi-Fi state permission is missing.
 */
using System;
using SYNOLIO.Mobile.Client.Request;
using SYNOLIO.Mobile.Client.Request.Connectivity;
using SYNOLIO.Broadcast;

namespace SYNOLIO.Mobile.Client.Android.Request.Connectivity
{
    public class WifiEnabledRequestAgent : RequestAgent<WifiEnabledRequest>, IWifiEnabledRequestAgent
    {
        public WifiEnabledRequestAgent(IBroadcastController broadcastController, IRequestManager requestManager) : base(broadcastController, requestManager)
        {
        }

        public void IsWifiEnabled(object owner, Action<bool> callback)
        {
            ConnectivityService.Instance.IsWifiEnabled(owner, callback);
        }
    }
}
