/*
 * Names photo files with the Photo_ prefix and the jpg extension inside the image folder, and lets
 * any IFile be tested for those two values; its constructors only forward to ImageFile.
 */
namespace SYNOLIO.Mobile.Client.IO
{
    public class PhotoFile : ImageFile
    {
        #region Properties

        public new const string PREFIX = "Photo_";

        public override string Prefix =>
            PhotoFile.PREFIX;

        public new const string EXTENSION = "jpg";

        public override string Extension =>
            PhotoFile.EXTENSION;

        #endregion Properties

        #region Methods

        /// <summary>
        /// Both values are compared case-sensitively, so a file with extension "JPG" returns false;
        /// a null file throws NullReferenceException.
        /// </summary>
        public static bool IsPhotoFile(IFile file) =>
            file.Prefix == PhotoFile.PREFIX
                && file.Extension == PhotoFile.EXTENSION;

        #endregion Methods

        #region Constructors

        public PhotoFile() : base() { }

        public PhotoFile(string ownerTypeName, int ownerId) : base(ownerTypeName, ownerId) { }

        public PhotoFile(string ownerTypeName, int ownerId, int id) : base(ownerTypeName, ownerId, id) { }

        public PhotoFile(string ownerTypeName, int ownerId, int id, byte[] content) : base(ownerTypeName, ownerId, id, content) { }

        #endregion Constructors
    }
}
