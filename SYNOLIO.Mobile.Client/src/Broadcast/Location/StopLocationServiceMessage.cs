using System;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client.Controller;
using SYNOLIO.Mobile.Client.Request.Location;

namespace SYNOLIO.Mobile.Client.Broadcast.Location
{
    /// <summary>
    /// Asks to stop the location service; the callback reports whether it stopped.
    /// </summary>
    public class StopLocationServiceMessage : BroadcastMessage
    {
        public IController Owner { get; private set; }
        public Action<bool> LocationServiceStopped { get; private set; }


        public StopLocationServiceMessage(IController owner, Action<bool> locationServiceStopped)
        {
            Owner = owner;
            LocationServiceStopped = locationServiceStopped;
        }

        //Standard EDA Apps should not need to stop and start the service as it better to attach and detach location listeners
        public StopLocationServiceMessage(IController owner) : this(owner, null)
        {
        }
    }
}
