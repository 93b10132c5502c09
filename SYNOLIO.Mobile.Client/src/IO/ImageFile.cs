/*
 * Places image files in an Images subfolder of the base File's directory, with empty Prefix and
 * Extension that subclasses override; its constructors only forward their arguments.
 */
namespace SYNOLIO.Mobile.Client.IO
{
    public class ImageFile : File
    {
        #region Properties

        /// <summary>
        /// Builds on the parent's path rather than replacing it, so a change to the base directory
        /// moves image files too.
        /// </summary>
        public override string BaseDirectory =>
            System.IO.Path.Combine(base.BaseDirectory, "Images");

        public override string Extension =>
            string.Empty;

        public override string Prefix =>
            string.Empty;

        #endregion Properties

        #region Constructors

        public ImageFile() : base() { }

        public ImageFile(string ownerTypeName, int ownerId) : base(ownerTypeName, ownerId) { }

        public ImageFile(string ownerTypeName, int ownerId, int id) : base(ownerTypeName, ownerId, id) { }

        public ImageFile(string ownerTypeName, int ownerId, int id, byte[] content) : base(ownerTypeName, ownerId, id, content) { }

        #endregion Constructors
    }
}
