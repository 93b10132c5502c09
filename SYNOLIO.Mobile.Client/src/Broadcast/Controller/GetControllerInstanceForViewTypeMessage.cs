/*
 * Answers synchronously with the controller the controller manager returns for a view type. The
 * handler asks the manager at once and passes the result straight to the message's callback.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client.Controller;
using System;

namespace SYNOLIO.Mobile.Client.Broadcast.Controller
{
    public class GetControllerInstanceForViewTypeMessage : BroadcastMessage
    {
        public Type ViewType { get; private set; }
        public Action<IController> Callback { get; private set; }

        public GetControllerInstanceForViewTypeMessage(Type viewType, Action<IController> callback)
        {
            this.ViewType = viewType;
            this.Callback = callback;
        }
    }

    public class GetControllerInstanceForViewTypeMessageHandler : BroadcastMessageHandler<GetControllerInstanceForViewTypeMessage>
    {
        private readonly IControllerManager controllerManager;

        public GetControllerInstanceForViewTypeMessageHandler(IControllerManager controllerManager)
        {
            this.controllerManager = controllerManager;
        }

        public override void HandleBroadcastMessage(GetControllerInstanceForViewTypeMessage message)
        {
            // The lookup runs even when Callback is null, and its result is then dropped.
            IController controller = this.controllerManager.GetControllerInstanceForViewType(message.ViewType);

            // Handled is set only when a callback exists to receive the controller, so a message
            // without one stays unhandled.
            if (message.Callback != null)
            {
                message.Callback.Invoke(controller);
                message.Handled = true;
            }
        }
    }
}
