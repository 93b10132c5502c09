/*
 * Base class for screens that list messages. Subclasses supply how messages are fetched, opened
 * and sent, and this class handles ordering, selection checks and marking as read. On activation
 * it reloads the list and subscribes to app-wide data refreshes, reloading on each one, and on
 * deactivation it unsubscribes. Marking as read stamps the selected message, sends it through the
 * subclass and reloads the list.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.GarvoTra.Client.Resources;
using SYNOLIO.Mobile.GarvoTra.Client.View;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Broadcast.Dialog;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SYNOLIO.Mobile.GarvoTra.Client
{
    /// <summary>
    /// A controller for viewing messages.
    /// </summary>
    public abstract class MessageBrowserController<T> : GarvoTraBaseController<T> where T : IMessageBrowserView
    {
        protected MessageBrowserController(IBroadcastController broadcastController, IToaster toaster) : base(broadcastController, toaster)
        {
        }

        public override void AttachView(T viewType)
        {
            // Plain assignment replaces any handler already on the view, unlike the
            // += used in other controllers.
            viewType.NewMessage = OnNewMessage;
            viewType.OpenMessage = OnOpenMessage;
            viewType.MarkAsRead = OnMarkAsRead;
        }

        protected override void OnActivated(object sender, System.EventArgs e)
        {
            base.OnActivated(sender, e);
            RefreshMessages();
            // Paired with the removal in OnDeactivated, so only one refresh handler is attached
            // while the screen is active.
            ApplicationManager.Instance.AppDataRefreshed += OnAppDataRefreshed;
        }

        protected override void OnDeactivated(object sender, EventArgs e)
        {
            ApplicationManager.Instance.AppDataRefreshed -= OnAppDataRefreshed;
            base.OnDeactivated(sender, e);
        }

        private void RefreshMessages()
        {
            GetMessages((messages) =>
            {
                // Newest first. A message with no SentDate counts as DateTimeOffset.MinValue, so
                // it sorts to the end.
                messages = messages.OrderByDescending(m => m.SentDate.GetValueOrDefault(DateTimeOffset.MinValue)).ToList();
                View.SetMessages(messages);
            });
        }

        protected void OnNewMessage()
        {
            // A null message with isNew set to true tells the subclass to start a fresh message.
            OpenMessage(null, true);
        }

        protected void OnOpenMessage()
        {
            IMessage message = View.GetSelectedMessage();

            if (message == null)
            {
                BroadcastController.BroadcastMessage(new ShowMessageDialogMessage(this, strings.MakeSelection, strings.PleaseSelectMessage));
                return;
            }

            OpenMessage(message, false);
        }

        protected void OnMarkAsRead()
        {
            IMessage message = View.GetSelectedMessage();

            if (message is null)
            {
                BroadcastController.BroadcastMessage(new ShowMessageDialogMessage(this, strings.MakeSelection, strings.PleaseSelectMessage));
                return;
            }

            // Outgoing messages cannot be acknowledged; only messages in another direction get
            // past this check.
            if (message.MessageDirection == MessageDirectionEnum.OutMemory)
            {
                BroadcastController.BroadcastMessage(new ShowMessageDialogMessage(this, strings.Invalid, strings.MessagesFromDeviceCantBeMarkedAcknowledged));
                return;
            }

            // An already-read message is rejected, so ReadDate is set at most once through this
            // path.
            if (message.ReadDate.HasValue)
            {
                BroadcastController.BroadcastMessage(new ShowMessageDialogMessage(this, strings.Invalid, strings.MessageAlreadyMarkedAcknowledged));
                return;
            }

            message.ReadDate = DateTimeOffset.Now;

            SendMessage(message);
            RefreshMessages();
        }

        /// <summary>
        /// The callback form lets a subclass deliver the list later; RefreshMessages sorts and
        /// shows it whenever it arrives.
        /// </summary>
        protected abstract void GetMessages(Action<IList<IMessage>> callback);

        protected abstract void OpenMessage(IMessage message, bool isNew);

        protected abstract void SendMessage(IMessage message);

        private void OnAppDataRefreshed(object sender, System.EventArgs e)
        {
            RefreshMessages();
        }
    }
}
