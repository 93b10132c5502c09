/*
 * Carries a File template to delete and an optional callback that runs afterwards; the
 * one-argument constructor chains to the other with a null callback.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client.IO;
using System;

namespace SYNOLIO.Mobile.Client.Broadcast.IO
{
    public class DeleteFileMessage : BroadcastMessage
    {
        public File Template { get; private set; }
        public Action Callback { get; private set; }


        public DeleteFileMessage(File template, Action callback)
        {
            Template = template;
            Callback = callback;
        }

        public DeleteFileMessage(File template) : this(template, null)
        {
        }
    }
}
