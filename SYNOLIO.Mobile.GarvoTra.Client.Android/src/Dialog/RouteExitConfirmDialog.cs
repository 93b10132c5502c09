/*
 * Asks the user how to leave a collection route: close it, complete it, reject it, or stay. The
 * dialog cannot be cancelled by the back key or an outside touch, so one of its buttons must end
 * it. The three route actions use long-press buttons that first close the dialog and then call
 * into the hosting CollectionRouteView. Close falls back to removing the fragment directly when
 * Dismiss throws.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using SYNOLIO.Mobile.GarvoTra.Client.Android;
using SYNOLIO.Mobile.GarvoTra.Widgets;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.Client.Android.Widgets;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Dialog
{
    using View = global::Android.Views.View;
    public class RouteExitConfirmDialog : MobileDialogFragment
    {
        public static RouteExitConfirmDialog NewInstance()
        {
            var fragment = new RouteExitConfirmDialog();
            fragment.SetStyle(AndroidX.Fragment.App.DialogFragment.StyleNoTitle, Resource.Style.DialogStyle);
            fragment.Cancelable = false;

            return fragment;
        }

       
        public override View OnCreateContentView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.Dialog_RouteExitConfirm, null);
            Dialog.SetCanceledOnTouchOutside(false);
          
            view.FindViewById<Button>(Resource.Id.cancelButton).Click += (s, e) =>
            {
                this.Dismiss();
            };

            // Each route action closes the dialog before calling the activity, and the call is
            // skipped when the host is not a CollectionRouteView.
            view.FindViewById<LongPressButton>(Resource.Id.leaveButton).Press += (s, e) =>
            {
                Close();
                (this.Activity as CollectionRouteView)?.CloseActivity(true);
            };

            view.FindViewById<LongPressButton>(Resource.Id.completeButton).Press += (s, e) =>
            {
                Close();
                (this.Activity as CollectionRouteView)?.CompleteRoute(true);
            };

            var rejectButton = view.FindViewById<LongPressButton>(Resource.Id.rejectButton);
            // The reject button is hidden when the route's IsRouteRejectDisabled flag is set.
            rejectButton.Visibility = (this.Activity as GarvoTra.Client.Android.CollectionRouteView).ViewModel.Route.IsRouteRejectDisabled ? ViewStates.Gone : ViewStates.Visible;
            rejectButton.Press += (s, e) =>
            {
                Close();
                (this.Activity as CollectionRouteView)?.RejectRoute?.Invoke();
            };

            return view;
        }

        /// <summary>
        /// Failures are reported as notification messages through the activity. The fallback
        /// removes this fragment with CommitAllowingStateLoss, which commits even after the host's
        /// state has been saved, and a failure there is reported too.
        /// </summary>
        private void Close()
        {
            try
            {
                this.Dismiss();
            }
            catch (Exception ex)
            {
                (this.Activity as CollectionRouteView)?.Broadcast(new NotificationMessage(ex, "Close"));
                try
                {
                    var fragmentManager = this.FragmentManager ?? this.ChildFragmentManager;
                    if (fragmentManager != null)
                    {
                        fragmentManager
                            .BeginTransaction()
                            .Remove(this)
                            .CommitAllowingStateLoss();
                    }
                }
                catch (Exception removeException)
                {
                    (this.Activity as CollectionRouteView)?.Broadcast(new NotificationMessage(removeException, "Close"));
                }
            }
        }
    }
}
