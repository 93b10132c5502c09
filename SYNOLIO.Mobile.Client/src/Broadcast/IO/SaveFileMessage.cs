/*
 * Asks for a File to be saved from a template, with a callback that is given the saved file. The
 * generic form keeps a typed callback and installs OnBaseCallback as the base callback, so the
 * handler's untyped call reaches the typed callback with the file cast to T.
 */
using System;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client.IO;

namespace SYNOLIO.Mobile.Client.Broadcast.IO
{
    public class SaveFileMessage : BroadcastMessage
    {
        public SYNOLIO.Mobile.Client.IO.File Template { get; private set; }

        public Type FileType { get; private set; }

        public Action<File> Callback { get; protected set; }

        public SaveFileMessage(Type fileType, File template, Action<SYNOLIO.Mobile.Client.IO.File> callback)
        {
            this.FileType = fileType;
            this.Template = template;
            this.Callback = callback;
        }

        public SaveFileMessage(Type fileType, File template)
            : this(fileType, template, null)
        {
        }

        /// <summary>
        /// FileType is the template's runtime type, so a null template throws here.
        /// </summary>
        public SaveFileMessage(File template) : this(template.GetType(), template, null)
        {
        }

        public SaveFileMessage(File template, Action<File> callback) : this (template.GetType(), template, callback)
        {
        }
    }

    public class SaveFileMessage<T> : SaveFileMessage where T : File
    {
        public new T Template
        {
            get
            {
                return (T)base.Template;
            }
        }

        public new Action<T> Callback { get; private set; }

        /// <summary>
        /// FileType is typeof(T), not the template's runtime type, and the base callback is set
        /// even when callback is null.
        /// </summary>
        public SaveFileMessage(T template, Action<T> callback) : base(typeof(T), template, null)
        {
            base.Callback = OnBaseCallback;
            this.Callback = callback;
        }

        /// <summary>
        /// The cast runs only when a typed callback exists, and it throws if the saved file is not
        /// a T.
        /// </summary>
        private void OnBaseCallback(File savedFile)
        {
            Callback?.Invoke((T)savedFile);
        }

        public SaveFileMessage(T template) : this(template, null)
        {
        }
    }
}
