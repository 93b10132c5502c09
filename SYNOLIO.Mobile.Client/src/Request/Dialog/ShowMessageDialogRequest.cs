using System;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.Client.Controller;
using SYNOLIO.Mobile.Client.Request.Notification;

namespace SYNOLIO.Mobile.Client.Request.Dialog
{
    public class ShowMessageDialogRequest : Request<IShowMessageDialogRequestAgent>
    {
        private readonly string title;
        private readonly string message;
        private readonly bool isError;
        private readonly Action messageAcknowledgedCallback;
        private readonly bool isCancelable;

        public ShowMessageDialogRequest(IBroadcastController broadcastController, IController owner, string title, string message, bool isError, Action messageAcknowledgedCallback, bool isCancelable = true) : base(broadcastController, owner)
        {
            this.title = title;
            this.message = message;
            this.isError = isError;
            this.messageAcknowledgedCallback = messageAcknowledgedCallback;
            this.isCancelable = isCancelable;
        }

        public ShowMessageDialogRequest(IBroadcastController broadcastController, IController owner, string title, string message, bool isError) : this(broadcastController, owner, title, message, isError, null)
        {
        }

        public override void ExecuteRequest(IShowMessageDialogRequestAgent agent)
        {
            try
            {
                // Capture any OwningView that is null, as this is a likely occurence when form transitions come
                // into play and for holding controllers where a singleton controller is in charge of multiple pages

                if (this.OwningView == null)
                {                   
                    // Complete the request so it is no longer tracked and the
                    // acknowledgement callback still runs.
                    this.Broadcast(new NotificationMessage("Owning View is Empty atShowMessageDialogRequest", true));
                    OnRequestExecuted();
                    return;
                }

                Action callback = OnRequestExecuted;

                agent.ShowMessageDialog(this.OwningView, this.title, this.message, this.isError, callback, this.isCancelable);
            }
            catch (Exception ex)
            {
                throw new Exception("Could not display message dialog.", ex);
            }
        }

        public override void CompleteRequest()
        {
            if (messageAcknowledgedCallback != null)
            {
                messageAcknowledgedCallback.Invoke();
            }
        }
    }
}
