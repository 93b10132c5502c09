/*
 * Builds the display text for a route visit or route job. A visit always gets a formatted
 * quantity, action, container and material line. A job picks a container work type from its job
 * type and joins the non-empty parts. When the entity gives no text, it falls back to localized
 * strings looked up in two dictionaries through the Android Context. A non-empty service
 * description on a job replaces whatever text was built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SYNOLIO.Mobile.GarvoTra.Entity;
using static SYNOLIO.Mobile.GarvoTra.Entity.ContainerWorkEntity;
using Android.Content;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Adapter.WorkItems.ViewHolders;

public class RouteItemDescriptionProvider
{
    private readonly Context _context;

    /// <summary>
    /// Fallback string resources, used when a job's container work yields no text at all. Keys
    /// match the container work types the job switch passes in.
    /// </summary>
    private readonly Dictionary<ContainerWorkType, int> _containerWorkEntityDescriptions = new()
    {
        { ContainerWorkType.Primary, Resource.String.withdraw },
        { ContainerWorkType.OnBoardContainer, Resource.String.collect },
        { ContainerWorkType.IncomingContainer, Resource.String.lift_stack },
        { ContainerWorkType.OutgoingContainer, Resource.String.lift_pan },
        { ContainerWorkType.BlockoutContainer, Resource.String.sort_bin }
    };

    /// <summary>
    /// Fallback action strings, used only when the job's own ActionDescription is empty.
    /// </summary>
    private readonly Dictionary<JobType, int> _actionDescriptions = new()
    {
        { JobType.Collect, Resource.String.collect },
        { JobType.Exchange, Resource.String.exchange },
        { JobType.LiftStack, Resource.String.lift_stack },
        { JobType.LiftPan, Resource.String.lift_pan },
        { JobType.FillLocation, Resource.String.fill_location },
        { JobType.SortBin, Resource.String.sort_bin },
        { JobType.Station, Resource.String.station },
        { JobType.Standby, Resource.String.cdl_standby },
        { JobType.Reset, Resource.String.reset },
        { JobType.Withdraw, Resource.String.withdraw },
        { JobType.ReplaceBag, Resource.String.job_type_replace_bag },
        { JobType.Move, Resource.String.job_type_move }
    };

    public RouteItemDescriptionProvider(Context context)
    {
        _context = context;
    }

    public string GetRouteItemDescription(IRouteItemEntity routeItem)
    {
        var workItemDescription = string.Empty;

        // Both the WorkItemType and the runtime type must match. Any other item returns an empty
        // string.
        if (routeItem.WorkItemType == WorkItemType.RouteVisit && routeItem is RouteVisitEntity routeVisitItem)
        {
            var containerWorkTypeDescription = routeVisitItem.ContainerTypeDescription;

            // Example: quantity 2, action Collect, container 240L, material Paper gives "2 *
            // Collect: 240L: Paper". Empty parts still leave their separators in place.
            workItemDescription = string.Format("{0} * {1}: {2}: {3}", routeVisitItem.PlannedQuantity, routeVisitItem.ActionDescription, containerWorkTypeDescription, routeVisitItem.MaterialDescription);
        }
        else if (routeItem.WorkItemType == WorkItemType.Job && routeItem is RouteJobEntity routeJobItem)
        {
            // Job types not listed leave the description empty unless a service description is
            // set.
            switch (routeJobItem.JobType)
            {
                case JobType.LiftPan:
                    workItemDescription = GetContainerWorkDescription(routeJobItem, ContainerWorkType.OutgoingContainer);
                    break;

                case JobType.LiftStack:
                    workItemDescription = GetContainerWorkDescription(routeJobItem, ContainerWorkType.IncomingContainer);
                    break;

                case JobType.Collect:
                    workItemDescription = GetContainerWorkDescription(routeJobItem, ContainerWorkType.OnBoardContainer);
                    break;

                case JobType.SortBin:
                    workItemDescription = GetContainerWorkDescription(routeJobItem, ContainerWorkType.BlockoutContainer);
                    break;

                case JobType.Withdraw:
                    workItemDescription = GetContainerWorkDescription(routeJobItem, ContainerWorkType.Primary);
                    break;

                case JobType.Exchange:
                    workItemDescription = GetExchangeContainerWorkDescription(routeJobItem);
                    break;

                case JobType.FillLocation:
                case JobType.Station:
                case JobType.Standby:
                case JobType.Reset:
                case JobType.ReplaceBag:
                case JobType.Move:
                    workItemDescription = GetActionDescription(routeJobItem);
                    break;
            }

            // A non-empty service description wins over the text built by the switch.
            if (!string.IsNullOrEmpty(routeJobItem.ServiceDescription))
            {
                workItemDescription = routeJobItem.ServiceDescription;
            }
        }

        return workItemDescription;
    }

    private string GetExchangeContainerWorkDescription(RouteJobEntity routeJobItem)
    {
        var incomingContainerDescription = routeJobItem.GetContainerWorkItem(ContainerWorkType.IncomingContainer)?.Description;
        var outgoingContainerDescription = routeJobItem.GetContainerWorkItem(ContainerWorkType.OutgoingContainer)?.Description;

        // Both container descriptions are needed, for example "A EX B". If either is empty, the
        // container part is dropped.
        var containerDescription = !string.IsNullOrEmpty(incomingContainerDescription) && !string.IsNullOrEmpty(outgoingContainerDescription)
            ? incomingContainerDescription + " EX " + outgoingContainerDescription
            : string.Empty;

        // No quantity is passed, so exchange text never gets a quantity prefix.
        var routeJobDetails = GetRouteJobItemDetails(GetActionDescription(routeJobItem), containerDescription, routeJobItem.MaterialDescription);

        if (string.IsNullOrEmpty(routeJobDetails))
        {
            return _context.Resources.GetString(Resource.String.exchange);
        }

        return routeJobDetails;
    }

    private string GetContainerWorkDescription(RouteJobEntity routeJobItem, ContainerWorkType containerWorkEntity)
    {
        var containerDescription = routeJobItem.GetContainerWorkItem(containerWorkEntity)?.Description;

        // The container work item's own material takes precedence; the job's material is used when
        // that one is null or empty.
        var materialDescription = !string.IsNullOrEmpty(routeJobItem.GetContainerWorkItem(containerWorkEntity)?.MaterialDescription)
            ? routeJobItem.GetContainerWorkItem(containerWorkEntity)?.MaterialDescription
            : routeJobItem.MaterialDescription;

        var routeJobDetails = GetRouteJobItemDetails(GetActionDescription(routeJobItem), containerDescription, materialDescription, routeJobItem.PlannedQuantity);

        // Container work item description doesn't exist, use the default
        if (string.IsNullOrEmpty(routeJobDetails))
        {
            // Callers pass only the five keys present in the dictionary, so this lookup finds its
            // entry.
            return _context.Resources.GetString(_containerWorkEntityDescriptions[containerWorkEntity]);
        }

        return routeJobDetails;
    }

    private string GetActionDescription(RouteJobEntity routeJob)
    {
        var actionDescription = routeJob.ActionDescription;

        // Returns null or empty when the entity has no action text and the job type has no mapped
        // resource.
        if (string.IsNullOrEmpty(actionDescription) && _actionDescriptions.ContainsKey(routeJob.JobType))
        {
            actionDescription = _context.Resources.GetString(_actionDescriptions[routeJob.JobType]);
        }

        return actionDescription;
    }

    private string GetRouteJobItemDetails(string actionDescription, string containerDescription, string materialDescription, double plannedQuantity = 0.0)
    {
        var stringArray = new[] { actionDescription, containerDescription, materialDescription };

        // Null and empty parts are skipped. For example, action Collect, no container and material
        // Glass gives "Collect: Glass".
        var routeJobDetails = string.Join(": ", stringArray.Where(x => !string.IsNullOrEmpty(x)));

        // With a quantity of 2 the example becomes "2 * Collect: Glass". If all three parts are
        // empty, the result is just "2", so the callers' empty-string fallback does not apply.
        if (plannedQuantity > 0.0)
        {
            // The quantity is formatted with the current culture.
            var quantityStringArray = new[] { plannedQuantity.ToString(), routeJobDetails };

            routeJobDetails = string.Join(" * ", quantityStringArray.Where(qd => !string.IsNullOrEmpty(qd)));
        }

        return routeJobDetails;
    }
}
