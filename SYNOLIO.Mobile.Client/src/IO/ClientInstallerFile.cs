/*
 * Describes client installer files: the code sets a fixed name prefix, the "installer" extension
 * and a folder of their own. Each constructor passes the owner type name, owner id, id and content
 * on to the base File unchanged.
 */
namespace SYNOLIO.Mobile.Client.IO
{
    public class ClientInstallerFile : File
    {
        public const string PREFIX = "ClientInstaller_";

        public override string Prefix => PREFIX;

        public override string Extension => "installer";

        /// <summary>
        /// Builds the path from the directory the base class reports plus a "ClientInstaller"
        /// subfolder, so these files sit apart from the base class's other files.
        /// </summary>
        public override string BaseDirectory => System.IO.Path.Combine(base.BaseDirectory, "ClientInstaller");

        public ClientInstallerFile()
        {
        }

        public ClientInstallerFile(string ownerTypeName, int ownerId) : base(ownerTypeName, ownerId)
        {
        }

        public ClientInstallerFile(string ownerTypeName, int ownerId, int id) : base(ownerTypeName, ownerId, id)
        {
        }

        public ClientInstallerFile(string ownerTypeName, int ownerId, int id, byte[] content) : base(ownerTypeName, ownerId, id, content)
        {
        }
    }
}
