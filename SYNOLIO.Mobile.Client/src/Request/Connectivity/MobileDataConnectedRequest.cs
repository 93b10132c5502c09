/*
 * Asks the platform agent whether mobile data is connected and passes the answer back to the
 * caller. ExecuteRequest gives the agent a callback that stores the flag and the extra text and
 * then raises RequestExecuted. The RequestManager reacts by calling CompleteRequest, which
 * forwards the stored values to the caller's callback.
 */
using System;
using SYNOLIO.Mobile.Client.Controller;

namespace SYNOLIO.Mobile.Client.Request.Connectivity
{
    public class MobileDataConnectedRequest : Request<IMobileDataConnectedRequestAgent>
    {
        /// <summary>
        /// May be null; CompleteRequest then skips the call and the result is dropped.
        /// </summary>
        Action<bool, string> callback = null;
        private bool isConnected = false;
        private string additionalInfo = null;

        public MobileDataConnectedRequest(SYNOLIO.Broadcast.IBroadcastController broadcastController, IController owner, Action<bool, string> callback) : base(broadcastController, owner)
        {
            this.callback = callback;
        }
        
        public override void ExecuteRequest(IMobileDataConnectedRequestAgent agent)
        {
            try
            {
                // The lambda parameters shadow the fields, so "this." is needed to store into
                // them. If the agent never invokes this lambda, the request never completes.
                Action<bool, string> rspCallback = (isConnected, additionalInfo) =>
                {
                    this.isConnected = isConnected;
                    this.additionalInfo = additionalInfo;
                    OnRequestExecuted();
                };
                agent.IsMobileDataConnected(OwningView, rspCallback);
            }
            catch (Exception ex)
            {
                throw new Exception("Error while checking for mobile data connect status", ex);
            }
        }
        
        public override void CompleteRequest()
        {
            if(callback != null)
                callback.Invoke(isConnected, additionalInfo);
        }
    }
}
