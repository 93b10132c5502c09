/*
 * Event data carrying one request, fixed by the constructor because the setter is private.
 */
using System;

namespace SYNOLIO.Mobile.Client.Request
{
    public class RequestExecutedEventArgs:EventArgs
    {
        public IRequest Request { get; private set; }

        public RequestExecutedEventArgs(IRequest request) 
        {
            Request = request;
        }
    }
}
