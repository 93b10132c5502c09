/*
 * Shows how many entities sit in each sync queue and opens a queue browser for the option the user
 * picks. Counts are refreshed once on activation and then each time the application's data-refresh
 * event fires; deactivation unsubscribes that handler. Outbound entities are split by their
 * send-failure count, pending at zero and retrying above zero. The browser gets the same queue and
 * the same split as a filter, so its list matches the count shown.
 */
using SYNOLIO.Mobile.Client.Sync;
using SYNOLIO.Mobile.Client.View;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SYNOLIO.Mobile.Client.Controller
{
	public class DiagnosticOverviewController : Controller<IDiagnosticOverviewView>
	{
		public DiagnosticOverviewController(SYNOLIO.Broadcast.IBroadcastController broadcastController, IToaster toaster) : base(broadcastController, toaster) { }

		public override void AttachView(IDiagnosticOverviewView viewType)
		{
			viewType.OpenEntityBrowser += OnOpenEntityBrowser;
		}

		protected override void OnActivated(object sender, EventArgs e)
		{
			base.OnActivated(sender, e);

			// Fill the counts straight away rather than waiting for the first refresh event; the
			// handler ignores its arguments, so null is passed.
			OnAppDataRefreshed(this, null);

			// Subscribed here and removed in OnDeactivated, so each activation has a matching
			// removal and the handler is never added twice.
			ApplicationManager.Instance.AppDataRefreshed += OnAppDataRefreshed;
		}

		protected override void OnDeactivated(object sender, EventArgs e)
		{
			ApplicationManager.Instance.AppDataRefreshed -= OnAppDataRefreshed;

			base.OnDeactivated(sender, e);
		}

		private void OnAppDataRefreshed(object sender, EventArgs e)
		{
			RefreshDiagnosticQueueCounts();
		}

		private void OnOpenEntityBrowser(OpenEntityBrowserOption viewType)
		{
			// An option not covered by the switch leaves both queue and filter null, and they are
			// passed on as null.
			EntityQueue? queue = null;
			Func<SYNOLIO.Mobile.Entity.IMobileEntity, bool> filter = null;

			switch (viewType)
			{
				case OpenEntityBrowserOption.Inbound:
					queue = EntityQueue.Inbound;
					break;
				case OpenEntityBrowserOption.OutboundPending:
					queue = EntityQueue.Outbound;
					// Both outbound options use the same queue and differ only by filter: an
					// entity with SendFailCount 0 is pending, one with 2 is retrying.
					filter = (e) => e.GetMetadata().SendFailCount == 0;
					break;
				case OpenEntityBrowserOption.OutboundRetrying:
					queue = EntityQueue.Outbound;
					filter = (e) => e.GetMetadata().SendFailCount > 0;
					break;
				case OpenEntityBrowserOption.Sent:
					queue = EntityQueue.Sent;
					break;
				case OpenEntityBrowserOption.OutboundError:
					queue = EntityQueue.Error;
					break;
			}

			var parameters = new Dictionary<string, object> {
				{"EntityType", null },
				{"QueueType", queue },
				{"EntityFilter", filter }
			};

			Broadcast(new Broadcast.Controller.ShowControllerMessage<EntityQueueBrowserController>(this, parameters, false, null, null));
		}

		private void RefreshDiagnosticQueueCounts()
		{
			// Each queue is queried by its own broadcast, and its callback sets only that queue's
			// counter; the inbound total goes to the active count.
			Broadcast(new Broadcast.Entity.GetAllEntitiesMessage(EntityQueue.Inbound, false, (IList<SYNOLIO.Mobile.Entity.IMobileEntity> sentEntities) =>
			{
				View.SetActiveCount(sentEntities.Count);
			}));

			Broadcast(new Broadcast.Entity.GetAllEntitiesMessage(EntityQueue.Outbound, false, (IList<SYNOLIO.Mobile.Entity.IMobileEntity> outboundEntities) =>
			{
				View.SetOutboundPendingCount(outboundEntities.Count(e => e.GetMetadata().SendFailCount == 0));
				View.SetOutboundRetryingCount(outboundEntities.Count(e => e.GetMetadata().SendFailCount > 0));
			}));

			Broadcast(new Broadcast.Entity.GetAllEntitiesMessage(EntityQueue.Sent, false, (IList<SYNOLIO.Mobile.Entity.IMobileEntity> sentEntities) =>
			{
				View.SetOutboundSentCount(sentEntities.Count);
			}));

			Broadcast(new Broadcast.Entity.GetAllEntitiesMessage(EntityQueue.Error, false, (IList<SYNOLIO.Mobile.Entity.IMobileEntity> errorEntities) =>
			{
				View.SetOutboundBlockedCount(errorEntities.Count);
			}));
		}
	}
}
