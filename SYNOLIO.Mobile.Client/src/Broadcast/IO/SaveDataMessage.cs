/*
 * Describes data to save to a file, either as text in Data or as bytes in RawData, with an
 * optional root directory, subdirectory and completion callback. Each constructor fills only one
 * of Data and RawData, and the handler picks the byte save whenever RawData is non-null.
 */
using System;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.Client.IO;

namespace SYNOLIO.Mobile.Client.Broadcast.IO
{
    public class SaveDataMessage : BroadcastMessage, IAsyncMessage
    {
        public string Filename { get; private set; }

        public string Subdirectory { get; private set; }

        public string Data { get; private set; }

        public byte[] RawData { get; private set; }

        public Action Callback { get; set; }

        public string RootDirectory { get; set; }

        /// <summary>
        /// The root directory and subdirectory stay null.
        /// </summary>
        public SaveDataMessage(string filename, string data, Action callback = null)
            : this(filename, null, null, data, callback)
        {
        }

        public SaveDataMessage(string filename, string rootDirectory, string subdirectory, string data, Action callback)
        {
            Filename = filename;
            Subdirectory = subdirectory;
            Data = data;
            Callback = callback;
            RootDirectory = rootDirectory;
        }

        public SaveDataMessage(string filename, string rootDirectory, string subdirectory, byte[] data, Action callback)
        {
            Filename = filename;
            Subdirectory = subdirectory;
            RawData = data;
            Callback = callback;
            RootDirectory = rootDirectory;
        }

        /// <summary>
        /// The root directory and subdirectory stay null. A null byte array here makes the handler
        /// take the text path with Data null.
        /// </summary>
        public SaveDataMessage(string filename, byte[] data, Action callback)
            : this(filename, null, null, data, callback)
        {
        }
    }
}
