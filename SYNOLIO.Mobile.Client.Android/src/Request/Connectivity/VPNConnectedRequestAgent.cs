/*
 * Android agent for the VPN query. It hands the owner and callback to the shared
 * ConnectivityService, which answers synchronously by looking for an up or unknown-state interface
 * named ipsec0, tun0 or ppp0.
 */
using System;
using SYNOLIO.Mobile.Client.Request;
using SYNOLIO.Mobile.Client.Request.Connectivity;
using SYNOLIO.Broadcast;

namespace SYNOLIO.Mobile.Client.Android.Request.Connectivity
{
    public class VPNConnectedRequestAgent : RequestAgent<VPNConnectedRequest>, IVPNConnectedRequestAgent
    {
        public VPNConnectedRequestAgent(IBroadcastController broadcastController, IRequestManager requestManager) : base(broadcastController, requestManager)
        {
        }

        public void IsVPNConnected(object owner, Action<bool, string> callback)
        {
            ConnectivityService.Instance.IsVPNConnected(owner, callback);
        }
    }
}
