using System;

namespace SYNOLIO.Mobile.GarvoTra.Client.Util
{
    /// <summary>
    /// Describes a helper that raises an event when a tag is read
    /// </summary>
    public interface ITagReadHelper
    {
        /// <summary>
        /// Raised with the tag string passed to SetTag.
        /// </summary>
        event EventHandler<string> TagRead;

        /// <summary>
        /// Sets the tag that has been read.
        /// </summary>
        /// <param name="tag">The tag to use</param>
        void SetTag(string tag);
    }
}
