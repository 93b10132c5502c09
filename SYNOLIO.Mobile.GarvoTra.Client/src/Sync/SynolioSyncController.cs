/*
 * Extends the base sync controller so each sync cycle is bracketed by app work: pending remote
 * commands are processed before the base pre-cycle handling, and blocked-lift events are sent
 * through the broadcast controller after a cycle completes, before the base completion handling.
 */
namespace SYNOLIO.Mobile.GarvoTra.Client.Sync
{
	using SYNOLIO.Broadcast;
	using SYNOLIO.Mobile.GarvoTra.Client.Util;
	using SYNOLIO.Mobile.Client;
	using SYNOLIO.Mobile.Client.Sync;
	using System;
	using System.Runtime.CompilerServices;

	public class SynolioSyncController : SyncController
	{
		private readonly IBroadcastController broadcastController;
		private readonly IRemoteCommandProcessor commandProcessor;

		public SynolioSyncController(
			IBroadcastController broadcastController,
			IRemoteCommandProcessor remoteCommandProcessor,
			int pollingPeriod,
			int snoozePeriod)
			: base(broadcastController, pollingPeriod, snoozePeriod)
		{
			this.broadcastController = broadcastController;
			this.commandProcessor = remoteCommandProcessor;
		}

		protected override void OnBeforeCycle(object sender, EventArgs e)
		{
			// Runs before the base handler, so whatever it changes is done before the base
			// pre-cycle step.
			this.commandProcessor.Process();
			base.OnBeforeCycle(sender, e);

		}
		protected override void OnCycleComplete(object sender, EventArgs e)
		{
			RouteHelper.SendBlockedLiftEvents(ApplicationManager.Instance.EntityManager, broadcastController);
			base.OnCycleComplete(sender, e);

		}

	}
}
