/*
 * Describes driver signature files in the same way as the customer kind. The prefix is
 * "DriverSignature_", the SignatureFile extension is inherited, and the constructors just forward
 * to the base.
 */
namespace SYNOLIO.Mobile.Client.IO
{
    public class DriverSignatureFile : SignatureFile
    {
        public const string PREFIX = "DriverSignature_";

        /// <summary>
        /// The prefix is compared with "DriverSignature_" only. A customer signature has the same
        /// extension but never passes this test, and a null argument throws.
        /// </summary>
        public static bool IsDriverSignatureFile(IFile file)
        {
            return file.Prefix == PREFIX && file.Extension == SignatureFile.EXTENSION;
        }

        public DriverSignatureFile() { }

        public DriverSignatureFile(string ownerTypeName, int ownerId) : base(ownerTypeName, ownerId)
        {
        }

        public DriverSignatureFile(string ownerTypeName, int ownerId, int id) : base(ownerTypeName, ownerId, id)
        {
        }

        public DriverSignatureFile(string ownerTypeName, int ownerId, int id, byte[] content) : base(ownerTypeName, ownerId, id, content)
        {
        }

        public override string Prefix => PREFIX;
    }
}
