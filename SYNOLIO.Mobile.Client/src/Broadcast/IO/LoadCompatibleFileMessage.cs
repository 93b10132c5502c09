/*
 * Carries a file template and a callback through the broadcast system so a handler can return
 * loaded files. The generic subclass gives callers typed results: it installs its own handler as
 * the base callback, and that handler rebuilds each returned File as a new T from its content.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client.IO;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SYNOLIO.Mobile.Client.Broadcast.IO
{
    public class LoadCompatibleFileMessage : BroadcastMessage
    {
        public File Template { get; private set; }

        public Action<IList<File>> Callback { get; protected set; }

        public LoadCompatibleFileMessage(File template, Action<IList<File>> callback)
        {
            Template = template;
            Callback = callback;
        }
    }

    public class LoadCompatibleFileMessage<T> : LoadCompatibleFileMessage where T : File, new()
    {
        public new T Template { get { return (T)base.Template; } }

        public new Action<IList<T>> Callback { get; private set; }

        /// <summary>
        /// `this` cannot be used in a base-constructor argument, so the base gets null here and the
        /// body installs OnBaseCallback in its place.
        /// </summary>
        public LoadCompatibleFileMessage(T template, Action<IList<T>> callback) : base(template, null)
        {
            base.Callback = OnBaseCallback;
            Callback = callback;
        }

        private void OnBaseCallback(IList<File> files)
        {
            // A null typed callback discards the result. Each file becomes a fresh T passed
            // through Initialise; the original objects are not returned.
            Callback?.Invoke(files.Select(f =>
            {
                var file = new T();
                file.Initialise(f, f.Content);
                return file;
            }).ToList());
        }
    }
}
