using System;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client.Controller;
using SYNOLIO.Mobile.Client.Request.Location;

namespace SYNOLIO.Mobile.Client.Broadcast.Location
{
    /// <summary>
    /// Asks to start the location service, checking the location every given number of
    /// milliseconds.
    /// </summary>
    public class StartLocationServiceMessage : BroadcastMessage
    {
        public IController Owner { get; private set; }
        public int CheckLocationMilliseconds { get; private set; }
        public Action<bool> LocationServiceStarted { get; private set; }


        /// <summary>
        /// The callback reports whether the start succeeded, and may be null.
        /// </summary>
        public StartLocationServiceMessage(IController owner, int checkLocationMilliseconds, Action<bool> locationServiceStarted)
        {
            Owner = owner;
            CheckLocationMilliseconds = checkLocationMilliseconds;
            LocationServiceStarted = locationServiceStarted;
        }

        //Standard EDA Apps should not need to stop and start the service as it better to attach and detach location listeners
        public StartLocationServiceMessage(IController owner, int checkLocationMilliseconds) : this(owner, checkLocationMilliseconds, null)
        {
        }
    }
}
