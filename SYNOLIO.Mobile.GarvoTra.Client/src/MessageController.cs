/*
 * Base class for a single-message screen that composes a new message or shows an existing one.
 * Draft content and priority are saved on deactivation, so returning to a new message restores
 * what was typed. Sending stamps the content, priority, sent date and outgoing direction onto
 * Message, passes it to the subclass's SendMessage and closes. Message must be set before
 * activation even for a new message, because its direction is shown.
 */
using System;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.GarvoTra.Client.View;
using SYNOLIO.Mobile.GarvoTra.Client.Util;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Broadcast;

namespace SYNOLIO.Mobile.GarvoTra.Client
{
    /// <summary>
    /// A controller for sending and receiving a message.
    /// </summary>
    public abstract class MessageController<T> : GarvoTraBaseController<T> where T : IMessageView
    {
        /// <summary>
        /// Starts empty; OnActivated treats empty content as no draft to restore.
        /// </summary>
        private string _messageContent = "";
        private MessagePriority _messagePriority;
        private DateTimeOffset? convertedSentDateTime;
        private DateTimeOffset? convertedReadDateTime;

        protected MessageController(IBroadcastController broadcastController, IToaster toaster) : base(broadcastController, toaster)
        {
        }

        public IMessage Message { get; set; }

        public bool IsNew { get; set; }

        public override void AttachView(T viewType)
        {
            viewType.Send += OnSend;
            viewType.MarkAsRead += OnMarkAsRead;
        }

        protected override void OnActivated(object sender, System.EventArgs e)
        {
            base.OnActivated(sender, e);

            // A new message being reopened with a draft gets its typed content and priority back.
            if (IsNew && !string.IsNullOrEmpty(_messageContent))
            {
                View.SetReadOnly(false);
                View.SetMessageContent(_messageContent);
                View.SetMessagePriority(_messagePriority);
                View.SetMessageDirection(Message.MessageDirection);

                return;
            }

            // An existing message is shown read-only, with its sent and read dates converted to
            // local time first.
            if (!IsNew && Message is not null)
            {
                View.SetReadOnly(true);
                View.SetMessageContent(Message.Content);
                View.SetMessagePriority(Message.Priority);
                View.SetMessageDirection(Message.MessageDirection);

                convertedSentDateTime = DateTimeConvertHelper.DateTimeToLocalTime(Message.SentDate);
                View.SetMessageSentDate(convertedSentDateTime);

                convertedReadDateTime = DateTimeConvertHelper.DateTimeToLocalTime(Message.ReadDate);
                View.SetMessageReadDate(convertedReadDateTime);

                return;
            }

            // A new message with no draft yet: editable, and only the direction is set.
            if (IsNew)
            {
                View.SetReadOnly(false);
                View.SetMessageDirection(Message.MessageDirection);
            }
        }

        protected override void OnDeactivated(object sender, System.EventArgs e)
        {
            base.OnDeactivated(sender, e);
            // Saved on every deactivation, but restored only when IsNew is true.
            _messageContent = View.GetMessageContent();
            _messagePriority = View.GetMessagePriority();
        }

        private void OnSend()
        {
            Message.Content = View.GetMessageContent();
            Message.Priority = View.GetMessagePriority();
            Message.SentDate = DateTimeOffset.Now;
            // Marking the message outgoing makes MessageBrowserController refuse to mark it as
            // read later.
            Message.MessageDirection = MessageDirectionEnum.OutMemory;

            SendMessage(Message);
            Close();
        }

        private void OnMarkAsRead()
        {
            // No direction or ReadDate checks are made here, unlike the browser, so any existing
            // ReadDate is overwritten.
            Message.ReadDate = DateTimeOffset.Now;

            SendMessage(Message);
            View.SetMessageReadDate(Message.ReadDate);
        }

        protected abstract void SendMessage(IMessage message);
    }
}
