using SYNOLIO.Mobile.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.Sync.RemoteCommands
{
    /// <summary>
    /// Provides instances of <see cref="IRemoteCommand"/> for the given <see cref="RemoteCommand"/>s
    /// </summary>
    public interface IRemoteCommandFactory
    {
        /// <summary>
        /// Creates an <see cref="IRemoteCommand"/> instance for the given <paramref name="data"/>
        /// </summary>
        /// <param name="data">The data relating to the remote command to create is passed via the instance of <see cref="RemoteCommand"/></param>
        /// <returns>An instance of <see cref="IRemoteCommand"/> or <see langword="null"/> if no remote functionality is available</returns>
        IRemoteCommand CreateCommand(RemoteCommand data);
    }
}
