/*
 * Specializes the route row for queued items: RouteItemViewHolder does all the binding, and this
 * class then hides the row's interactive controls and the countdown text, so the same layout
 * serves both queued and active rows.
 */
using System;
using SYNOLIO.Mobile.GarvoTra.Entity;
using Android.Runtime;
using Android.Views;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Adapter.WorkItems.ViewHolders;
using View = global::Android.Views.View;

/// <summary>
/// Queued rows show no action, camera, map, extras or unqueue controls.
/// </summary>
public class QueuedItemViewHolder : RouteItemViewHolder
{
    public QueuedItemViewHolder(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
    {
    }

    public QueuedItemViewHolder(View itemView) : base(itemView)
    {
    }

    public override void Bind(int position, IWorkItemEntity item, WorkItemAdapterParameters workItemAdapterParameters, CollectionRouteController viewModel)
    {
        base.Bind(position, item, workItemAdapterParameters, viewModel);

        // Runs after base.Bind so these controls stay hidden whatever the base bind set on a
        // recycled row.
        HideElements(RouteItemActionButtons, CameraButton, MapButton, WorkItemExtrasLayout,
                     QueuedActionButtons, UnQueueButton, SecondsUntilSent);
    }
}
