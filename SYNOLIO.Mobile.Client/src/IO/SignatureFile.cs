/*
 * Abstract base for signature images kept as bmp in the image folder; it fixes only the extension,
 * leaves Prefix empty unless a subclass overrides it, and its protected constructors only forward
 * to ImageFile.
 */
namespace SYNOLIO.Mobile.Client.IO
{
    public abstract class SignatureFile : ImageFile
    {
        #region Properties

        public static readonly string EXTENSION = "bmp";

        public override string Extension =>
            SignatureFile.EXTENSION;

        #endregion Properties

        #region Constructors

        protected SignatureFile() : base() { }

        protected SignatureFile(string ownerTypeName, int ownerId) : base(ownerTypeName, ownerId) { }

        protected SignatureFile(string ownerTypeName, int ownerId, int id) : base(ownerTypeName, ownerId, id) { }

        protected SignatureFile(string ownerTypeName, int ownerId, int id, byte[] content) : base(ownerTypeName, ownerId, id, content) { }

        #endregion Constructors
    }
}
