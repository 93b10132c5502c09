using System;
using SYNOLIO.Mobile.Client.Controller;
using SYNOLIO.Mobile.Client.Request.Notification;

namespace SYNOLIO.Mobile.Client.Request.Update
{
    /// <summary>
    /// Request to use the installer at a supplied file location to install an update to the application
    /// </summary>
    public class RunInstallerRequest : Request<IRunInstallerRequestAgent>
    {
        private readonly IController owner;
        private readonly string filePath;
        private readonly Action callback;

        public RunInstallerRequest(SYNOLIO.Broadcast.IBroadcastController broadcastController, IController owner, string filePath, Action callback) : base(broadcastController, owner)
        {
            this.owner = owner;
            this.filePath = filePath;
            this.callback = callback;
        }

        public override void ExecuteRequest(IRunInstallerRequestAgent agent)
        {
            //try to run the installer on the supplied file, call back on OnRequestExecuted afterwards
            try
            {
                // OnRequestExecuted is passed as the agent's completion, so the callback only runs
                // once the agent reports the installer has finished or returned.
                agent.LaunchInstaller(this.OwningView, this.filePath, OnRequestExecuted);
            }
            catch (Exception ex)
            {
                // The message names the concrete agent type, so a failing platform implementation
                // can be identified.
                throw new Exception(agent.GetType().FullName + " threw exception invoking LaunchInstaller.", ex);
            }
        }

        public override void CompleteRequest()
        {
            // A null callback is allowed, and then completion only untracks the request.
            callback?.Invoke();
        }
    }
}
