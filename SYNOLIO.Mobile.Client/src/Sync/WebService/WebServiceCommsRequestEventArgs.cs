/*
 * Event data that carries one MobileService proxy, set in the constructor and read-only to
 * handlers afterwards.
 */
using System;
using SYNOLIO.Mobile.Client.ServiceRef;

namespace SYNOLIO.Mobile.Client.Sync.WebService
{
    public class WebServiceCommsRequestEventArgs : EventArgs
    {
        public MobileService WebServiceProxy { get; private set; }

        public WebServiceCommsRequestEventArgs(MobileService webServiceProxy)
        {
            WebServiceProxy = webServiceProxy;
        }
    }
}
