/*
 * Asks the platform agent whether a VPN connection is active and passes the answer back to the
 * caller. The agent's reply is stored in two fields and then RequestExecuted is raised. The
 * RequestManager then calls CompleteRequest, which hands the stored flag and text to the optional
 * callback.
 */
using System;
using SYNOLIO.Mobile.Client.Controller;

namespace SYNOLIO.Mobile.Client.Request.Connectivity
{
    public class VPNConnectedRequest : Request<IVPNConnectedRequestAgent>
    {
        Action<bool, string> callback = null;
        private bool isConnected = false;
        private string additionalInfo = null;

        public VPNConnectedRequest(SYNOLIO.Broadcast.IBroadcastController broadcastController, IController owner, Action<bool, string> callback) : base(broadcastController, owner)
        {
            this.callback = callback;
        }
        
        public override void ExecuteRequest(IVPNConnectedRequestAgent agent)
        {
            try
            {
                // Parameter names shadow the fields, hence the explicit "this." assignments. The
                // stored values are read later by CompleteRequest, not here.
                Action<bool, string> rspCallback = (isConnected, additionalInfo) =>
                {
                    this.isConnected = isConnected;
                    this.additionalInfo = additionalInfo;
                    OnRequestExecuted();
                };
                agent.IsVPNConnected(OwningView, rspCallback);
            }
            catch (Exception ex)
            {
                throw new Exception("Error while checking for VPN connection status", ex);
            }
        }
        
        public override void CompleteRequest()
        {
            // With a null callback the request still completes, but the result is never seen by
            // anyone.
            if(callback != null)
                callback.Invoke(isConnected, additionalInfo);
        }
    }
}
