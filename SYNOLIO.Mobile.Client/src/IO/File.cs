
/*
 * Holds the identity of a stored file (owner type name, owner id and an optional id) plus its raw
 * bytes. Subclasses override BaseDirectory, Extension and Prefix to decide where the file lives
 * and how it is named. Identity is set once through one of the Initialise overloads, either
 * directly or through a non-default constructor; any second call on the same instance throws
 * InitialisationException. Only Content can be replaced after that, through SetContent.
 */
namespace SYNOLIO.Mobile.Client.IO
{
    public class File : IFile
    {
        private byte[] content;
        /// <summary>
        /// Every Initialise overload checks this flag and sets it last, so a parameterless instance
        /// can be initialised exactly once and an instance built with arguments cannot be
        /// initialised again.
        /// </summary>
        private bool isInitialised = false;

        public virtual string BaseDirectory => string.Empty;

        /// <summary>
        /// A null extension makes FileManager.Load search with "*" in its place and makes the file
        /// name end in a bare dot.
        /// </summary>
        public virtual string Extension => null;

        public virtual string Prefix => null;

        public string OwnerTypeName { get; private set; }

        public int OwnerId { get; private set; }

        /// <summary>
        /// Stays null for a file that has not been saved; FileManager.Save treats a null Id as a
        /// new file and assigns the next free number.
        /// </summary>
        public int? Id { get; private set; }

        public byte[] Content
        {
            get => content;
            private set => content = value;
        }

        /// <summary>
        /// Leaves the instance uninitialised so that exactly one Initialise call can follow, as
        /// happens after instances are created through new() or Activator.
        /// </summary>
        public File()
        {
        }

        public File(string ownerTypeName, int ownerId)
        {
            Initialise(ownerTypeName, ownerId);
        }

        public File(string ownerTypeName, int ownerId, int id)
        {
            Initialise(ownerTypeName, ownerId, id);
        }

        public File(string ownerTypeName, int ownerId, int id, byte[] content)
        {
            Initialise(ownerTypeName, ownerId, id, content);
        }

        // Initialises a file for which has not been saved yet. Content will be set on save
        public void Initialise(string ownerTypeName, int ownerId)
        {
            if (isInitialised)
            {
                throw new InitialisationException("This instance is already initialised, you cannot initialise it again");
            }

            OwnerTypeName = ownerTypeName;
            OwnerId = ownerId;
            isInitialised = true;
        }

        // Initialises a file for which has been saved
        // Please note, content is retrieved on load.
        public void Initialise(string ownerTypeName, int ownerId, int id)
        {
            if (isInitialised)
            {
                throw new InitialisationException("This instance is already initialised, you cannot initialise it again");
            }

            OwnerTypeName = ownerTypeName;
            OwnerId = ownerId;
            Id = id;
            isInitialised = true;
        }

        public void Initialise(string ownerTypeName, int ownerId, int id, byte[] content)
        {
            if (isInitialised)
            {
                throw new InitialisationException("This instance is already initialised, you cannot initialise it again");
            }

            OwnerTypeName = ownerTypeName;
            OwnerId = ownerId;
            Id = id;
            Content = content;
            isInitialised = true;
        }

        /// <summary>
        /// Owner and id are copied from the given file, but content comes from the argument, not
        /// from that file. Id stays null if the source had none.
        /// </summary>
        public void Initialise(File file, byte[] content)
        {
            if (isInitialised)
            {
                throw new InitialisationException("This instance is already initialised, you cannot initialise it again");
            }

            OwnerTypeName = file.OwnerTypeName;
            OwnerId = file.OwnerId;
            Id = file.Id;
            Content = content;
            isInitialised = true;
        }

        /// <summary>
        /// Unlike Initialise, this ignores isInitialised and may be called any number of times.
        /// </summary>
        public void SetContent(byte[] content)
        {
            Content = content;
        }
    }
}
