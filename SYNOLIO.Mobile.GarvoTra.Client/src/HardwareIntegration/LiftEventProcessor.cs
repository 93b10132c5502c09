using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.GarvoTra.Client.LocalPersistence;
using SYNOLIO.Mobile.GarvoTra.Client.Resources;
using SYNOLIO.Mobile.GarvoTra.Client.Services;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.GarvoTra.Entity.LocalPersistence;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Broadcast.Entity;
using SYNOLIO.Mobile.Entity;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SYNOLIO.Mobile.GarvoTra.Client.HardwareIntegration
{
	/// <summary>
	/// Coordinates the processing of <see cref="LiftEventEntity">lift events</see> sent from bins, from creating to deletion.
	/// </summary>
	public class LiftEventProcessor
	{
		#region Publics
		/// <summary>
		/// Occurs when an auto-complete event is raised.
		/// </summary>
		public event EventHandler<AutoCompleteEventArgs> AutoComplete;

		/// <summary>
		/// A message should be displayed to the user.
		/// </summary>
		public event EventHandler<DisplayMessageEventArgs> DisplayMessage;

		/// <summary>Occurs when we reach a consecutive number of unmatched lift events.</summary>
		public event EventHandler ConsecutiveNoMatchedLiftCountEvent;

		#endregion
		#region Properties
		private SYNOLIO.Mobile.GarvoTra.Entity.LocalPersistence.HardwareLiftEventStatisticSummary liftStats;
		private readonly VehicleStatisticsHelper vehicleStatsHelper;
		private readonly MappedLiftHelper mappedLiftHelper;
		private readonly IHardwareStatisticPersister hardwareStatisticPersister;
		private readonly IBroadcaster broadcaster;
		private readonly ISettingsService settingsService;
		private readonly ILiftMetricsService liftMetricsService;
		private readonly bool isLiftAccumulationEnabled;
		private readonly int? concurrentNoMatchedLiftCount;
		private LiftEventProcessingContext liftEventProcessingContext;
		private RouteVisitContainerMatcher _liftEventContainerMatcher;

		/// <summary>
		/// The matcher is created on first use, so a null assigned here is replaced with a new
		/// empty matcher on the next read.
		/// </summary>
		public RouteVisitContainerMatcher liftEventContainerMatcher
		{
			get
			{
				if(_liftEventContainerMatcher == null)
				{
					_liftEventContainerMatcher = new RouteVisitContainerMatcher();
				}
				return _liftEventContainerMatcher;
			}
			set
			{
				if(_liftEventContainerMatcher != value)
				{
					_liftEventContainerMatcher = value;
				}
			}
		}
		#endregion
		#region Constructors
		/// <summary>
		/// <see cref="LiftEventProcessor"/> constructor
		/// </summary>
		public LiftEventProcessor(LiftEventProcessingContext liftEventProcessingContext, IBroadcaster broadcaster,
			ISettingsService settingsService, ILiftMetricsService liftMetricsService = null,
			RouteVisitContainerMatcher containerMatcher = null)
		{
			this.liftMetricsService = liftMetricsService ?? new NullLiftMetricsService();
			this.mappedLiftHelper = liftEventProcessingContext.MappedLiftHelper;
			this.liftEventProcessingContext = liftEventProcessingContext;
			this.vehicleStatsHelper = new VehicleStatisticsHelper(broadcaster);
			// routeId stays 0 with no route, so statistics load and save under route 0.
			var routeId = 0;
			if(containerMatcher != null)
			{
				this.liftEventContainerMatcher = containerMatcher;
			}
			if(this.liftEventProcessingContext.Route != null)
			{
				routeId = this.liftEventProcessingContext.Route.RouteId;
				// A route limit, when set, takes precedence over the global setting. A limit of
				// zero or null later turns the consecutive unmatched alert off.
				this.concurrentNoMatchedLiftCount = this.liftEventProcessingContext.Route.NoMatchedLiftAlertLimit.HasValue ?
					this.liftEventProcessingContext.Route.NoMatchedLiftAlertLimit :
					GarvoTraConfigurationCollection.Instance.NoMatchedLiftCount;
			}
			else
			{
				this.concurrentNoMatchedLiftCount = GarvoTraConfigurationCollection.Instance.NoMatchedLiftCount;
			}

			// A null route makes the comparison false, so accumulation stays off and
			// AutoCompleteVisits is not touched.
			if(this.liftEventProcessingContext.Route?.DoubleDumpTimeInSeconds > 0)
			{
				this.isLiftAccumulationEnabled = true;

				// We don't want to auto-complete visits when we are doing lift accumulation
				this.liftEventProcessingContext.Route.AutoCompleteVisits = false;
			}

			this.hardwareStatisticPersister = new JsonHardwareStatisticPersister(broadcaster,
				liftEventProcessingContext.HardwareEventProcessingScheme, routeId);
			// Statistics load before broadcaster and settingsService are assigned, so the
			// persister gets the broadcaster passed in directly rather than the field.
			this.liftStats = this.hardwareStatisticPersister.LoadStatistics();

			this.broadcaster = broadcaster;
			this.settingsService = settingsService;
		}

		#endregion
		#region Publics
		/// <summary>
		/// Gets the persisted <see cref="HardwareLiftEventStatisticSummary"/>. If no persisted summary is found, this method will return
		/// a new <see cref="HardwareLiftEventStatisticSummary"/> with all values initialised to 0/null.
		/// </summary>
		/// <returns></returns>
		public HardwareLiftEventStatisticSummary GetLatestStatistics()
		{
			if (this.liftStats == null)
			{
				this.liftStats = this.hardwareStatisticPersister.LoadStatistics();
			}
			return this.liftStats;
		}
		/// <summary>
		/// Persists the given lift event statistics.
		/// </summary>
		/// <param name="stats">The <see cref="HardwareLiftEventStatisticSummary"/> to persist.</param>
		public void SetLatestStatistics(HardwareLiftEventStatisticSummary stats)
		{
			// Negative counters are clamped to zero before saving, because the decrements in
			// UpdateStatistics and for accumulated lifts can push them below zero. TotalLiftEvents
			// uses > 0 so it comes out the same as the others.
			stats.MatchedLiftEvents = stats.MatchedLiftEvents >= 0 ? stats.MatchedLiftEvents : 0;
			stats.UnMatchedLiftEvents = stats.UnMatchedLiftEvents >= 0 ? stats.UnMatchedLiftEvents : 0;
			stats.SentLiftEvents = stats.SentLiftEvents >= 0 ? stats.SentLiftEvents : 0;
			stats.TotalLiftEvents = stats.TotalLiftEvents > 0 ? stats.TotalLiftEvents : 0;
			this.hardwareStatisticPersister.SaveStatistics(stats);
		}
		/// <summary>
		/// Saves each <see cref="HardwareLiftEventEntity">hardware lift event</see> to the local database and a <see cref="LiftEventEntity"/>
		/// to the Entity-SQLite database. The <see cref="HardwareLiftEventEntity">hardware lift event</see> is then deleted from the local database.
		/// </summary>
		/// <param name="hardwareLiftEvents">The hardware lift events to be processed.</param>
		/// <param name="saveVehicleOnLift">if set to <c>true</c> updates the saved lift event with vehicle info.</param>
		public void ProcessHardwareLiftEvents(IList<HardwareLiftEventEntity> hardwareLiftEvents, bool saveVehicleOnLift = false)
		{
			lock (LiftEventProcessor.liftEventProcessorLock)
			{
				foreach (var hardwareLiftEvent in hardwareLiftEvents)
				{
					//create the new LiftEventEntity
					string json = JsonConvert.SerializeObject(hardwareLiftEvent);
					// The hardware record is copied into a LiftEventEntity by a JSON round-trip,
					// so only properties with matching names carry over.
					var liftEvent = JsonConvert.DeserializeObject<SYNOLIO.Mobile.GarvoTra.Entity.LiftEventEntity>(json);
					// The id is reset so the save stores a new lift event and does not reuse the
					// hardware record's id.
					liftEvent.LiftEventId = 0;

					// lifts from HardwareLiftEventEntity may not have a vehicle associated, as it was taken from the instrument
					if (saveVehicleOnLift)
					{
						liftEvent.VehicleCode = ApplicationManager.Instance.LoggedInVehicle.VehicleCode;
						liftEvent.VehicleId = ApplicationManager.Instance.LoggedInVehicle.VehicleId;
					}

					//save the new LiftEventEntity to the Entity-SQLite database
					this.broadcaster.Broadcast(new SaveEntityMessage<LiftEventEntity>(liftEvent, () =>
					{
						//delete the current HardwareLiftEventEntity from the local database
						this.broadcaster.Broadcast(new DeleteEntityMessage<HardwareLiftEventEntity>(hardwareLiftEvent));
						this.vehicleStatsHelper.IncrementCumulativeWeight(liftEvent.NetWeight);

						// Vehicle info added elsewhere (#TOM_ON_9_09-EXTERNAL-INTG)
						if(saveVehicleOnLift == false)
						{
							// new event, so increment event count
							this.liftStats.TotalLiftEvents += 1;
						}
					}));
				}
			}//lock
		}

		/// <summary>
		/// Deletes all the hardware lift events.
		/// </summary>
		public void ClearHardwareLiftEvents()
		{
			lock (liftEventProcessorLock)
			{
				//send a request to get all the hardware lift events
				this.broadcaster.Broadcast(new GetAllEntitiesMessage<HardwareLiftEventEntity>(true, (hwLiftEvents) =>
				{
					if (hwLiftEvents != null && hwLiftEvents.Count > 0)
					{
						//send a request to delete each hardware lift event
						foreach (var hwLiftEvent in hwLiftEvents)
						{
							this.broadcaster.Broadcast(new DeleteEntityMessage<HardwareLiftEventEntity>(hwLiftEvent));
						}
					}
				}));
			}//lock liftEventProcessorLock
		}

		/// <param name="liftEvents">The lift events received from the instrument.</param>
		/// <exception cref="SYNOLIO.Broadcast.BroadcastException">SYNOLIO.Broadcast.NotificationMessage</exception>
		public void ProcessLiftEvents(IList<LiftEventEntity> liftEvents)
		{
			lock (liftEventProcessorLock)
			{
				try
				{
					if (liftEvents == null)
					{
						return;
					}

					#region Process Lift Events
					bool lastIncomingLiftEventHasBeenAssigned = false;
					// Only lifts not yet accepted, not matched and not tied to a route are handled
					// here; lifts already stamped with a route are left for the route-aware
					// overload.
					foreach (LiftEventEntity liftEvent in liftEvents.Where(le => le.IsAccepted == false && le.IsMatched == false && le.RouteId.HasValue == false))
					{
						// Update the header
						liftEvent.VehicleCode = liftEventProcessingContext.VehicleCode;
						liftEvent.VehicleId = liftEventProcessingContext.VehicleId;
						liftEvent.RecordedBySysUserName = liftEventProcessingContext.LoggedInUserName;

						// Update Active Time
						// Only update last lift event with active time
						lastIncomingLiftEventHasBeenAssigned = UpdateActiveSecondsAndAssignLastIncomingLiftEvent(liftEvent, lastIncomingLiftEventHasBeenAssigned);

						// If Lift is older than set time or has completed set time
						// then auto accept it
						if(ShouldAutoAccept(liftEvent))
						{
							// An auto-accepted lift here is still unmatched, so it counts toward
							// the consecutive unmatched alert before it is posted.
							this.liftStats.ConcurrentUnmatchedLiftCount += 1;
							SaveAndPostEvent(liftEvent);
						}
						else
						{
							SaveEvent(liftEvent);
						}
					}

					// Keep track of the unmatched lift events
					this.liftStats.UnMatchedLiftEvents = liftEvents.Count(le => !le.IsMatched && le.IsAccepted == false && le.RouteId.HasValue == false);

					// Persist the statistics
					this.SetLatestStatistics(this.liftStats);
					#endregion
				}
				catch (Exception ex)
				{
					this.broadcaster.Broadcast(new NotificationMessage("Exception in ProcessLiftEvents", ex));
					// Rethrow to make things crash
					throw;
				}
			}//lock
		}

		// Will update the active time on the last lift event that is incoming to the client
		// Will only be done once (the most recent lift event)
		// As lift events are not processed individually as they are received, until the next processing cycle
		private bool UpdateActiveSecondsAndAssignLastIncomingLiftEvent(LiftEventEntity liftEvent, bool hasLastIncomingLiftEventBeenAssigned)
		{
			// New Lift Events will not have any active time
			// We need to set it to zero and update the last incoming lift event
			if (liftEvent.ActiveForSeconds == null)
			{
				liftEvent.ActiveForSeconds = 0;

				if (hasLastIncomingLiftEventBeenAssigned == false)
				{
					this.liftStats.LastIncomingLiftEvent = liftEvent;

					hasLastIncomingLiftEventBeenAssigned = true;
				}
			}
			// When lift distribution is configured might receive one lift event for two vehicles, will cause same
			// lift to be processed if both vehicles connected to instrument. This adds a delay (starting with the active seconds count) to
			// Ensure the last received vehicle receives the match
			// Lift Distributed configured routes have the timer acting differently
			else
			{
				if(liftEventProcessingContext.Route?.LiftDistributionEnabled != true)
				{
					// On lift distribution routes the timer does not advance here, so an
					// already-seen lift never reaches the auto-accept age through this path.
					liftEvent.ActiveForSeconds = liftEvent.ActiveForSeconds + liftEventProcessingContext.ProcessingFrequencyInSeconds;
				}

				// Clear the recorded event for plugins
				this.liftStats.LastIncomingLiftEvent = null;
			}

			return hasLastIncomingLiftEventBeenAssigned;
		}

		/// <summary>
		/// Checks if any unmatched object events are ready to be accepted after the defined amount of processing pulses.
		/// </summary>
		/// <exception cref="SYNOLIO.Broadcast.BroadcastException">SYNOLIO.Broadcast.NotificationMessage</exception>
		public void CheckForUnmatchedLiftEvents()
		{
			// Skip unmatched event checking, each vehicle on lift will be responsible for accepting unmatched lifts(#TOM_ON_9_09-EXTERNAL-INTG)
			if(liftEventProcessingContext.Route?.LiftDistributionEnabled == true)
			{
				return;
			}

			// Get all of the unmatched lift events
			GetAllUnmatchedLiftEvents().ForEach(ProcessUnmatchedLiftEvent);
		}

		private List<LiftEventEntity> GetAllUnmatchedLiftEvents()
		{
			List<LiftEventEntity> result = new List<LiftEventEntity>();
			//request all of the lift events
			this.broadcaster.Broadcast(new GetAllEntitiesMessage<LiftEventEntity>(must: true, associatedAction: events =>
			{
				// Filter lifts to find unmatched, unaccepted lift events for this client
				result = events.Where(x => x.IsMatched == false && x.IsAccepted == false).
					Where(x => x.VehicleId != null && !String.IsNullOrEmpty(x.VehicleCode)).ToList();
			}));

			return result;
		}

		private void ProcessUnmatchedLiftEvent(LiftEventEntity liftEvent)
		{
			if (ShouldAutoAccept(liftEvent))
			{
				// For the current/invalid routes, don't update the consecutive un-matched lift count. Consecutive un-matched
				//is for the Driver to know if the router has a cert problem. Any invalid lift will go to the router/desktop
				if (this.IsLiftValidForCurrentRoute(liftEvent))
				{
					this.liftStats.ConcurrentUnmatchedLiftCount += 1;
				}
				this.SaveAndPostEvent(liftEvent);
			}
			else
			{
				if (liftEvent.ActiveForSeconds == null)
				{
					liftEvent.ActiveForSeconds = 0;
				}
				// This uses the global processing frequency rather than the context's
				// ProcessingFrequencyInSeconds. With a frequency of 10 and AutoAcceptTimeInSeconds
				// = 60, a lift is accepted on its seventh check.
				liftEvent.ActiveForSeconds = liftEvent.ActiveForSeconds + GarvoTraConfigurationCollection.Instance.HardwareIntegrationProcessingFrequencyInSeconds;

				this.SaveEvent(liftEvent);
			}
		}

		private bool ShouldAutoAccept(LiftEventEntity liftEvent)
		{
			// An AutoAcceptTimeInSeconds of zero or less disables auto-accept. A null
			// ActiveForSeconds counts as 0, so a new lift is never accepted on its first pass
			// unless the limit could be met at 0.
			if (this.liftEventProcessingContext.AutoAcceptTimeInSeconds > 0 //0 == disabled
				&& liftEvent.ActiveForSeconds.GetValueOrDefault() >= this.liftEventProcessingContext.AutoAcceptTimeInSeconds)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Processes the given lift events for the given route visits.
		/// </summary>
		/// <param name="liftEvents">The lift events.</param>
		/// <param name="routeVisits">The route visits.</param>
		/// <param name="sendUnmatchedLiftsImmediately">if set to <c>true</c> unmatched lifts will be sent immediately, regardless of their age.</param>
		/// <param name="matchesMade">Indicates whether the processing of given lift events made any matches to route visits.</param>
		public void ProcessLiftEvents(IList<LiftEventEntity> liftEvents,
			IList<RouteVisitEntity> routeVisits, bool sendUnmatchedLiftsImmediately, out bool matchesMade)
		{
			lock (liftEventProcessorLock)
			{
				try
				{
					matchesMade = false;
					if (liftEvents != null)
					{
						#region Process Lift Events
						bool lastIncomingLiftEventHasBeenAssigned = false;
						// Lifts are filtered only by accepted state; matched lifts still pass
						// through so accumulation and statistics can see them.
						foreach (LiftEventEntity liftEvent in liftEvents.Where(le => le.IsAccepted == false))
						{
							// Skip lifts that belong to a different route
							if(liftEvent.RouteVisitId.HasValue || liftEvent.RouteId.HasValue)
							{
								// A lift with a RouteVisitId but no RouteId is not known to be on
								// this route, so it is skipped too.
								if(liftEvent.RouteId != liftEventProcessingContext.Route.RouteId)
								{
									// Record the blocked lift
									this.liftMetricsService.RecordBlocked();
									this.liftMetricsService.FlushPendingBlocked();
									continue;
								}
							}

							// Reset active time for recalculation for current route
							if(liftEvent.RouteId.HasValue == false)
							{
								// A lift with no route that falls within the current route's
								// window restarts its auto-accept timer, so time spent before
								// sign-in does not count.
								if(liftEvent.ActiveForSeconds.HasValue && this.IsLiftValidForCurrentRoute(liftEvent))
								{
									liftEvent.ActiveForSeconds = 0;
								}
							}

							// Update the header
							liftEvent.VehicleCode = liftEventProcessingContext.VehicleCode;
							liftEvent.VehicleId = liftEventProcessingContext.VehicleId;
							liftEvent.RecordedBySysUserName = liftEventProcessingContext.LoggedInUserName;

							// Lift may be reprocessed
							if (this.IsLiftValidForCurrentRoute(liftEvent))
							{
								// The route is stamped only on lifts valid for this route. Once a
								// lift has a RouteId, the other route check above skips it on any
								// later route.
								if (liftEvent.RouteId.HasValue == false || (liftEvent.RouteId.HasValue &&
									liftEvent.RouteId.Value != liftEventProcessingContext.Route.RouteId))
								{
									liftEvent.RouteId = liftEventProcessingContext.Route.RouteId;
									this.mappedLiftHelper?.SaveLift(liftEvent);
								}
							}

							// Update Active Time
							// Only update the last lift event with active time
							if (liftEvent.ActiveForSeconds == null)
							{
								liftEvent.ActiveForSeconds = 0;

								// Assign the last incoming lift event to the most recent
								// This most recent lift event will be displayed in the winUI
								if (lastIncomingLiftEventHasBeenAssigned == false)
								{
									this.liftStats.LastIncomingLiftEvent = liftEvent;

									lastIncomingLiftEventHasBeenAssigned = true;
								}
							}
							else
							{
								// Not eligible to be last incoming lift event (no time, it isn't a new lift)
								this.liftStats.LastIncomingLiftEvent = null;
							}

							// Process Matching
							if (liftEvent.IsMatched == false && !liftEvent.HasMatchBeenAttempted && this.IsLiftValidForCurrentRoute(liftEvent))
							{
								// If lift distribution is disabled, the visits returned by the instrument will be the same as the suggested visits
								// so it is safe (and necessary) to use the tag match results from the instrument
								if(liftEventProcessingContext.Route?.LiftDistributionEnabled == false)
								{
									// GPS Matching
									ContainerMatchCriteria containerMatchCriteria = new ContainerMatchCriteria
									{
										Tag = liftEvent.Tag,
									};
									if(liftEventProcessingContext.Route.GPSMatchingEnabled)
									{
										containerMatchCriteria.GPSMatchingEnabled = true;
										// The casts throw if Lat or Long is null and GPS matching
										// is on. The catch block then reports this and rethrows.
										containerMatchCriteria.GPSLatitude = (double)liftEvent.Lat;
										containerMatchCriteria.GPSLongitude = (double)liftEvent.Long;
										containerMatchCriteria.GPSMatchableVisits = routeVisits.ToList();
									}

									// Containers for the visits used to be saved to the LiftEventContainerMatcher however there is
									// an issue if there is a stale-mate. As a work around for now, we always find the correct
									// containers in the visits:
									var matchingItem = this.liftEventContainerMatcher.Match(containerMatchCriteria);

									// A lift is only tried once, so later passes do not match it
									// again against a changed visit list.
									liftEvent.HasMatchBeenAttempted = true;
									if (matchingItem != null)
									{
										// Match events
										MatchEventToItem(liftEvent, matchingItem);
										matchesMade = true;
									}
								}
								else
								{
									liftEvent.HasMatchBeenAttempted = true;
								}
							}
							else
							{
								liftEvent.HasMatchBeenAttempted = true;
							}

							// If accumulated, we need to delete it without sending it
							if (liftEvent.IsAccumulated == true)
							{
								// Update the count so that it's correct when the final accumulated liftEvent is sent
								this.liftStats.TotalLiftEvents -= 1;

								this.SetLatestStatistics(this.liftStats);
								continue;
							}

							// Update Active Time if lift isn't to be sent immediately
							if (this.ShouldAutoAccept(liftEvent) || sendUnmatchedLiftsImmediately)
							{
								if (liftEvent.IsMatched == false)
								{
									// Only update count for valid lift events, others will be neccessary when signin onto another route
									// Any invalid lift will go to the router/desktop
									if (this.IsLiftValidForCurrentRoute(liftEvent))
									{
										this.liftStats.ConcurrentUnmatchedLiftCount += 1;
									}
									SaveAndPostEvent(liftEvent);
								}
								// Otherwise it must be after accumulation, check if it was previously matching but has since expired
								// So we can reset the count, to prevent unnecessary display of the driver notification
								else if (this.IsLiftValidForCurrentRoute(liftEvent))
								{
									// A matched lift reaching accept time for this route ends the
									// unmatched run, so the driver alert count starts again from
									// zero.
									this.liftStats.ConcurrentUnmatchedLiftCount = 0;
								}
							}
							else
							{
								SaveEvent(liftEvent);
							}
						}

						//Update the stats - needs to be done after accumulation has occurred
						this.liftStats.MatchedLiftEvents = liftEvents.Count(le => le.IsMatched == true && le.IsAccepted == false && le.RouteId.HasValue && le.RouteId.Value == liftEventProcessingContext.Route.RouteId);
						this.liftStats.UnMatchedLiftEvents = liftEvents.Count(le => le.IsMatched == false && le.IsAccepted == false && le.IsAccumulated == false &&
							le.RouteId.HasValue && le.RouteId.Value == liftEventProcessingContext.Route.RouteId);

						this.SetLatestStatistics(this.liftStats);
						#endregion
					}
				}
				catch (Exception ex)
				{
					this.broadcaster.Broadcast(new NotificationMessage("Exception in ProcessLiftEvents", ex));
					// Rethrow to make things crash
					throw;
				}
			}//lock
		}
		#endregion Publics

		#region Private Methods
		/// <summary>
		/// Matches the given lift event to the given RouteVisit item.
		/// </summary>
		/// <param name="liftEvent">The lift event.</param>
		/// <param name="liftEventItemMatchEntity">The lift event item match entity.</param>
		/// <param name="visit">The associated route visit</param>
		/// <returns>
		/// A tuple:
		/// - isMapped: True if a RouteVisit match has finished being set
		/// - isAccumulated: True if the event was accumulated rather than mapped
		/// </returns>
		/// <exception cref="SYNOLIO.Broadcast.BroadcastException">SYNOLIO.Broadcast.NotificationMessage</exception>
		public (bool isMapped, bool isAccumulated) MatchEventToItem(LiftEventEntity liftEvent, LiftEventItemMatchEntity liftEventItemMatchEntity, RouteVisitEntity visit = null)
		{
			// The lookup runs first because accumulation takes priority over both mapping branches
			// below.
			var lastMatchedLift = this.GetLastMatchedLift(liftEvent, liftEventItemMatchEntity);

			bool isMapped = false;
			bool isAccumulated = false;

			// A repeat dump of the same bin inside the double dump window is merged into the
			// earlier lift instead of being matched again, so the visit's MatchedLiftEvents is not
			// raised twice for one container.
			if (lastMatchedLift != null && IsInTime(lastMatchedLift.InstrumentTimeStamp, liftEvent.InstrumentTimeStamp))
			{
				Accumulate(lastMatchedLift, liftEvent);
				isAccumulated = true;
			}
			else if (visit != null)
			{
				AssignDataToLiftEvent(liftEvent, liftEventItemMatchEntity);
				isMapped = SetLiftEvent(visit, liftEvent);
			}
			else if (liftEventItemMatchEntity.RouteVisitId > 0)
			{
				//Retrieve the route visit entity
				this.broadcaster.Broadcast(new GetEntityByIdMessage<RouteVisitEntity>(liftEventItemMatchEntity.RouteVisitId, false, (routeVisit) =>
				{
					if (routeVisit != null)
					{
						AssignDataToLiftEvent(liftEvent, liftEventItemMatchEntity);
						isMapped = SetLiftEvent(routeVisit, liftEvent);
					}
					else
					{
						this.broadcaster.Broadcast(new NotificationMessage(String.Format(strings.CouldNotFindRouteVisit, liftEventItemMatchEntity.RouteVisitId), true));
					}
				}));
			}

			// Both flags stay false when no earlier lift is in time, visit is null and
			// RouteVisitId is zero or less. The broadcast branch sets isMapped inside its
			// callback, so the value returned depends on that callback having already run.
			return (isMapped, isAccumulated);
		}
		private void AssignDataToLiftEvent(LiftEventEntity liftEvent, LiftEventItemMatchEntity liftEventItemMatchEntity)
		{
			// Update event with matches
			liftEvent.RouteVisitId = liftEventItemMatchEntity.RouteVisitId; //<- This forces the refresh of a matched lift event
			liftEvent.ContainerId = liftEventItemMatchEntity.ContainerId;
			liftEvent.ContainerTypeId = liftEventItemMatchEntity.ContainerTypeId;
			liftEvent.SiteOrderItemId = liftEventItemMatchEntity.SiteOrderItemId;
			liftEvent.MatchType = liftEventItemMatchEntity.MatchType;
			liftEvent.HasMatchBeenAttempted = true;
			liftEvent.IsMatched = true;
			liftEvent.IsCollected = true;
		}
		/// <summary>
		/// Sets the lift event.
		/// </summary>
		/// <param name="routeVisit">The route visit.</param>
		/// <param name="liftEvent">The lift event.</param>
		/// <returns>True if the map was succesful, false otherwise</returns>
		private bool SetLiftEvent(RouteVisitEntity routeVisit, LiftEventEntity liftEvent)
		{
			// The visit's container type overrides whatever the matcher put on the lift.
			liftEvent.ContainerTypeId = routeVisit.ContainerTypeId;
			routeVisit.HasLiftEventsMatched = true;
			routeVisit.MatchedLiftEvents += 1;

			//try to match the container type
			bool matchOk = false;
			if(!String.IsNullOrEmpty(liftEvent.Tag))
			{
				// Locate the tag on the route visit
				foreach(var associatedContainer in routeVisit.AssociatedContainers.Where(c => c.Tag == liftEvent.Tag))
				{
					liftEvent.SiteOrderItemId = associatedContainer.SiteOrderItemId;
					liftEvent.ContainerId = associatedContainer.ContainerId;
					// Update Mapping information for the lift event
					MapEventToContainer(liftEvent, associatedContainer);
					matchOk = true;
				}
			}

			if(matchOk == false)
			{
				// Try mapping by lift/container type or any container
				RouteVisitAssociatedContainerTypeEntity item = null;

				if(routeVisit.ContainerTypeId > 0)
				{
					// Prefers a container of the visit's type with no lifts yet, then falls back
					// to any container of that type, so repeated lifts spread across containers
					// before doubling up.
					item = routeVisit.AssociatedContainers.FirstOrDefault(c => c.ContainerTypeId == routeVisit.ContainerTypeId && (c.MatchedLiftEventIds == null || c.MatchedLiftEventIds.Count == 0));
					item ??= routeVisit.AssociatedContainers.FirstOrDefault(c => c.ContainerTypeId == routeVisit.ContainerTypeId);
				}
				else
				{
					item = routeVisit.AssociatedContainers.FirstOrDefault(c => c.MatchedLiftEventIds == null || c.MatchedLiftEventIds.Count == 0);
					item ??= routeVisit.AssociatedContainers.FirstOrDefault();
				}

				if(item != null)
				{
					liftEvent.SiteOrderItemId = item.SiteOrderItemId;
					liftEvent.ContainerId = item.ContainerId;

					// Update Mapping information for the lift event
					MapEventToContainer(liftEvent, item);
					matchOk = true;
				}
			}

			// If the lift tag is empty, then the recorded lift is manual and the driver has picked a lift in-app, so indicate the route visit
			// has been modified to distinguish between GPS-matching
			if (liftEvent.MatchType == MatchTypeEnum.Manual)
			{
				routeVisit.IsModifiedByDriver = true;
			}

			// Completed visits are not saved again. The lift is then posted below as a lift for a
			// completed visit.
			if(!routeVisit.IsComplete)
			{
				//Save the Route Visit against the driver's settings
				this.broadcaster.Broadcast(new SaveEntityMessage<RouteVisitEntity>(routeVisit, () =>
				{
					//Save & update lift event for completing the visit elsewhere (HardwareIntegrationController.SaveLift_AfterVisitCompletion)
					this.mappedLiftHelper?.SaveLift(liftEvent);

					this.SaveEvent(liftEvent);
				}));
			}
			else
			{
				//Save & update lift event for completing the visit elsewhere (HardwareIntegrationController.SaveLift_AfterVisitCompletion)
				this.mappedLiftHelper?.SaveLift(liftEvent);
			}

			// Determine if this visit should be auto-completed
			if (liftEventProcessingContext.Route.AutoCompleteVisits && this.AutoComplete != null && !routeVisit.IsComplete
				&& !routeVisit.IsModifiedByDriver && routeVisit.MatchedLiftEvents >= routeVisit.PlannedQuantity
				// Also check all the conditions the driver used to ensure this visit is completable
				// If any of these conditions are changed, the AutoComplete functionality will likely need to be changed as well, but
				// these will never change from being a column in the Routevisit table for TM9.09.
				&& routeVisit.IsActionable && !routeVisit.IsSignatureRequired && string.IsNullOrEmpty(routeVisit.DriverNotes))
			{
				this.AutoComplete.Invoke(this, new AutoCompleteEventArgs(routeVisit));
			}
			else if(routeVisit.IsComplete)
			{
				// If the visit is complete already, we need to manually update the lift event
				// Auto-complete events will result in the HWIC.OnRemoteCompleteVisit being called, which will result in the lift event
				// being updated to be a lift event for a completed visit and saved accordingly
				liftEvent.IsLiftForCompletedVisit = true;

				//Save & post the event to the web, as it is a lift for a manually completed visit
				SaveAndPostEvent(liftEvent);
			}

			return matchOk;
		}
		/// <summary>
		/// Update the passed in lift with the container mapping information
		/// </summary>
		private static void MapEventToContainer(LiftEventEntity liftEvent, RouteVisitAssociatedContainerTypeEntity associatedContainer)
		{
			// Adding the lift id only once lets a lift be matched to the same container again
			// without raising that container's count.
			if (associatedContainer.MatchedLiftEventIds == null) { associatedContainer.MatchedLiftEventIds = new List<int>(); }
			if(!associatedContainer.MatchedLiftEventIds.Contains(liftEvent.LiftEventId))
			{
				associatedContainer.MatchedLiftEventIds.Add(liftEvent.LiftEventId);
			}
		}
		
		/// <summary>
		/// Unmatches an event from an item and erases any matching information from the event.
		/// </summary>
		/// <param name="liftEvent">The lift event to un-match from the item.</param>
		/// <param name="liftEventItemMatchEntity">The item from which to un-match the event.</param>
		/// <exception cref="SYNOLIO.Broadcast.BroadcastException">SYNOLIO.Broadcast.NotificationMessage</exception>
		public void UnMatchEventToItem(LiftEventEntity liftEvent, LiftEventItemMatchEntity liftEventItemMatchEntity)
		{
			//retrieve the route visit entity
			this.broadcaster.Broadcast(new GetEntityByIdMessage<RouteVisitEntity>(liftEventItemMatchEntity.RouteVisitId, false, (routeVisit) =>
			{
				if (routeVisit == null)
				{
					this.broadcaster.Broadcast(new NotificationMessage(String.Format(strings.CouldNotFindRouteVisit, liftEventItemMatchEntity.RouteVisitId), true));
					return;
				}

				// The count is lowered without a floor and the visit is treated as driver
				// modified, which blocks auto-complete for it from then on.
				routeVisit.MatchedLiftEvents -= 1;
				routeVisit.IsModifiedByDriver = true;

				// Remove event from containers
				foreach (var associatedContainer in routeVisit.AssociatedContainers)
				{
					if (associatedContainer.MatchedLiftEventIds != null && associatedContainer.MatchedLiftEventIds.Contains(liftEvent.LiftEventId))
					{
						associatedContainer.MatchedLiftEventIds.Remove(liftEvent.LiftEventId);
					}
				}

				//check whether all the associated containers has lift events
				var isAnyContainerMatchTookPlace = false;
				foreach (var associatedContainer in routeVisit.AssociatedContainers)
				{
					if (associatedContainer.MatchedLiftEventIds != null && associatedContainer.MatchedLiftEventIds.Count > 0)
					{
						isAnyContainerMatchTookPlace = true;
						break;
					}
				}
				// HasLiftEventsMatched is cleared only when no container still holds any lift id.
				if (!isAnyContainerMatchTookPlace)
				{
					routeVisit.HasLiftEventsMatched = false;
				}

				//Save the Route Visit against the driver's settings
				this.broadcaster.Broadcast(new SaveEntityMessage<RouteVisitEntity>(routeVisit, () =>
				{
					//unmatch the lift event from the route visit
					liftEvent.IsAccepted = false;
					liftEvent.RouteVisitId = null;
					liftEvent.ContainerId = null;
					liftEvent.ContainerTypeId = null;
					liftEvent.SiteOrderItemId = null;
					liftEvent.VehicleCode = liftEventProcessingContext.VehicleCode;
					liftEvent.VehicleId = liftEventProcessingContext.VehicleId;
					liftEvent.RecordedBySysUserName = liftEventProcessingContext.LoggedInUserName;
					//allow the lift event to be matched again
					liftEvent.IsMatched = false;
					liftEvent.ActiveForSeconds = 0;
					// Manual lifts exist only through the in-app match, so unmatching deletes
					// them, while instrument lifts go back to the pool with a reset timer.
					if (liftEvent.IsManual)
					{
						this.mappedLiftHelper?.DeleteLift(liftEvent);

						//delete it from Entity SQLite database
						this.DeleteEvent(liftEvent);
					}
					else
					{
						this.mappedLiftHelper?.SaveLift(liftEvent);

						//save it to Entity SQLite database
						this.SaveEvent(liftEvent);
					}
				}));
			}));
		}

		/// <summary>
		/// Resets the event handlers.
		/// </summary>
		public void ResetEvents()
		{
			// Clearing the handlers removes all subscribers, so AutoComplete stops firing until it
			// is subscribed again.
			this.AutoComplete = null;
			this.DisplayMessage = null;
			this.ConsecutiveNoMatchedLiftCountEvent = null;
		}

		/// <summary>
		/// Saves the lift event to the local Object or Entity database.
		/// </summary>
		/// <param name="liftEvent">The lift event.</param>
		private void SaveEvent(LiftEventEntity liftEvent)
		{
			this.broadcaster.Broadcast(new SaveEntityMessage<LiftEventEntity>(liftEvent, null));
		}

		/// <summary>
		/// Deletes the given lift event.
		/// </summary>
		/// <param name="liftEvent">The lift event.</param>
		private void DeleteEvent(LiftEventEntity liftEvent)
		{
			// Weight is taken back only for lifts collected after the last disposal, since earlier
			// weight has already been emptied from the cumulative total.
			if (liftEvent.CollectionTimeStamp.HasValue && liftEvent.CollectionTimeStamp > this.vehicleStatsHelper.GetLastDisposalTimestamp())
			{
				this.vehicleStatsHelper.DecrementCumulativeWeight(liftEvent.NetWeight);
			}

			this.broadcaster.Broadcast(new DeleteEntityMessage<LiftEventEntity>(liftEvent));
		}

		/// <summary>
		/// Saves the lift event.
		/// </summary>
		/// <param name="liftEvent">The lift event.</param>
		/// <exception cref="SYNOLIO.Broadcast.BroadcastException">SYNOLIO.Broadcast.NotificationMessage</exception>
		public void SaveAndPostEvent(LiftEventEntity liftEvent)
		{
			liftEvent.IsAccepted = true;
			if (this.isLiftAccumulationEnabled)
			{
				// DumpCount text is appended each time the lift is accepted, so accepting the same
				// lift twice repeats it.
				liftEvent.LiftText += String.Format(strings.DumpCount, liftEvent.DoubleDumps.ToString());
			}

			// Delete from local/sqlite if it isn't being saved
			if (!liftEvent.RouteId.HasValue)
			{
				this.mappedLiftHelper?.DeleteLift(liftEvent);
			}

			// Only unmatched lifts and lifts for completed visits are posted from here. Lifts
			// matched to an open visit are uploaded later with the visit response.
			if (liftEvent.IsLiftForCompletedVisit == true ||
				liftEvent.RouteVisitId.GetValueOrDefault() <= 0)
			{
				//post the lift event, updating the state of the current LiftEventEntity to accepted
				this.broadcaster.Broadcast(new SaveEntityMessage<LiftEventEntity>(liftEvent, () =>
				{
					this.broadcaster.Broadcast(new PostEntityMessage<LiftEventEntity>(liftEvent, () =>
					{
						// Post callbacks can run after the original lock is released, so
						// statistics are updated under the shared lock again.
						lock (liftEventProcessorLock)
						{
							UpdateStatistics(liftEvent);

							//remove the posted lift event from the local/sqlite database
							this.broadcaster.Broadcast(new DeleteEntityMessage<LiftEventEntity>(liftEvent));
						}
					}));
				}));
			}
			else
			{
				// Post the lift event at the same time as the response upload - handled by HardwareIntegrationController.SendCompletedLift
				// Update statistics here in case we don't get to the success condition
				this.broadcaster.Broadcast(new SaveEntityMessage<LiftEventEntity>(liftEvent, () =>
				{
					lock (liftEventProcessorLock)
					{
						UpdateStatistics(liftEvent);
					}
				}));
			}
		}

		private void UpdateStatistics(LiftEventEntity liftEvent)
		{
			// The alert fires once the count reaches the limit and then resets. With a limit of 5,
			// the fifth consecutive unmatched sent lift raises the event.
			if (concurrentNoMatchedLiftCount.HasValue
				&& concurrentNoMatchedLiftCount > 0
				&& liftStats.ConcurrentUnmatchedLiftCount >= concurrentNoMatchedLiftCount)
			{
				this.ConsecutiveNoMatchedLiftCountEvent?.Invoke(this, EventArgs.Empty);
				//notify the driver to check for communication issues with the mapped lifts
				liftStats.ConcurrentUnmatchedLiftCount = 0;
			}

			//increment the event sent counter
			this.liftStats.SentLiftEvents++;

			this.liftMetricsService.RecordSynced();
			this.liftMetricsService.FlushPendingSynced();

			//decrement the statistics counter accordingly
			if (!liftEvent.IsLiftForCompletedVisit)
			{
				if (liftEvent.IsMatched)
				{
					this.liftStats.MatchedLiftEvents--;
				}
				else
				{
					this.liftStats.UnMatchedLiftEvents--;
				}
			}

			this.SetLatestStatistics(this.liftStats);
		}
		#endregion Private Methods
		#region Container Helper functions
		public void BuildTagIndex(IList<RouteVisitEntity> routeVisits)
		{
			if (routeVisits != null && routeVisits.Count > 0)
			{
				lock (liftEventProcessorLock)
				{
					this.liftEventContainerMatcher?.BuildTagIndex(routeVisits);
				}
			}
		}

		/// <summary>
		/// Removes the tags on the given route visit from the mappings.
		/// </summary>
		/// <param name="routeVisit">The route visit.</param>
		public void RemoveTagIndex(RouteVisitEntity routeVisit)
		{
			if (routeVisit != null)
			{
				lock (liftEventProcessorLock)
				{
					this.liftEventContainerMatcher?.RemoveTagIndex(routeVisit);
				}
			}
		}

		/// <summary>
		/// Adds the tags from the given route visit to the mappings.
		/// </summary>
		/// <param name="routeVisit">The route visit.</param>
		public void AddTagIndex(RouteVisitEntity routeVisit)
		{
			if (routeVisit != null)
			{
				lock (liftEventProcessorLock)
				{
					this.liftEventContainerMatcher?.AddTagIndexByRouteVisit(routeVisit);
				}
			}
		}

		#endregion
		#region Accumulation Helper Methods
		private bool IsInTime(DateTime? startTime, DateTime? liftTime)
		{
			bool result = false;

			// This is always false unless the route set DoubleDumpTimeInSeconds above zero at
			// construction, so accumulation cannot happen on routes without a double dump time.
			if (this.isLiftAccumulationEnabled
				&& startTime != null && liftTime != null)
			{
				int doubleDumpTime = this.liftEventProcessingContext.Route.DoubleDumpTimeInSeconds;
				// The window is inclusive at both ends and only forward in time. With
				// DoubleDumpTimeInSeconds = 30 and a first lift at 10:00:00, a lift at 10:00:30
				// merges, while 10:00:31 or 09:59:59 does not.
				if (liftTime.Value >= startTime.Value
					&& liftTime.Value <= startTime.Value.AddSeconds(doubleDumpTime))
				{
					result = true;
				}
			}

			return result;
		}
		private void Accumulate(LiftEventEntity matchedLift, LiftEventEntity lift)
		{
			// Weights and the dump count add onto the earlier lift, which is the record that is
			// kept. The new lift is marked accumulated so the route-aware ProcessLiftEvents drops
			// it instead of sending it.
			matchedLift.DoubleDumps += 1;
			matchedLift.GrossWeight += lift.GrossWeight;
			matchedLift.NetWeight += lift.NetWeight;
			matchedLift.TareWeight += lift.TareWeight;
			lift.IsAccumulated = true;

			this.broadcaster.Broadcast(new SaveEntityMessage<LiftEventEntity>(matchedLift, () =>
			{
				//Update the local persistence
				this.mappedLiftHelper?.DeleteLift(lift);

				//delete the original lifteventntity
				this.broadcaster.Broadcast(new DeleteEntityMessage<LiftEventEntity>(lift));

				string accumulationDisplayMessage = String.Format(strings.AccumulatedWeight, lift.NetWeight.ToString());
				DisplayMessage?.Invoke(this, new DisplayMessageEventArgs(accumulationDisplayMessage));
			}));
		}
		private LiftEventEntity GetLastMatchedLift(LiftEventEntity liftEvent, LiftEventItemMatchEntity liftEventItemMatch)
		{
			LiftEventEntity lastMatchedLift = null;

			this.broadcaster.Broadcast(new GetAllEntitiesMessage<LiftEventEntity>(must: true, associatedAction: lifts =>
			{
				if(lifts != null && lifts.Any())
				{
					//order the lifts in a descending order to get the latest events
					lifts =  lifts.OrderByDescending(x => x.InstrumentTimeStamp)
							.Where(x => x.InstrumentTimeStamp != null)
							.ToList();

					//get the last matched lift as per the given lift event item match criteria
					lastMatchedLift = lifts.FirstOrDefault(x => x.IsMatched == true
						&& x.RouteVisitId == liftEventItemMatch.RouteVisitId && x.LifterNumber == liftEvent.LifterNumber
						&& !x.IsManual && x.Tag == liftEvent.Tag);
				}
			}));

			return lastMatchedLift;
		}

		/// <summary>
		/// Determines if the lift event will be valid for the current route, based on its Instrument time
		/// </summary>
		/// <param name="liftEvent">The lift</param>
		/// <returns>True if the event is valid for the route</returns>
		public bool IsLiftValidForCurrentRoute(LiftEventEntity liftEvent)
		{
			bool result = false;

			if (this.liftEventProcessingContext.Route != null && liftEvent != null)
			{
				if (liftEvent.InstrumentTimeStamp != null)
				{
					// Lift after driver has signed into a route is always valid
					// Lift after midnight valid for an hour after signing into pre-midnight route
					var currentTime = DateTime.Now;
					// The instrument time is taken to be UTC or Kind-tagged; an unspecified Kind
					// is treated as UTC by ToLocalTime.
					var instrumentTime = liftEvent.InstrumentTimeStamp.Value.ToLocalTime();
					var timeSinceLift = (currentTime - instrumentTime);

					var isToday = (currentTime.Year == instrumentTime.Year &&
						currentTime.Month == instrumentTime.Month &&
						currentTime.Day == instrumentTime.Day);

					// A lift is never valid until the route has a start time. After that, a lift
					// from today on the local calendar is always valid, and an older lift is valid
					// only within the configured number of minutes.
					return this.liftEventProcessingContext.Route.StartRouteTime != null &&
						(isToday == true || timeSinceLift.TotalMinutes < GarvoTraConfigurationCollection.Instance.HardwareIntegrationAcceptLiftsFromPreviousDayInMinutes);
				}
			}

			return result;
		}
		#endregion
		#region EventHandler class

		/// <summary>
		/// Event arguments for the <see cref="LiftEventProcessor.AutoComplete"/> event
		/// </summary>
		public class AutoCompleteEventArgs : EventArgs
		{
			public RouteVisitEntity RouteVisit { get; private set; }

			/// <summary>
			/// Initializes a new instance of the <see cref="AutoCompleteEventArgs"/> class.
			/// </summary>
			/// <param name="routeVisit">The route visit.</param>
			public AutoCompleteEventArgs(RouteVisitEntity routeVisit)
			{
				RouteVisit = routeVisit;
			}
		}

		/// <summary>
		/// Event args for <see cref="LiftEventProcessor.DisplayMessage"/> event
		/// </summary>
		public class DisplayMessageEventArgs : EventArgs
		{
			public string Message { get; private set; }

			/// <summary>
			/// Initializes a new instance of the <see cref="DisplayMessageEventArgs"/> class.
			/// </summary>
			/// <param name="message">The message.</param>
			public DisplayMessageEventArgs(string message)
			{
				Message = message;
			}
		}
		#endregion

		/// <summary>
		/// One lock object is static and shared by every processor instance, so two processors
		/// never run lift processing, statistics updates or tag index changes at the same time.
		/// </summary>
		static object liftEventProcessorLock = new object();
	}
}
