/*
 * Adapts the selected route-item view for callouts. After the base binding, it shows the accept
 * and reject action buttons and hides the camera button. When the countdown label is already
 * visible and the item is a RouteVisitEntity, it also fills that label with upload-countdown text.
 */
using Android.Runtime;
using Android.Views;
using SYNOLIO.Mobile.GarvoTra.Entity;
using Object = Java.Lang.Object;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Adapter.WorkItems.ViewHolders;
using View = global::Android.Views.View;

public class SelectedCalloutItemViewHolder : SelectedRouteItemViewHolder
{
    public SelectedCalloutItemViewHolder(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference,
        transfer)
    {
    }

    public SelectedCalloutItemViewHolder(View? itemView) : base(itemView)
    {
    }

    public override void Bind(int position, IRouteItemEntity? routeItem, WorkItemAdapterParameters workItemAdapterParameters,
        CollectionRouteController? viewModel)
    {
        base.Bind(position, routeItem, workItemAdapterParameters, viewModel);

        // The reject button is set to show only when the adapter parameters report callout reject
        // reasons.
        RejectCalloutButton.Visibility = workItemAdapterParameters.HasCalloutRejectReasons
            ? ViewStates.Visible
            : ViewStates.Gone;
        ShowElements(CalloutActionButtons, AcceptCalloutButton, RejectCalloutButton,
            DefaultRejectCalloutButton);
        HideElements(CameraButton);

        // The text changes only when the label is already visible and the item is a
        // RouteVisitEntity; otherwise the label keeps its existing text. For example, 30 seconds
        // fills the upload format with "30", while 0 or less shows the expired message.
        if (SecondsUntilSent is {Visibility: ViewStates.Visible} && routeItem is RouteVisitEntity entity)
        {
            SecondsUntilSent.Text = entity.SecondsUntilSentToServer > 0
                ? string.Format(Context!.Resources!.GetString(Resource.String.queued_time_until_upload_s)!,
                    entity.SecondsUntilSentToServer.ToString())
                : Context!.Resources!.GetString(Resource.String.queued_time_until_upload_expired);
        }
    }
}
