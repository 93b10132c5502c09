/*
 * Handles the collection route screen's action-bar buttons and keeps route statistics and hardware
 * status current. SelectWorkItemActionButton looks up the tapped button. It then completes a visit
 * (through a manual lift dialog, the helper path or CompleteRouteItem), opens a job, or rejects
 * the item with the button's reason. The statistics methods gather route items through
 * GetWorkItems, either for the whole route or only for the active group, and feed them to
 * CollectionStats. CollectionStats' pending total is then copied onto Route. Loading and saving go
 * out as broadcast messages rather than direct storage calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Concurrent;
using System.Runtime.InteropServices;
using SYNOLIO.Mobile.GarvoTra.Client.Collection.Route;
using SYNOLIO.Mobile.GarvoTra.Client.Collection.Route.Statistics;
using SYNOLIO.Mobile.GarvoTra.Client.Collection.Route.Vehicle;
using SYNOLIO.Mobile.GarvoTra.Client.LocalPersistence;
using SYNOLIO.Mobile.GarvoTra.Client.Resources;
using SYNOLIO.Mobile.GarvoTra.Client.Services;
using SYNOLIO.Mobile.GarvoTra.Client.Util;
using SYNOLIO.Mobile.GarvoTra.Client.View;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.GarvoTra.Entity.LocalPersistence;
using Microsoft.Extensions.Logging.Abstractions;
using Newtonsoft.Json;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Broadcast.Entity;
using SYNOLIO.Mobile.Client.Broadcast.IO;
using SYNOLIO.Mobile.Client.Broadcast.Notification;
using SYNOLIO.Mobile.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client
{
	public partial class CollectionRouteController : GarvoTraBaseController<ICollectionRouteView>
	{
		/// <summary>
		/// Any exception is caught and broadcast as a notification, so the returned task does not
		/// fault. An unknown button id returns silently.
		/// </summary>
		public async Task SelectWorkItemActionButton(int workItemId, WorkItemType workItemType, int workItemActionButtonId)
		{
			try
			{
				Broadcast(new NotificationMessage($"#DriverActivity: {GetType()}.{"SelectWorkItemActionButton"} method called: #WorkItemId: {workItemId}, #WorkItemType: {workItemType}, WorkItemActionButtonId: {workItemActionButtonId}"));
				// Buttons are matched by id only; if ids repeat, the first match wins.
				WorkItemActionBarButtonEntity workItemActionBarButton = WorkItemActionBarButtons.FirstOrDefault((WorkItemActionBarButtonEntity r) => r.WorkItemActionBarButtonId.Equals(workItemActionButtonId));
				if (workItemActionBarButton == null)
				{
					return;
				}
				switch (workItemActionBarButton.ButtonActionType)
				{
					case WorkItemActionBarButtonEntity.ActionType.Complete:
						{
							// Only Visit and Job are handled for Complete; any other work item
							// type does nothing.
							switch (workItemType)
							{
								case WorkItemType.Visit:
									{
										RouteVisitEntity routeVisitEntity = GetWorkItems((WorkItemsCollection workItems) => workItems.FindRouteItemById<RouteVisitEntity>(workItemId, workItemType));
										if (routeVisitEntity == null)
										{
											return;
										}
										// When confirmation is required, the manual lift dialog
										// takes over and nothing is completed here.
										if (IsQuantityConfirmationEnabled(routeVisitEntity))
										{
											View.ShowManualLiftDialog(routeVisitEntity, defaultUOM.Code);
										}
										else
										{
											// Helper devices set to photo-only use the helper
											// completion path and skip CompleteRouteItem.
											if (SystemConfiguration.HelperAppPhotoOnly && IsHelperMode)
											{
												OnCompleteHelperRouteItem(workItemId, workItemType);
												return;
											}
											await CompleteRouteItem(workItemId, workItemType, true);
										}
										break;
									}
								case WorkItemType.Job:
									// Completing a job opens it rather than completing it
									// directly.
									OnOpenRouteItem(workItemId, workItemType);
									break;
							}
							break;
						}
					case WorkItemActionBarButtonEntity.ActionType.Reject:
						RejectRouteItemWithReasonId(workItemId, workItemType, workItemActionBarButton.RejectReasonId);
						break;
				}
			}
			catch (Exception anyEx)
			{
				Broadcast(new NotificationMessage(anyEx, "SelectWorkItemActionButton"));
			}
		}

		/// <summary>
		/// Confirmation applies only outside helper mode and when the route prompts for lifts. With
		/// ForceQuantityConfirmation it is always required; otherwise only when no lifts were
		/// matched. For example, MatchedLiftEvents 0 gives true and 3 gives false.
		/// </summary>
		private bool IsQuantityConfirmationEnabled(RouteVisitEntity routeVisitEntity)
		{
			if (!IsHelperMode && Route.PromptForLiftsOnVisitCompletion)
			{
				if (!Route.ForceQuantityConfirmation)
				{
					return routeVisitEntity.MatchedLiftEvents.Equals(0);
				}
				return true;
			}
			return false;
		}

		private void RejectRouteItemWithReasonId(int workItemId, WorkItemType workItemType, int? reasonId)
		{
			// Rejection is a no-op when the item is not found.
			IRouteItemEntity routeItemEntity = GetWorkItems((WorkItemsCollection workItems) => workItems.FindRouteItemById<IRouteItemEntity>(workItemId, workItemType));
			if (routeItemEntity != null)
			{
				ReasonEntity reason = RouteItemRejections.GetByIdOrDefault(reasonId);
				// Both the id and the description of the resolved reason are copied onto the item
				// before UpdateRouteItem saves it.
				routeItemEntity.RejectReasonId = reason.ReasonId;
				routeItemEntity.RejectReasonDescription = reason.Description;
				UpdateRouteItem(routeItemEntity, false);
			}
		}

		private void ProcessReceivedLifts()
		{
			// Lifts are processed only when hardware services are configured; the out flag is
			// discarded.
			if (ApplicationManager.Instance.IsHardwareServicesConfigured)
			{
				LiftProcessorHelper.Instance.ProcessAllLiftEvents(true, out bool _);
			}
		}

		private void SaveDetailsForAutoReloadRoute()
		{
			// The save happens inside the load callback and only when nothing is stored under
			// LastKnownRoute yet. An existing record therefore keeps its first route id and
			// timestamp.
			Broadcast(new LoadDataMessage(strings.LastKnownRoute, delegate(string loadedData)
			{
				if (loadedData == null)
				{
					AutoReloadRouteSummary routeSummary = new AutoReloadRouteSummary
					{
						RouteId = Route.RouteId,
						CreationTimestamp = DateTime.UtcNow
					};
					string dataToSave = JsonConvert.SerializeObject(routeSummary);
					Broadcast(new SaveDataMessage(strings.LastKnownRoute, dataToSave));
				}
			}));
		}

		private void PersistExternalNavigationMarker()
		{
			// The marker is stored only when auto-reload of the last known route is enabled.
			if (mobileConfiguration.AutoReloadLastKnownRoute)
			{
				Broadcast(new SaveDataMessage(strings.ExternalNavigationActive, "1"));
			}
		}

		private void UpdateAllStatistics()
		{
			// With no active group the whole route is counted; otherwise only the incomplete items
			// of the active group are counted.
			IEnumerable<IRouteItemEntity> routeItems = ((ActiveRouteGroup == null) ? GetRouteItemsForRouteStatistics() : GetRouteItemsForActiveGroupStatistics());
			// Deallocated visits are excluded; items that are not visits always pass the filter.
			CollectionStats.RecalculatePendingFigures(from x in routeItems
				where !(x is RouteVisitEntity routeVisitEntity) || !routeVisitEntity.IsDeallocated
				select x);
			// TotalItemCount is set once, from the first calculation, while PendingItemsCount is
			// refreshed on every call. For example, a first call with 12 pending sets both to 12;
			// a later call with 9 pending leaves the total at 12 and sets pending to 9.
			if (!Route.TotalItemCount.HasValue)
			{
				Route.TotalItemCount = CollectionStats.TotalPending;
			}
			Route.PendingItemsCount = CollectionStats.TotalPending;
		}

		private IEnumerable<IRouteItemEntity> GetRouteItemsForRouteStatistics()
		{
			return GetWorkItems((WorkItemsCollection workItems) => workItems.OfType<IRouteItemEntity>());
		}

		private IEnumerable<IRouteItemEntity> GetRouteItemsForActiveGroupStatistics()
		{
			RouteGroupEntity routeGroup = ActiveRouteGroup;
			// The group is read once into a local, so the filter uses the same group that passed
			// the null check. A missing or completed group yields an empty sequence.
			if (routeGroup != null && !routeGroup.IsComplete)
			{
				return GetWorkItems((WorkItemsCollection workItems) => from x in workItems.OfType<IRouteItemEntity>()
					where !x.IsComplete && x.RouteGroupId == routeGroup.RouteGroupId
					select x);
			}
			return Enumerable.Empty<IRouteItemEntity>();
		}

		private void SaveStatistics(StatisticsChangedMessage message)
		{
			// The message is converted into statistics keyed by the current route id before
			// saving.
			routeStatsHelper.SaveStatistics(message.ToRouteStatistics(Route.RouteId));
		}

		private List<IWorkItemEntity> GetTopWorkItemOnlyList()
		{
			List<IWorkItemEntity> routeGroups = new List<IWorkItemEntity>();
			List<IRouteItemEntity> regularRouteItems = new List<IRouteItemEntity>();
			List<IRouteItemEntity> calloutItems = new List<IRouteItemEntity>();
			List<IWorkItemEntity> topWorkItemList = new List<IWorkItemEntity>();
			// Pending items are sorted by Position, then WorkItemId, then WorkItemName; the result
			// is sorted the same way at the end.
			List<IWorkItemEntity> pendingWorkItems = GetWorkItems((WorkItemsCollection workItems) => (from x in workItems
				where !x.IsComplete
				orderby x.Position, x.WorkItemId, x.WorkItemName
				select x).ToList());
			foreach (IWorkItemEntity item in pendingWorkItems)
			{
				// Groups are kept aside so they can be added later if they have pending callouts,
				// and so a top item can be swapped for its group.
				if (item is RouteGroupEntity && !routeGroups.Contains(item))
				{
					routeGroups.Add(item);
				}
				if (!(item is IRouteItemEntity))
				{
					continue;
				}
				IRouteItemEntity routeItemEntity = item as IRouteItemEntity;
				bool pendingCallout = routeItemEntity.IsCallout && !routeItemEntity.IsCalloutAccepted;
				bool queuedByDriverItem = routeItemEntity.QueuedByDriverTimestamp.HasValue;
				// An item is regular only when it is neither queued by the driver nor an
				// unaccepted callout.
				if (!queuedByDriverItem && !pendingCallout)
				{
					regularRouteItems.Add(routeItemEntity);
				}
				if (queuedByDriverItem)
				{
					topWorkItemList.Add(item);
				}
				if (pendingCallout)
				{
					topWorkItemList.Add(item);
					calloutItems.Add(routeItemEntity);
				}
			}
			// The top item is the first pending entry, in sorted order, that was not already taken
			// as queued or as a callout. It may be a group or any other work item.
			IWorkItemEntity topRouteItem = pendingWorkItems.FirstOrDefault((IWorkItemEntity x) => !topWorkItemList.Contains(x));
			// Groups are added after the top item is picked. A group with pending callouts can
			// itself be the top item, and the check below then skips adding it again.
			foreach (IWorkItemEntity routeGroupItem in routeGroups)
			{
				if ((routeGroupItem as RouteGroupEntity).PendingCalloutItems > 0)
				{
					topWorkItemList.Add(routeGroupItem);
				}
			}
			if (topRouteItem != null && !topWorkItemList.Contains(topRouteItem))
			{
				// Without an active group, a top item that belongs to a pending group is replaced
				// by that group. For example, a visit with RouteGroupId 7 becomes the group whose
				// WorkItemId is 7.
				if (!ActiveRouteGroupId.HasValue)
				{
					if (topRouteItem is IRouteItemEntity topRouteItemEntity && topRouteItemEntity.RouteGroupId.HasValue)
					{
						IWorkItemEntity topWorkItemGroup = routeGroups.FirstOrDefault((IWorkItemEntity x) => x.WorkItemId == topRouteItemEntity.RouteGroupId.Value);
						if (topWorkItemGroup != null)
						{
							topRouteItem = topWorkItemGroup;
						}
					}
					topWorkItemList.Add(topRouteItem);
				}
				else if (ActiveRouteGroupId.HasValue)
				{
					// With an active group, the first regular item of that group is added instead
					// of the top item found above.
					IRouteItemEntity treeRouteItem = regularRouteItems.FirstOrDefault((IRouteItemEntity x) => x.RouteGroupId.HasValue && x.RouteGroupId == ActiveRouteGroupId);
					if (treeRouteItem != null)
					{
						topRouteItem = treeRouteItem;
						topWorkItemList.Add(topRouteItem);
					}
				}
			}
			return topWorkItemList.OrderBy((IWorkItemEntity x) => x.Position).ThenBy((IWorkItemEntity x) => x.WorkItemId).ThenBy((IWorkItemEntity x) => x.WorkItemName)
				.ToList();
		}

		private void OnStartRoute()
		{
			routeActor.StartRoute();
			// Raised on the UI thread so bindings to the download layout refresh after the route
			// starts.
			RaisePropertyChangedUiThread("IsDownloadLayoutVisible");
		}

		private void CompleteAndRemoveActiveRoute()
		{
			if (GarvoTraConfigurationCollection.Instance.CompleteLastActiveRoute)
			{
				// Runs only when configured; the broadcast query returns all stored routes to the
				// callback.
				Broadcast(new GetAllEntitiesMessage<CollectionRouteEntity>(delegate (IList<CollectionRouteEntity> routes)
				{
					if (routes.Any((CollectionRouteEntity r) => r.RouteId != Route.RouteId && r.StartRouteTime.HasValue && !r.IsCompleted))
					{
						// Routes are completed on a new thread so the callback returns at once;
						// the same filter is reapplied inside the thread.
						new Thread(delegate ()
						{
							foreach (CollectionRouteEntity item in from r in routes
								where r.RouteId != Route.RouteId && r.StartRouteTime.HasValue && !r.IsCompleted
								select r)
							{
								RouteHelper.CompleteAndRemoveActiveRoute(this, item, LocationManager);
							}
						})
						{
							Priority = ThreadPriority.Normal
						}.Start();
					}
				}));
			}
		}

		private void SaveRoute(Action onSavedCallback = null)
		{
			// Broadcasting under collectionRouteLock serialises the save of Route with other code
			// that takes the same lock.
			lock (collectionRouteLock)
			{
				Broadcast(new SaveEntityMessage<CollectionRouteEntity>(Route, onSavedCallback));
			}
		}

		private void SetGuidedNavigationLogin()
		{
			// The login is built and sent to the view only when the address, username and password
			// are all non-blank. Otherwise any earlier guidedNavigationLogin stays unchanged.
			if (Route != null && !string.IsNullOrWhiteSpace(Route.GuidedNavigationPortalAddress) && !string.IsNullOrWhiteSpace(Route.GuidedNavigationUsername) && !string.IsNullOrWhiteSpace(Route.GuidedNavigationPassword))
			{
				guidedNavigationLogin = new GuidedNavigationLogin
				{
					Address = Route.GuidedNavigationPortalAddress,
					Username = Route.GuidedNavigationUsername,
					Password = Route.GuidedNavigationPassword,
					DeviceId = applicationManager.DeviceName
				};
				View.SetGuidedNavigationLogin(guidedNavigationLogin);
			}
		}

		private void UpdateActionedInformation(IRouteItemEntity routeItem)
		{
			// Actioned information is recorded once; an item that already has it keeps its first
			// location and vehicle.
			if (routeItem.ActionedInformation == null)
			{
				routeItem.ActionedInformation = new ActionedInformation();
				// A location is used only if it is recent within twice the GPS update frequency,
				// so a frequency of 10 allows readings up to 20 old. Otherwise the coordinates are
				// set to null.
				if (LocationManager.HasValidLocation() &&
				    LocationManager.GetCurrentLocation().IsLocationRecent(2 * vehicleGPSUpdateFrequency))
				{
					routeItem.ActionedInformation.Latitude = LocationManager.GetCurrentLocation().Location.Latitude;
					routeItem.ActionedInformation.Longitude =
						LocationManager.GetCurrentLocation().Location.Longitude;
				}
				else
				{
					routeItem.ActionedInformation.Latitude = null;
					routeItem.ActionedInformation.Longitude = null;
				}

				routeItem.ActionedInformation.VehicleId = applicationManager.LoggedInVehicle.VehicleId;
			}
		}

		private List<IRouteItemEntity> GetQueuedItems()
		{
			// Returns the incomplete items that carry a driver-queue timestamp, in collection
			// order.
			return GetWorkItems((WorkItemsCollection workItems) => (from x in workItems.OfType<IRouteItemEntity>()
				where !x.IsComplete && x.QueuedByDriverTimestamp.HasValue
				select x).ToList());
		}

		private RouteJobEntity GetActiveRouteJob(int selectedRouteJobId)
		{
			// Job-type items are cast to RouteJobEntity. The result is the first job in an active
			// state other than the selected one, or null.
			return GetWorkItems((WorkItemsCollection workItems) => (from x in workItems.OfType<IRouteItemEntity>()
				where x.WorkItemType == WorkItemType.Job
				select x).Cast<RouteJobEntity>().FirstOrDefault((RouteJobEntity r) => activeJobStates.Contains(r.Status) && r.RouteJobId != selectedRouteJobId));
		}

		private HardwareLiftEventStatisticSummary GetLiftStatistics()
		{
			// Before the route starts, an empty summary stands in for hardware statistics; the
			// wake-up flag is set in both cases.
			HardwareLiftEventStatisticSummary result = (Route.StartRouteTime.HasValue ? LiftProcessorHelper.Instance.GetLatestHardwareStatistics() : new HardwareLiftEventStatisticSummary());
			result.WakeUpCalvariaEnabled = SystemConfiguration.WakeUpCalvariaEnabled;
			return result;
		}

		private void UpdateHardwareLiftProcessorInfo()
		{
			// The start and end notifications are sent even when hardware services are not
			// configured. View update errors are broadcast rather than thrown.
			Broadcast(new NotificationMessage("Updating hardware lift processor info", false));
			if (ApplicationManager.Instance.IsHardwareServicesConfigured)
			{
				try
				{
					View.UpdateHardwareServicesConnectionStatus(applicationManager.HWServicesConnectionStatus);
					View.UpdateHardwareServicesHardwareStatus(applicationManager.HWServicesHardwareStatus);
					View.UpdateHardwareSummaryViewer(GetLiftStatistics(), vehicleStatsHelper.LoadStatistics(), defaultUOM.Code);
				}
				catch (Exception e)
				{
					Broadcast(new NotificationMessage("Error while updating hardware summary viewer on collection route", e));
				}
			}
			Broadcast(new NotificationMessage("Hardware lift processor info updated", false));
		}
	}
}
