/*
 * Android agent for the Wi-Fi connected query. It uses the callback overload of
 * ConnectivityService, which reports true only for a connected active Wi-Fi network and can pass a
 * null text.
 */
using System;
using SYNOLIO.Mobile.Client.Request;
using SYNOLIO.Mobile.Client.Request.Connectivity;
using SYNOLIO.Broadcast;

namespace SYNOLIO.Mobile.Client.Android.Request.Connectivity
{
    public class WifiConnectedRequestAgent : RequestAgent<WifiConnectedRequest>, IWifiConnectedRequestAgent
    {
        public WifiConnectedRequestAgent(IBroadcastController broadcastController, IRequestManager requestManager) : base(broadcastController, requestManager)
        {
        }

        public void IsWifiConnected(object owner, Action<bool, string> callback)
        {
            ConnectivityService.Instance.IsWifiConnected(owner, callback);
        }
    }
}
