using System;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client.Controller;
using SYNOLIO.Mobile.Client.View;

namespace SYNOLIO.Mobile.Client.Request
{
    /// <summary>
    /// Base class for every request. RequestId is assigned by RequestManager.PlaceRequest before
    /// ExecuteRequest runs, and the manager listens on RequestExecuted to call CompleteRequest.
    /// </summary>
    public abstract class Request<T> : Broadcaster, IRequest<T> where T : IRequestAgent
    {
        public int RequestId { get; set; }
        public event EventHandler<RequestExecutedEventArgs> RequestExecuted;

        /// <summary>
        /// The Controller instance that is making the request
        /// </summary>
        protected IController OwningController { get; private set; }

        /// <summary>
        /// The Vew instance that is making the request
        /// </summary>
        protected IView OwningView { get; private set; }

        /// <summary>
        /// Called from RequestManager.PlaceRequest() to execute the request
        /// </summary>
        /// <param name="agent"></param>
        public abstract void ExecuteRequest(T agent);

        /// <summary>
        /// Called from RequestManager.OnRequestExecuted() when a request is executed.
        /// </summary>
        public abstract void CompleteRequest();

        /// <summary>
        /// Constructor - requires an instance of the Controller that is calling the request
        /// </summary>
        /// <param name="owner"></param>
        protected Request(IBroadcastController broadcastController, IController owner) : base(broadcastController)
        {
            OwningController = owner;
            // A null owner is allowed, and then OwningView stays null too. Subclasses pass
            // OwningView to agents unchecked, except ShowMessageDialogRequest.
            if (OwningController != null)
            {
                OwningView = OwningController.View;
            }
        }

        /// <summary>
        /// Call this method when the request is completed
        /// </summary>
        protected void OnRequestExecuted()
        {
            // With no subscriber, for example once RemoveRequest has unhooked the manager,
            // completion is silently dropped and CompleteRequest never runs.
            if (RequestExecuted != null)
            {
                RequestExecuted(this, new RequestExecutedEventArgs(this));
            }
        }
    }
}
