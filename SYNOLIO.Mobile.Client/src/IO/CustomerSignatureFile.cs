/*
 * Describes customer signature files by replacing only the prefix. The extension comes from
 * SignatureFile, and each constructor passes its arguments to the base.
 */
namespace SYNOLIO.Mobile.Client.IO
{
    public class CustomerSignatureFile : SignatureFile
    {
        public const string PREFIX = "CustomerSignature_";

        /// <summary>
        /// Both the prefix and SignatureFile.EXTENSION must match, so a file with this prefix but
        /// another extension gives false. A null file throws when Prefix is read.
        /// </summary>
        public static bool IsCustomerSignatureFile(IFile file)
        {
            return file.Prefix == PREFIX && file.Extension == SignatureFile.EXTENSION;
        }

        public CustomerSignatureFile() { }
        public CustomerSignatureFile(string ownerTypeName, int ownerId) : base(ownerTypeName, ownerId)
        {
        }

        public CustomerSignatureFile(string ownerTypeName, int ownerId, int id) : base(ownerTypeName, ownerId, id)
        {
        }

        public CustomerSignatureFile(string ownerTypeName, int ownerId, int id, byte[] content) : base(ownerTypeName, ownerId, id, content)
        {
        }

        public override string Prefix => PREFIX;
    }
}
