/*
 * Event argument types for the sync handlers. QueueEventArgs carries a batch of entities.
 * RequestInboundEventArgs carries optional request parameters and an immediate-sync flag.
 * RequestOutboundEventArgs carries an entity and an immediate flag, which decides whether an
 * outbound send waits and whether it rethrows.
 */
using System;
using System.Collections.Generic;
using SYNOLIO.Mobile.Entity;

namespace SYNOLIO.Mobile.Client.Sync.Handler
{
	public class QueueEventArgs<T> : EventArgs where T : MobileEntity
	{
		public IList<T> Queue { get; private set; }

		public QueueEventArgs(IList<T> queue)
		{
			this.Queue = queue;
		}

	}



    public class RequestInboundEventArgs : EventArgs
    {


		public string RequestParameters { get; set; }



        public bool IsImmediateSyncRequest { get; set; }

        /// <summary>
        /// Both arguments are optional, so a bare new RequestInboundEventArgs() means no parameters
        /// and a non-immediate request.
        /// </summary>
        public RequestInboundEventArgs(string requestParameters = null, bool isImmediateSyncRequest = false)
		{
            RequestParameters = requestParameters;
            IsImmediateSyncRequest = isImmediateSyncRequest;
        }
	}


     public class RequestOutboundEventArgs<T> : EventArgs where T : MobileEntity
	{
        public T Entity { get; set; }

		public bool IsImmediateRequest { get; set; }

		public RequestOutboundEventArgs(T entity, bool isImmediateRequest)
		{
			Entity = entity;
            IsImmediateRequest = isImmediateRequest;
        }

		// A request for a given entity is immediate; the sync cycle passes null.
		public RequestOutboundEventArgs(T entity)
			: this(entity, entity != null)
		{
		}
	}
}
