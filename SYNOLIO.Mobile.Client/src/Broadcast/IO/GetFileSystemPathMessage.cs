/*
 * Asks for the absolute file-system path of a File; the handler passes the resolved path string to
 * Callback.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client.IO;
using System;

namespace SYNOLIO.Mobile.Client.Broadcast.IO
{
    public class GetFileSystemPathMessage : BroadcastMessage
    {
        public File File { get; private set; }
        public Action<string> Callback { get; private set; }


        public GetFileSystemPathMessage(File file, Action<string> callback)
        {
            File = file;
            Callback = callback;
        }
    }
}
