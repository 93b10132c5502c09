/*
 * Carries the owning controller and a completion callback in a connect broadcast, so that its
 * handler can pass both on to a queued request.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client.Controller;
using System;

namespace SYNOLIO.Mobile.Client.HardwareIntegration
{
	public class ConnectTcpHardwareServiceClientMessage : BroadcastMessage
	{
		public IController Owner { get; private set; }
		/// <summary>
		/// Gets the agent's connect result once the request completes; it may be null, and the
		/// request then skips it.
		/// </summary>
		public Action<bool> ConnectResult { get; private set; }

		public ConnectTcpHardwareServiceClientMessage(IController owner, Action<bool> connectCompleted)
		: base()
		{ 
			Owner = owner;
			ConnectResult = connectCompleted;
		}
	}
}
