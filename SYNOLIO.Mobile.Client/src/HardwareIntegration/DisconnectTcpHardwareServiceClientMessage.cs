/*
 * Carries the owning controller and a completion callback in a disconnect broadcast, so that its
 * handler can forward both to a queued request.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client.Controller;
using System;

namespace SYNOLIO.Mobile.Client.HardwareIntegration
{
	public class DisconnectTcpHardwareServiceClientMessage : BroadcastMessage
	{
		public IController Owner { get; private set; }
		/// <summary>
		/// Gets the agent's disconnect result at completion; it may be null, and the request then
		/// skips it.
		/// </summary>
		public Action<bool> DisconnectResult { get; private set; }

		public DisconnectTcpHardwareServiceClientMessage(IController owner, Action<bool> disconnectCompleted)
		: base()
		{ 
			Owner = owner;
			DisconnectResult = disconnectCompleted;
		}
	}
}
