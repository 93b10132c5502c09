using SYNOLIO.Mobile.GarvoTra.Client.Sync.RemoteCommands;

namespace SYNOLIO.Mobile.GarvoTra.Client.Sync
{
    /// <summary>
    /// Responsible for processing new remote import events received.
    /// </summary>
    public interface IRemoteCommandProcessor
    {
        /// <summary>
        /// Process any new remote events received
        /// </summary>
        void Process();
    }
}
