/*
 * Shows a non-cancelable dialog over a LiftDistributionViewModel built in NewInstance. It lists
 * route visit containers through RouteVisitContainersAdapter and shows the view model's total
 * weight. ShowDialog displays the dialog once and returns a task: true after the view model saves,
 * false on cancel or when OnResume finds no view model. OnResume also sizes the window and
 * subscribes to quantity changes, so the confirm button follows CanSave. Call NewInstance first
 * and then ShowDialog, because only ShowDialog creates the completion source that the buttons
 * complete.
 */
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Util;
using SYNOLIO.Mobile.GarvoTra.Client.ViewModels;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Android.Widgets;
using Microsoft.Maui.Devices;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.GarvoTra.Client.Services;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Dialog
{
    using View = global::Android.Views.View;
    public class LiftDistributionDialog : MobileDialogFragment
    {
        /// <summary>
        /// Set only by NewInstance and not saved to fragment state, so a fragment that Android
        /// re-creates has null here; OnResume and OnCreateContentView both check for that.
        /// </summary>
        LiftDistributionViewModel ViewModel;
        private TextView btnConfirm;
        /// <summary>
        /// Created by the first ShowDialog call and completed by confirm, by cancel, or by the
        /// missing-view-model path in OnResume.
        /// </summary>
        private TaskCompletionSource<bool> taskCompletionSource;
        public static LiftDistributionDialog NewInstance(List<RouteVisitEntity> routeVisits, List<LiftEventEntity> liftEventEntities, RouteEntity route, IApplicationManager applicationManager, ILocationManager locationManager, IBroadcaster broadcaster, IDialogService dialogService)
        {
            var dialog = new LiftDistributionDialog();
            dialog.SetStyle(StyleNoTitle, Resource.Style.PalletsDialog);
            dialog.Cancelable = false;
            dialog.ViewModel = new LiftDistributionViewModel(routeVisits, liftEventEntities, route, applicationManager, locationManager, broadcaster, dialogService);
            return dialog;
        }
        public override void OnResume()
        {
            // The preferred 700 by 374 size is converted to pixels. A dimension larger than the
            // main display becomes the display size minus 30 converted units. For example, on a
            // 600 px wide display the width becomes 600 minus ToPx(30).
            int width = (int)DisplayExtensions.ToPx(Context, 700);
            int height = (int)DisplayExtensions.ToPx(Context, 374);

            if (width > DeviceDisplay.MainDisplayInfo.Width)
                width = (int)DeviceDisplay.MainDisplayInfo.Width - (int)DisplayExtensions.ToPx(Context, 30);

            if (height > DeviceDisplay.MainDisplayInfo.Height)
                height = (int)DeviceDisplay.MainDisplayInfo.Height - (int)DisplayExtensions.ToPx(Context, 30);

            Dialog.Window.SetLayout(width, height);

            // With no view model nothing can be shown, so the dialog closes and reports false;
            // base.OnResume is still called because Android requires the super call on this path
            // too.
            if (ViewModel == null)
            {
                Dismiss();
                taskCompletionSource?.SetResult(false);
                base.OnResume();
                return;
            }

            // From here on, every container quantity change re-evaluates CanSave for the confirm
            // button.
            ViewModel.OnContainerQuantityChanged += OnContainerQuantityChanged;
            base.OnResume();
        }

        private void OnContainerQuantityChanged(object sender, EventArgs e) => btnConfirm.Enabled = ViewModel.CanSave;

        public override View OnCreateContentView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.fragment_lift_distribution, null, false);
            Dialog.SetCanceledOnTouchOutside(false);
            Dialog.Window.SetBackgroundDrawableResource(Resource.Drawable.dialog_content_background);
            // Without a view model only the bare layout is returned, and OnResume then dismisses
            // the dialog.
            if (ViewModel == null)
                return view;

            ListView listView = view.FindViewById<ListView>(Resource.Id.Dialog_List_RouteVisitsContainers);
            listView.Adapter = new RouteVisitContainersAdapter(Context, ViewModel);

            btnConfirm = view.FindViewById<TextView>(Resource.Id.Dialog_TextView_Confirm);
            btnConfirm.Click += async delegate
            {
                // The button is disabled before the save is awaited, so a second tap during the
                // save returns here instead of saving twice.
                if (!btnConfirm.Enabled)
                    return;
                btnConfirm.Enabled = false;
                await ViewModel.SaveChanges();
                // The result is set only after SaveChanges finishes, so an awaiting caller sees
                // true only once the changes are saved.
                taskCompletionSource.SetResult(true);
                Dismiss();
            };
            // Sets the initial enabled state; later changes arrive through
            // OnContainerQuantityChanged.
            btnConfirm.Enabled = ViewModel.CanSave;

            TextView liftWeightTextView = view.FindViewById<TextView>(Resource.Id.Dialog_TextView_LiftWeight);
            liftWeightTextView.Text = ViewModel.TotalWeight.ToString();

            TextView btnCancel = view.FindViewById<TextView>(Resource.Id.Dialog_TextView_Cancel);
            btnCancel.Click += delegate
            {
                // TrySetResult is used so a task that is already completed is left as it is,
                // without an exception.
                taskCompletionSource.TrySetResult(false);
                Dismiss();
            };
            return view;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return base.OnCreateView(inflater, container, savedInstanceState);
        }

        /// <summary>
        /// Only the first call creates the completion source and shows the fragment; later calls
        /// return the same task and do not show it again.
        /// </summary>
        public Task<bool> ShowDialog(AndroidX.Fragment.App.FragmentManager supportFragmentManager)
        {
            if (taskCompletionSource == null)
            {
                taskCompletionSource = new TaskCompletionSource<bool>();
                Show(supportFragmentManager, "ConfirmRouteVisitDialog");
            }
            return taskCompletionSource.Task;
        }
    }
}
