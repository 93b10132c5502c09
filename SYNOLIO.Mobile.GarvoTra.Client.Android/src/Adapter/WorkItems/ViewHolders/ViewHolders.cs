/*
 * Declares a factory contract that chooses an integer view type for a work-item list entry and
 * creates view holders, plus an enum naming nine view kinds.
 */
using Android.Views;
using Android.Widget;

using SYNOLIO.Mobile.GarvoTra.Client;
using SYNOLIO.Mobile.GarvoTra.Client.Android;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Adapter.WorkItems;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Adapter.WorkItems.Providers;
using SYNOLIO.Mobile.GarvoTra.Entity;
using Autofac;


namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Adapter.WorkItems.ViewHolders;

public interface IViewHolderFactory
{
    BaseItemViewHolder Resolve(ViewGroup parent, int viewType);
    /// <summary>
    /// The selected position is passed beside the item's own position, so the returned type can set
    /// selected entries apart from the rest.
    /// </summary>
    int GetViewType(int position, int selectedPosition, IWorkItemEntity item, CollectionRouteController viewModel);
}

public enum WorkItemViewType
{
    WorkItem,
    Callout,
    CalloutGroup,
    SelectedCallout,
    Queued,
    SelectedQueued,
    RouteGroup,
    SelectedRouteItem,
    TripHeader
}
