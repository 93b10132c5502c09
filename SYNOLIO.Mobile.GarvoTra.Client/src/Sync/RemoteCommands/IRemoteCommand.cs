namespace SYNOLIO.Mobile.GarvoTra.Client.Sync.RemoteCommands
{
    /// <summary>
    /// Provides command functionality that may be executed remotely
    /// </summary>
    public interface IRemoteCommand
    {
        /// <summary>
        /// Performs the <see cref="IRemoteCommand"/> functionality using the given <paramref name="parameter"/>
        /// </summary>
        /// <param name="parameter">Parameter to use for the <see cref="IRemoteCommand"/> functionality execution context</param>
        void Execute(object parameter);
    }
}
