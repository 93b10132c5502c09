/*
 * Decides how each work item is drawn in the route list. GetViewType classifies an item into a
 * WorkItemViewType value, and Resolve turns that value back into the matching view holder, so the
 * two must stay in step when a case is added. Every holder uses the workitem layout except the
 * trip header, which inflates workitem_trip_head.
 */
using System.Dynamic;
using Android.Text;
using Android.Views;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Adapter.WorkItems.ViewHolders;
using SYNOLIO.Mobile.GarvoTra.Client.Collection.Route;
using SYNOLIO.Mobile.GarvoTra.Client.Util;
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Adapter.WorkItems.ViewHolders;
using View = global::Android.Views.View;

public class WorkingItemViewHolderFactory : IViewHolderFactory 
{
    
    /// <summary>
    /// Only route items can be queued; a route item counts as queued once it has a driver queue
    /// timestamp.
    /// </summary>
    private bool IsQueuedItem(IWorkItemEntity workItem)
    {

        var routeItem = workItem as IRouteItemEntity;

        if (!(workItem is IRouteItemEntity))
            return false;
        
        return routeItem.QueuedByDriverTimestamp != null;

    }
    
    /// <summary>
    /// A callout counts here only until it is accepted; accepted callouts fall through to the other
    /// checks in GetViewType.
    /// </summary>
    private bool IsCalloutItem(IWorkItemEntity workItem)
    {
        var route = workItem as IRouteItemEntity;
        return (route != null) && (route.IsCallout && !route.IsCalloutAccepted);
    }
    
    public BaseItemViewHolder Resolve(ViewGroup parent, int viewType)
    {
        switch ((WorkItemViewType)viewType)
        {
            case WorkItemViewType.Queued:
                return new QueuedItemViewHolder(GetView(parent));
            case WorkItemViewType.SelectedQueued:
                return new SelectedQueuedItemViewHolder(GetView(parent));
            case WorkItemViewType.Callout:
                return new CalloutItemViewHolder(GetView(parent)); 
            case WorkItemViewType.CalloutGroup:
                return new CalloutRouteGroupItemViewHolder(GetView(parent)); 
            case WorkItemViewType.SelectedCallout:
                return new SelectedCalloutItemViewHolder(GetView(parent));
            case WorkItemViewType.RouteGroup:
                return new RouteGroupItemViewHolder(GetView(parent));
            case WorkItemViewType.TripHeader:
                return new TripItemViewHolder(GetView(parent, Resource.Layout.workitem_trip_head));
            case WorkItemViewType.SelectedRouteItem:
                return new SelectedRouteItemViewHolder(GetView(parent));
            //Default ViewType is expected to be a normal WorkItem
            default:
                return new RouteItemViewHolder(GetView(parent));
        }
    }

    /// <summary>
    /// Inflates without attaching to the parent, since the list attaches the row itself; passing no
    /// id gives the workitem layout.
    /// </summary>
    private View GetView(ViewGroup parent, int? resourceId = null)
    {
        return LayoutInflater.FromContext(parent.Context)?.Inflate(resourceId ?? Resource.Layout.workitem, parent, false);
    }

    /// <summary>
    /// Checks run in order and the first match wins. For example, an unaccepted callout that is
    /// also queued and sits at the selected position becomes SelectedCallout. In the callout tab
    /// every group entity becomes CalloutGroup, even a trip; elsewhere trips become TripHeader
    /// before the general RouteGroup case. Only items matching none of these checks can become
    /// SelectedRouteItem, and anything else stays a plain WorkItem.
    /// </summary>
    public int GetViewType(int position, int selectedPosition, IWorkItemEntity item, CollectionRouteController viewModel)
    {
        var workItemType = WorkItemViewType.WorkItem;
        
        if (IsCalloutItem(item) && position == selectedPosition)
            workItemType = WorkItemViewType.SelectedCallout;
        else if (IsCalloutItem(item))
            workItemType = WorkItemViewType.Callout;
        else if (IsQueuedItem(item) && position == selectedPosition)
            workItemType = WorkItemViewType.SelectedQueued;
        else if (IsQueuedItem(item))
            workItemType = WorkItemViewType.Queued;
        else if (item.WorkItemType == WorkItemType.Group && 
                 item is RouteGroupEntity && 
                 viewModel.SelectedTab == SelectedTab.CALLOUT)
            workItemType = WorkItemViewType.CalloutGroup;
        else if (item is RouteGroupEntity trip && RouteItemHelper.IsTrip(trip))
            workItemType = WorkItemViewType.TripHeader;
        else if (item.WorkItemType == WorkItemType.Group && item is RouteGroupEntity)
            workItemType = WorkItemViewType.RouteGroup;
        else if (position == selectedPosition)
            workItemType = WorkItemViewType.SelectedRouteItem;
        
        return (int)workItemType;
    }
}
