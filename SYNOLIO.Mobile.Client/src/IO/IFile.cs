using SYNOLIO.Mobile.Entity;

namespace SYNOLIO.Mobile.Client.IO
{
    public interface IFile
    {
        /// <summary>
        /// Working directory path (e.g. /Some/Application/Directory/)
        /// </summary>
        string BaseDirectory { get; }

        /// <summary>
        /// Like vehicle or stop
        /// </summary>
        string OwnerTypeName { get; }

        /// <summary>
        /// The parent vehicle or stop id
        /// </summary>
        int OwnerId { get; }

        /// <summary>
        /// Null if the directory is not a multi file directory
        /// </summary>
        int? Id { get; }

        /// <summary>
        /// Extension and Prefix are used when building the file name from owner and id.
        /// </summary>
        string Extension { get; }

        string Prefix { get; }

        byte[] Content { get; }
    }
}
