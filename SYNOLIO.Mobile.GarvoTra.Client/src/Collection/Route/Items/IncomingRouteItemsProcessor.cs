/*
 * Prepares route items received from the server before they are shown: visits get an action
 * description, signature flags are pushed onto their route groups, and stored proximity values are
 * carried over to the new copies. Process runs the item pass first, because it can set a group's
 * signature flag, then builds route groups from the processed items, then saves changed visits and
 * the route through the broadcaster without waiting. The result is the visits and jobs, followed
 * by the route groups that survive filtering.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.Linq;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client.Broadcast;
using SYNOLIO.Mobile.Client.Broadcast.Entity;
using SYNOLIO.Mobile.Entity;
using strings = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings;

namespace SYNOLIO.Mobile.GarvoTra.Client.Collection.Route.Items;

/// <summary>
/// Used to process data that was received from the server:
/// Incoming work items (<see cref="RouteVisitEntity"/>, <see cref="RouteJobEntity"/>), and route groups.
/// </summary>
  public class IncomingRouteItemsProcessor : IIncomingRouteItemsProcessor
  {
    /// <summary>
    /// Used only for the fire-and-forget saves in BroadcastChanges.
    /// </summary>
    private readonly IAsyncBroadcaster broadcaster;

    public IncomingRouteItemsProcessor(IAsyncBroadcaster broadcaster)
    {
      this.broadcaster = broadcaster;
    }

    ///	<summary>
    ///		Responsible only for pre-processing WorkItem objects
    ///	</summary>
    ///	<param name="request">Request object containing pre-processing arguments</param>
    ///	<returns>A list of processed work items.</returns>
    public IList<IWorkItemEntity> Process(ProcessIncomingRouteItemsRequest request, bool attachSignatureToRouteVisit = false)
    {
      var processingResult = ProcessIncomingRouteItems(request, attachSignatureToRouteVisit);
      var processedWorkItems = processingResult.ProcessedWorkItems;

      // Groups are counted from the processed items, so this must follow the item pass, whose
      // signature flags the groups also carry.
      var routeGroups = ProcessIncomingRouteGroups(request, processedWorkItems);

      BroadcastChanges(request, processingResult);

      return processedWorkItems.Concat(routeGroups).ToList();
    }

    private void BroadcastChanges(ProcessIncomingRouteItemsRequest request,
      ProcessingResult processingResult)
    {
      var changedVisits = processingResult.ChangedRouteVisits.ToList();
      // Only visits that required a signature and whose route group was found are saved here; the
      // route itself is saved on every call.
      foreach (var visit in changedVisits)
      {
        broadcaster.BroadcastAndForget(new SaveEntityMessage<RouteVisitEntity>(visit));
      }

      broadcaster.BroadcastAndForget(new SaveEntityMessage<CollectionRouteEntity>(request.Route));
    }

    private ProcessingResult ProcessIncomingRouteItems(ProcessIncomingRouteItemsRequest request, bool attachSignatureToRouteVisit = false)
    {
      var anyNewWorkItems = false;
      var result = new ProcessingResult();

      // Iterates a snapshot of the incoming collection. Items that are neither visits nor jobs
      // match no case and are left out of the result.
      foreach (var incomingItem in request.IncomingRouteItems.ToList())
      {
        switch (incomingItem)
        {
          case RouteVisitEntity incomingRouteVisit:
            // With no actions the visit keeps the description it arrived with; with actions, a
            // missing match or a blank description falls back to the localized route visit text.
            if (request.Actions != null && request.Actions.Any())
            {
              incomingRouteVisit.ActionDescription = request.Actions
                .FirstOrDefault(m => m.ActionId == incomingRouteVisit.ActionId)?.Description;

              if (string.IsNullOrEmpty(incomingRouteVisit.ActionDescription))
              {
                incomingRouteVisit.ActionDescription = strings.RouteVisit;
              }
            }

            if(incomingRouteVisit.IsSignatureRequired)
            {
              if (incomingRouteVisit.RouteGroupId != null && request.Route.RouteGroups != null && request.Route.RouteGroups.Any())
              {
                var routeGroup = request.Route.RouteGroups.FirstOrDefault(rg => rg.RouteGroupId.Equals(incomingRouteVisit.RouteGroupId));

                if (routeGroup != null)
                {
                  // A group flag that is already set stays set; otherwise it becomes true only
                  // when the signature is not attached to the visit, so with
                  // attachSignatureToRouteVisit true the group flag stays false.
                  if (!routeGroup.IsSignatureRequired)
                  {
                    routeGroup.IsSignatureRequired = !attachSignatureToRouteVisit;
                  }
                  // The visit is recorded as changed whenever its group is found, even if the
                  // group flag did not change.
                  result.AddChanged(incomingRouteVisit);
                }
              }
            }

            // New items are only detected against a non-empty existing set, so on a first load
            // with nothing stored HasNewWorkItems stays false.
            if (request.ExistingWorkItems.Any())
            {
              var existingRouteVisit = request.ExistingWorkItems.FindRouteItemById<RouteVisitEntity>(
                incomingRouteVisit.RouteVisitId, WorkItemType.RouteVisit);

              if (existingRouteVisit != null)
              {
                incomingRouteVisit.ProximityMeters = existingRouteVisit.ProximityMeters;
              }
              else
              {
                anyNewWorkItems = true;
              }
            }

            result.AddProcessed(incomingRouteVisit);
            break;
          case RouteJobEntity incomingRouteJob:
            // Unlike visits, jobs are looked up even when the existing set is empty, and they
            // never affect HasNewWorkItems.
            var existingRouteJob =
              request.ExistingWorkItems.FindRouteItemById<RouteJobEntity>(incomingRouteJob.RouteJobId,
                WorkItemType.RouteJob);

            if (existingRouteJob != null)
            {
              incomingRouteJob.ProximityMeters = existingRouteJob.ProximityMeters;
            }

            result.AddProcessed(incomingRouteJob);
            break;
        }
      }

      if(request.Route != null)
      {
        // Overwritten on every run, so it reflects only this batch of visits.
        request.Route.HasNewWorkItems = anyNewWorkItems;
      }
      return result;
    }

    ///	<summary>
    ///		Processes the route groups of the incoming route.
    ///	</summary>
    ///	<param name="request">	Request object containing pre-processing arguments </param>
    ///	<returns> A list of processed route groups.</returns>
    public static List<RouteGroupEntity> ProcessIncomingRouteGroups(ProcessIncomingRouteItemsRequest request,
      IList<IWorkItemEntity> newRouteItems)
    {
      // Duplicates by group id keep the first occurrence. Distance groups are dropped when they
      // have no pending items and no pending callouts; time-based and other groups are kept. With
      // no route or no groups an empty list is returned.
      var incomingRouteGroups = request.Route is { RouteGroups: not null }
        ? request.Route.RouteGroups.DistinctBy(p => p.RouteGroupId).Select(p => PopulateRouteFields(request, p, newRouteItems))
          .Where(p => p.RouteGroupType switch
          {
            RouteGroupType.Distance => p.PendingItems > 0 || p.PendingCalloutItems > 0,
            RouteGroupType.Timebased => true,
            _ => true
          }).ToList()
        : null;

      return incomingRouteGroups ?? new List<RouteGroupEntity>();
    }

    private static RouteGroupEntity PopulateRouteFields(ProcessIncomingRouteItemsRequest request,
      RouteGroupEntity incomingRouteGroup, IList<IWorkItemEntity>? newRouteItems)
    {
      var allItems = newRouteItems != null
        ? newRouteItems.OfType<IRouteItemEntity>().Where(p => p.RouteGroupId == incomingRouteGroup.RouteGroupId)
          .ToList()
        : null;

      // Pending means not complete and either a normal item or an accepted callout; pending
      // callouts are unaccepted callouts, whether complete or not. For example, an open normal
      // item, a completed normal item, an unaccepted callout and an open accepted callout give two
      // pending items and one pending callout.
      var pendingItems = allItems!.Count(routeItem =>
        routeItem is { IsComplete: false } and ({ IsCallout: false } or { IsCalloutAccepted: true }));

      incomingRouteGroup.PendingCalloutItems = allItems.Count(routeItem =>
        routeItem is { IsCallout: true, IsCalloutAccepted: false });

      var existingGroupInfo = request.ExistingWorkItems.FindRouteItemById<RouteGroupEntity>(
        incomingRouteGroup.RouteGroupId, WorkItemType.Route);

      // Completed and rejected counts come only from the stored group; a group seen for the first
      // time keeps the values it arrived with.
      if (existingGroupInfo != null)
      {
        incomingRouteGroup.ProximityMeters = existingGroupInfo.ProximityMeters;
        incomingRouteGroup.CompletedItems = existingGroupInfo.CompletedItems;
        incomingRouteGroup.RejectedItems = existingGroupInfo.RejectedItems;
        incomingRouteGroup.AcceptedCalloutItems = existingGroupInfo.AcceptedCalloutItems;
        incomingRouteGroup.RejectedCalloutItems = existingGroupInfo.RejectedCalloutItems;
        // A signature flag set while processing visits in this run is kept alongside the stored flag.
        incomingRouteGroup.IsSignatureRequired = incomingRouteGroup.IsSignatureRequired || existingGroupInfo.IsSignatureRequired;
      }

      incomingRouteGroup.PendingItems = pendingItems;
      // A group can be opened only while it has pending items or pending callouts.
      incomingRouteGroup.CanDrillDown = incomingRouteGroup.PendingItems > 0 || incomingRouteGroup.PendingCalloutItems > 0;
      return incomingRouteGroup;
    }

    /// <summary>
    /// Collects the output of the item pass: every processed visit or job, and the visits to be
    /// saved.
    /// </summary>
    private class ProcessingResult
    {
      public IList<IWorkItemEntity> ProcessedWorkItems { get; } = new List<IWorkItemEntity>();

      public IList<RouteVisitEntity> ChangedRouteVisits { get; } = new List<RouteVisitEntity>();

      public void AddProcessed(IWorkItemEntity processed)
      {
        ProcessedWorkItems.Add(processed);
      }

      public void AddChanged(RouteVisitEntity changed)
      {
        ChangedRouteVisits.Add(changed);
      }
    }
  }

  ///	<summary>
  ///		Request object containing the processing arguments for pre-processing data coming from the Server.
  ///	</summary>
  public class ProcessIncomingRouteItemsRequest
  {
    ///	<summary>
    ///		Gets or sets a list of incoming route items.
    ///	</summary>
    public ICollection<IRouteItemEntity> IncomingRouteItems { get; set; }

    ///	<summary>
    ///		Gets or sets the collection of existing work items.
    ///	</summary>
    public WorkItemsCollection ExistingWorkItems { get; set; }

    ///	<summary>
    ///		Gets or sets the new route.
    ///	</summary>
    public CollectionRouteEntity Route { get; set; }

    ///	<summary>
    ///		Gets or sets the list of actions.
    ///	</summary>
    public List<ActionEntity> Actions { get; set; }
  }
#nullable disable
