/*
 * Reuses ConfirmRouteVisitDialog's layout and tabs to reject a route visit. NewInstance builds a
 * RouteVisitConfirmationService in the Reject reason category. OnCreateView rewrites the header
 * with the visit reference, hides Confirm and shows Reject. A tap on Reject validates, asks for
 * confirmation, rejects the visit and completes the task with true. The tabs offer lifts, in
 * RouteVisitIn mode, and photos.
 */
using Newtonsoft.Json;
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using SYNOLIO.Mobile.Client.Android.Widgets;
using SYNOLIO.Mobile.Client.Controller;
using SYNOLIO.Mobile.Client;
using System.Collections.Generic;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.GarvoTra.Client.Resources;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Dialog;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.GarvoTra.Client.Services;
using SYNOLIO.Mobile.Entity;
using GarvoTra.Client.Android;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Dialog
{
    using Fragment = global::AndroidX.Fragment.App.Fragment;
    using View = global::Android.Views.View;
    public class RejectRouteVisitDialog : ConfirmRouteVisitDialog
    {
        public static RejectRouteVisitDialog NewInstance(RouteVisitEntity routeVisit, IController owner)
        {
            var rejectRouteVisitDialog = new RejectRouteVisitDialog();

            rejectRouteVisitDialog.SetStyle(StyleNoTitle, Resource.Style.PalletsDialog);
            rejectRouteVisitDialog.Cancelable = false;
            // The service holds the visit, the shared LocationManager instance, the owner, and the
            // Reject reason category used for this dialog.
            rejectRouteVisitDialog.RouteVisitConfirmationService = new RouteVisitConfirmationService(routeVisit, LocationManager.Instance, owner, ReasonCategoryEnum.Reject);

            return rejectRouteVisitDialog;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = base.OnCreateView(inflater, container, savedInstanceState);

            // For example, a visit at position 3 gives "#3 " followed by its customer site name.
            string routeVisitRef = $"#{RouteVisitConfirmationService.RouteVisit.Position} {RouteVisitConfirmationService.RouteVisit.CustomerSiteName}";
            TextView txtViewMessage = view.FindViewById<TextView>(Resource.Id.Dialog_TextView_Message);
            txtViewMessage.Text = string.Format(strings.RejectRouteVisitHeaderMessage, routeVisitRef);

            view.FindViewById<Button>(Resource.Id.Dialog_Button_Confirm).Visibility = ViewStates.Gone;
            Button btnReject = view.FindViewById<Button>(Resource.Id.Dialog_Button_Reject);
            btnReject.Visibility = ViewStates.Visible;
            btnReject.Click += async(s,e)=>
            {
                try
                {
                    // A failed check throws ValidationException, whose message is shown in a
                    // custom error dialog. Any other exception is broadcast as a
                    // NotificationMessage tagged OnCreateView, and a general error dialog is
                    // shown.
                    RouteVisitConfirmationService.RejectValidation();

                    bool confirmed = await Context.ShowConfirmDialog(strings.RejectRouteVisitConfirmation);
                    // If the user declines, nothing is rejected and the dialog stays open.
                    if (confirmed)
                    {
                        RouteVisitConfirmationService.RejectRouteVisit();
                        TaskCompletionSource?.SetResult(true);
                        this.Dismiss();
                    }
                }
                catch (ValidationException ex)
                {
                    await Context.ShowCustomErrorDialog(ex.Message, FragmentManager);
                }
                catch (Exception ex)
                {
                    ApplicationManager.Instance.Broadcast(new NotificationMessage(ex, nameof(OnCreateView)));
                    await Context.ShowErrorDialog(strings.GeneralError);
                }
            };

            // The confirmation type is set before the first tab is displayed, matching what
            // OnTabChanged sets for tab 0.
            LiftEventsConfirmationFragment.SetConfirmationType(LiftEventConfirmationType.RouteVisitIn);

            return view;
        }

        /// <summary>
        /// Tabs are matched against tabComponent.Tabs: index 0 shows lifts in RouteVisitIn mode,
        /// index 1 shows photos, and any other tab is ignored.
        /// </summary>
        protected override void OnTabChanged(object sender, TabItem e)
        {
            if (e == tabComponent.Tabs[0])
            {
                LiftEventsConfirmationFragment.SetConfirmationType(LiftEventConfirmationType.RouteVisitIn);
                SetFragment(LiftEventsConfirmationFragment);
                return;
            }

            if (e == tabComponent.Tabs[1])
            {
                SetFragment(PhotosConfirmationFragment);
                return;
            }
        }


        /// <summary>
        /// The counts in the titles are read once, when this method runs, and the lifts tab starts
        /// selected.
        /// </summary>
        protected override List<TabItem> GetAvailableTabs()
        {
            return new List<TabItem>()
            {
                new TabItem(){ Title = string.Format(strings.LiftsTab, RouteVisitConfirmationService.GetAllLifts().Count), IsSelected = true},
                new TabItem(){ Title = string.Format(strings.PhotosTab, PhotosConfirmationFragment.PhotosCount) }
            };
        }

    }
}
