using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using SYNOLIO.Broadcast;

namespace SYNOLIO.Mobile.Client.Request
{
	public class RequestManager : IRequestManager, IDisposable
	{
        private bool isDisposed = false;

        private readonly IBroadcastController broadcastController;

        private IDictionary<int, IRequest> Requests { get; set; }
	    /// <summary>
        /// This Request -> Agent mapping must be populated in the Initialise() method of this class.
        /// Entries in this mapping should be created by calling the base class' Initialise() method,
        /// then adding the mapping to this property.
        /// This mapping is used to determine the correct Agent to create and instruct when PlaceRequest() is called
        /// </summary>
        private readonly Dictionary<Type, Type> requestTypeRequestAgentType = new Dictionary<Type, Type>();

	    /// <summary>
        /// Constructor
        /// </summary>
        public RequestManager(IBroadcastController broadcastController, Assembly platformAsm)
        {
            this.broadcastController = broadcastController;
            Requests = new Dictionary<int, IRequest>();
            Initialise(platformAsm);
        }

        /// <summary>
        /// Called from the constructor to setup this instance
        /// </summary>
        protected virtual void Initialise(Assembly platformAsm)
        {
            //build a dictionary that maps IRequest types to the class that can handle calling the request type (the RequestAgent type)
            var types = platformAsm.GetTypes().Where(t => !t.IsInterface && !t.IsAbstract); //get all types that are not interfaces or abstract types
            // Each concrete type implementing IRequestAgent<TRequest> is registered as the agent
            // for TRequest. Dictionary.Add throws on a second agent for the same request type,
            // which is surfaced as an InitialisationException naming the type.
            foreach (var concreteType in types)
            {
                try
                {
                    var interfaces = concreteType.GetInterfaces(); //get the interfaces that the class implements
                    if (interfaces != null && interfaces.Any())
                    {
                        var impliedInterfaces = interfaces.Where(i => i.IsGenericType && i.GetGenericTypeDefinition().Equals(typeof(IRequestAgent<>)));
                        foreach (var impliedInterface in impliedInterfaces)
                        {
                            var requestType = impliedInterface.GetGenericArguments()[0];
                            requestTypeRequestAgentType.Add(requestType, concreteType);
                        }
                    }
                }
                catch (Exception ex)
                {
                    string typeName = "UNKNOWN";
                    if (concreteType != null)
                    {
                        typeName = concreteType.FullName;
                    }

                    throw new InitialisationException($"Problem in {typeof(RequestManager).Name}.Initialise() with type '{typeName}'. {ex.Message}", ex);
                }
            }
        }

        /// <summary>
        /// Called from Dispose() to clean up resources used in this instance
        /// </summary>
        protected virtual void Uninitialise()
        {
            requestTypeRequestAgentType.Clear();
            Requests.Clear();
        }

	    /// <summary>
	    /// Generates the next Id that will be used to add to the dictionary of requests.
	    /// </summary>
	    /// <returns></returns>
	    private int GetNextRequestId()
	    {
	        lock (lockable)
	        {
	            // Ids are one more than the largest live id, so a freed id can be reused. For
	            // example, live ids 1 and 3 give 4, and with no live requests the result is 1
	            // again.
	            int retNumber = 1; //return 1 if there are no other requests

	            if (Requests.Count > 0)
	            {
	                retNumber = Requests.Keys.Max() + 1; //find the largest requestId in the dictionary, add +1 to it and return it.
	            }
	            return retNumber;
	        }
	    }

	    /// <summary>
		///     Gets the type of the IRequestAgent that is registered to process a given type of IRequest
		///     This allows the IRequestManager to instantiate the correct IRequestAgent implementation when an IRequest is placed
		/// </summary>
		/// <param name="requestType"></param>
		/// <returns></returns>
		public Type GetRequestAgentType(Type requestType)
		{
            if (isDisposed) throw new ObjectDisposedException("RequestManager");

			if (!requestTypeRequestAgentType.ContainsKey(requestType))
			{
                throw new Exception(string.Format("No {0} registered for {1}", typeof(IRequestAgent<>).FullName, requestType.FullName));
			}

			return requestTypeRequestAgentType[requestType];
        }

		public int PlaceRequest<T>(IRequest<T> request) where T : IRequestAgent
		{
            if (isDisposed) throw new ObjectDisposedException("RequestManager");
			// The id is generated and inserted under one lock, so two concurrent callers
			// cannot get the same id.
			lock (lockable)
			{
				request.RequestId = GetNextRequestId();
				if (!Requests.ContainsKey(request.RequestId))
					Requests.Add(request.RequestId, request);
			}

			try
			{
				// The lookup uses the request's runtime type, so each concrete request class needs
				// its own agent registration.
				var agentType = GetRequestAgentType(request.GetType());

				var agent = default(T);
				var ctorInfo = agentType.GetConstructor(new[] { typeof(IBroadcastController), typeof(IRequestManager) });
				if (ctorInfo != null)
				{
					// A fresh agent instance is built for every request, not shared between
					// requests.
					agent = (T)ctorInfo.Invoke(new object[] { broadcastController, this });
				}

				if (agent == null)
				{
                    throw new InitialisationException(
                        $"Could not create instance of request agent {agentType.FullName}, likely there is no standard constructor that accepts {typeof(IBroadcastController).FullName} and {typeof(IRequestManager)}");
				}

                 // The handler is hooked before ExecuteRequest because an agent may complete
                 // synchronously inside that call.
                 request.RequestExecuted += OnRequestExecuted;
				request.ExecuteRequest(agent);
				return request.RequestId;
			}
            catch(Exception ex)
            {
                broadcastController.BroadcastMessage(new SYNOLIO.Mobile.Broadcast.Notification.NotificationMessage("A Request was placed but it threw an exception. Details to follow.", true));
                broadcastController.BroadcastMessage(new SYNOLIO.Mobile.Broadcast.Notification.NotificationMessage(ex, "PlaceRequest"));
                // On any failure, including a missing agent, the request is untracked and unhooked
                // before the exception is rethrown to the caller.
                RemoveRequest(request.RequestId);
                throw;
            }
        }

	    public IRequest<T> GetRequest<T>(int requestId) where T : IRequestAgent
		{
            if (isDisposed) throw new ObjectDisposedException("RequestManager");
			if (Requests.ContainsKey(requestId))
			{
				var requestQueryResult = Requests[requestId] as IRequest<T>;
				if (requestQueryResult != null)
					return requestQueryResult;
			}

			// Also thrown when the id exists but the request is for a different agent type.
			throw new Exception("Request with id " + requestId + " not found");
		}

        private void OnRequestExecuted(object sender, RequestExecutedEventArgs e)
        {
            // This unhooking is required to prevent Requests that hold references to
            // Controllers to being GCed. Basically if this is not removed when the request is handled,
            // the instance of this RequestManager will die when the Controller dies

            if (isDisposed) return;
            // CompleteRequest runs on whatever thread the agent's callback fires on, since no
            // marshalling is done here.
            e.Request.CompleteRequest();

            //if this was a request to open a controller, do not remove the controller therefore removing the subscription this manager has on the subject request.
            //this subscription is required to complete the request when the new controller has done what it needs to do.
            if (e.Request is Controller.ShowControllerRequest)
                return;

			// Removing the request unhooks the handler as well, so any later completion of the
			// same request is ignored.
			RemoveRequest(e.Request.RequestId);
        }

		public void RemoveRequest(int requestId)
		{
			lock (lockable)
			{
				if (Requests.ContainsKey(requestId))
				{
					IRequest req = Requests[requestId];

					if (req != null)
					{
						// Unhooking drops the request's reference to this manager, so the two can
						// be collected independently.
						req.RequestExecuted -= OnRequestExecuted;
						Requests.Remove(requestId);
					}
				}
			}
		}

		private readonly object lockable = new object();

        /// <summary>
        /// The main Dispose method responsible for releasing managed and unmanaged system resources
        /// </summary>
        public void Dispose()
        {
            if (isDisposed) return;
            isDisposed = true;

            // After disposal, completions are ignored and lookups throw ObjectDisposedException.
            // Pending requests are cleared but not unhooked.
            Uninitialise();
        }
    }
}
