/*
 * Requests the path of a downloaded installer. The answer arrives through FilePathCallback, not
 * through a property on the message.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client.Update;
using System;

namespace SYNOLIO.Mobile.Client.Broadcast.Update
{
    public class GetDownloadedClientInstallerMessage : BroadcastMessage
    {
        public Action<string> FilePathCallback { get; private set; }

        public GetDownloadedClientInstallerMessage(Action<string> filePathCallback)
        {
            FilePathCallback = filePathCallback;
        }
    }
}
