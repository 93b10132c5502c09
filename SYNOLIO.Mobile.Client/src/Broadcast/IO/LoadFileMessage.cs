/*
 * Describes a request to load files that match a template. The non-generic base keeps the element
 * Type for the handler's reflective dispatch, and the generic subclass exposes a typed template
 * and a typed callback.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client.IO;
using System;
using System.Collections.Generic;

namespace SYNOLIO.Mobile.Client.Broadcast.IO
{
    public class LoadFileMessage : BroadcastMessage
    {
        public File Template { get; private set; }
        public Type FileType { get; private set; }

        public new Action<IList<File>> Callback { get; set; }
        public bool LogErrorIfNoDirectoryFound { get; set; }


        public LoadFileMessage(Type fileType, File template, Action<IList<File>> callback, bool logErrorIfNoDirectoryFound)
        {
            FileType = fileType;
            Template = template;
            Callback = callback;
            LogErrorIfNoDirectoryFound = logErrorIfNoDirectoryFound;
        }
    }

    public class LoadFileMessage<T> : LoadFileMessage, IAsyncMessage<IList<T>> where T : File
    {
        public new T Template { get { return (T)base.Template; } }

        public new Action<IList<T>> Callback { get; set; }


        /// <summary>
        /// Passes a null base callback and typeof(T) as FileType; the typed Callback hides the base
        /// one and is the one the handler invokes.
        /// </summary>
        public LoadFileMessage(T template, Action<IList<T>> callback = null, bool logErrorIfNoDirectoryFound = true) : base(typeof(T), template, null, logErrorIfNoDirectoryFound)
        {
            Callback = callback;
        }
    }
}
