using System;
using System.Collections.Generic;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.Client.Controller;

namespace SYNOLIO.Mobile.Client.Request.Controller
{
    /// <summary>
    /// A request to display a Controller of the given type. Once the platform has created the controller,
    /// SetControllerInstance() completes the request.
    /// </summary>
    public class ShowControllerRequest : Request<IShowControllerRequestAgent>
    {
        /// <summary>
        /// Special Controller Id signfies controller should not be added to the history tree in ViewSwitch when ControllerChanged Broadcast occurs.
        /// Used temporarily as a means to show an interstitial to the real controller asked for.
        /// </summary>
        public const int CollaborationId = 98536126;

        Type controllerTypeToOpen;
        IDictionary<string, object> args;
        bool closeCallingController;
        EventHandler<ControllerShownEventArgs> onShownCallback;
        EventHandler<ControllerClosedEventArgs> onClosedCallback;

	    IController controllerInstance = null;

        public ShowControllerRequest(IBroadcastController broadcastController, IController owner, Type controllerTypeToOpen, IDictionary<string, object> args, bool closeCallingController, EventHandler<ControllerShownEventArgs> onShownCallback, EventHandler<ControllerClosedEventArgs> onClosedCallback) : base(broadcastController, owner)
        {
            this.controllerTypeToOpen = controllerTypeToOpen;
            this.args = args;
            this.closeCallingController = closeCallingController;
            this.onShownCallback = onShownCallback;
            this.onClosedCallback = onClosedCallback;
        }

        public override void ExecuteRequest(IShowControllerRequestAgent agent)
        {
            try
            {
                // Only the type and RequestId are passed. The platform later finds this request by
                // id and calls SetControllerInstance, and it stays tracked until then.
                agent.ShowController(OwningView, this.RequestId, controllerTypeToOpen);
            }
            catch (Exception ex)
            {
                // Failures are broadcast and swallowed rather than rethrown, so the request stays
                // registered with no controller.
                ApplicationManager.Instance.Broadcast(new NotificationMessage($"Could not show controller of type {this.controllerTypeToOpen.FullName}: {ex.Message}", ex));
            }
        }

        public override void CompleteRequest()
        {
            // Completing without an instance means the platform reported completion without
            // supplying a controller.
            if (controllerInstance == null)
                throw new InitialisationException($"Controller of type {controllerTypeToOpen} could not be shown.");

            // The order matters: the controller is initialised and parented before it is shown,
            // and the parent is cleared last so the new controller does not reopen a caller that
            // has just been closed.
            this.controllerInstance.Initialise(this.args);
            this.controllerInstance.Parent = this.OwningController;

            if (this.onClosedCallback != null)
            {
                this.controllerInstance.Closed += this.onClosedCallback;
            }

            if (this.onShownCallback != null)
            {
                this.onShownCallback(this.controllerInstance, new ControllerShownEventArgs(this.controllerInstance));
            }

            if (this.closeCallingController)
            {
                // Assumes an owning controller exists whenever closeCallingController is true.
                this.OwningController.Close();
                this.controllerInstance.Parent = null; //to stop target controller re-opening parent (the one we just closed)
            }
        }

	    /// <summary>
	    /// Entry point the platform uses to finish the request. The manager keeps this request
	    /// registered afterwards, which keeps its subscription alive.
	    /// </summary>
	    public void SetControllerInstance(IController controller)
	    {
		    controllerInstance = controller;
            OnRequestExecuted();
	    }
    }
}
