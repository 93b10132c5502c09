using SYNOLIO.Broadcast;
using System;

namespace SYNOLIO.Mobile.Client.Broadcast.IO
{
    /// <summary>
    /// Loads saved data as text or as bytes; the callback used decides which.
    /// </summary>
    public class LoadDataMessage : BroadcastMessage, IAsyncMessage<string>
    {
        public string Filename { get; private set; }
        public string Subdirectory { get; private set; }
        /// <summary>
        /// Another name for Callback, so setting Callback through the async interface changes the
        /// string result too.
        /// </summary>
        public Action<string> StringCallback { get { return Callback; } }
        /// <summary>
        /// Set only by the private constructors, so outside code always gets a string load.
        /// </summary>
        public Action<byte[]> BytesCallback { get; private set; }

        public Action<string> Callback { get; set; }


        /// <summary>
        /// Load previously saved internal data and returns the content as strings
        /// </summary>
        /// <param name="filename"></param>
        /// <param name="callback"></param>
        public LoadDataMessage(string filename, Action<string> callback = null) : this(filename, null, callback) { }

        /// <summary>
        /// Load previously saved internal data and returns the content as strings
        /// </summary>
        /// <param name="filename"></param>
        /// <param name="subdirectory"></param>
        /// <param name="callback"></param>
        protected LoadDataMessage(string filename, string subdirectory, Action<string> callback)
        {
            // A null or empty subdirectory means the load reads without one.
            Filename = filename;
            Subdirectory = subdirectory;
            Callback = callback;
        }

        /// <summary>
        /// Load previously saved internal data and returns the content as bytes
        /// </summary>
        /// <param name="filename"></param>
        /// <param name="subdirectory"></param>
        /// <param name="callback"></param>
        private LoadDataMessage(string filename, string subdirectory, Action<byte[]> callback)
        {
            // Byte loads leave Callback null, so the handler never also loads text.
            Filename = filename;
            Subdirectory = subdirectory;
            BytesCallback = callback;
        }

        /// <summary>
        /// Load previously saved internal data and returns the content as bytes
        /// </summary>
        /// <param name="filename"></param>
        /// <param name="callback"></param>
        private LoadDataMessage(string filename, Action<byte[]> callback) : this(filename, null, callback) { }
    }
}
