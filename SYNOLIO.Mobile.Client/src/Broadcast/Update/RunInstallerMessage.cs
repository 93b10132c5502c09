/*
 * Names an installer file to run and the controller that owns the action; both are fixed at
 * construction.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client.Controller;

namespace SYNOLIO.Mobile.Client.Broadcast.Update
{
    public class RunInstallerMessage : BroadcastMessage
    {
        public IController Owner { get; private set; }
        public string FilePath { get; private set; }

        public RunInstallerMessage(IController owner, string filePath)
        {
            Owner = owner;
            FilePath = filePath;
        }
    }
}
