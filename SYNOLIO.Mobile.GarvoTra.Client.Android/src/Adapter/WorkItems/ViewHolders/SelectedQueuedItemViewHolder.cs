/*
 * Binds a selected route item that is queued for upload. After the base binding, it hides the
 * route actions, camera, map and extras. It then shows only the unqueue button, wired to the view
 * model's command, plus a countdown until the item is sent.
 */
using Android.Runtime;
using Android.Views;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client.Android.Mvvm;
using Object = Java.Lang.Object;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Adapter.WorkItems.ViewHolders;
using View = global::Android.Views.View;

public class SelectedQueuedItemViewHolder : SelectedRouteItemViewHolder
{
    public SelectedQueuedItemViewHolder(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference,
        transfer)
    {
    }

    public SelectedQueuedItemViewHolder(View? view) : base(view)
    {
    }

    public override void Bind(int position, IRouteItemEntity? routeItem, WorkItemAdapterParameters workItemAdapterParameters,
        CollectionRouteController? viewModel)
    {
        base.Bind(position, routeItem, workItemAdapterParameters, viewModel);
        // Everything is hidden first and the queued controls are shown again afterwards, so a
        // recycled view ends in the same state whatever it showed before.
        HideElements(RouteItemActionButtons, CameraButton, MapButton, WorkItemExtrasLayout,
            QueuedActionButtons, UnQueueButton, SecondsUntilSent);

        ShowElements(QueuedActionButtons, UnQueueButton);
        // The null-forgiving operators mean a null viewModel here, or a null routeItem below,
        // throws.
        UnQueueButton.SetClickCommand(viewModel!.UnqueueRouteItemCommand);

        ShowElements(SecondsUntilSent);
        // For example, 12 seconds formats the upload message with "12", while 0 or a negative
        // value shows the expired message.
        SecondsUntilSent.Text = routeItem!.SecondsUntilSentToServer > 0
            ? string.Format(Context!.Resources!.GetString(Resource.String.queued_time_until_upload_s)!,
                routeItem.SecondsUntilSentToServer.ToString())
            : Context!.Resources!.GetString(Resource.String.queued_time_until_upload_expired);
    }
}
