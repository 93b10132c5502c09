/*
 * Launches an installer from a file path, then calls back with no arguments.
 */
namespace SYNOLIO.Mobile.Client.Request.Update
{
    public interface IRunInstallerRequestAgent : IRequestAgent<RunInstallerRequest>
    {
        void LaunchInstaller(object owner, string filePath, Action callback);
    }
}
