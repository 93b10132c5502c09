/*
 * Android agent for the mobile data query. It forwards to the shared ConnectivityService, which
 * calls back synchronously with a boolean and a descriptive text; that text is the 'not available'
 * message whenever the result is false.
 */
using SYNOLIO.Mobile.Client.Request;
using SYNOLIO.Mobile.Client.Request.Connectivity;
using System;
using SYNOLIO.Broadcast;

namespace SYNOLIO.Mobile.Client.Android.Request.Connectivity
{
    public class MobileDataConnectedRequestAgent : RequestAgent<MobileDataConnectedRequest>, IMobileDataConnectedRequestAgent
    {
        public MobileDataConnectedRequestAgent(IBroadcastController broadcastController, IRequestManager requestManager) : base(broadcastController, requestManager)
        {
        }

        public void IsMobileDataConnected(object owner, Action<bool, string> callback)
        {
            ConnectivityService.Instance.IsMobileDataConnected(owner, callback);
        }
    }
}
