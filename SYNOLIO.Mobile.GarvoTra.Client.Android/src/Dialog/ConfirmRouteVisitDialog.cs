/*
 * Shows a non-cancelable dialog in which the user reviews a route visit's lifts and photos before
 * confirming it, and reports the outcome through a task. The factory gives the dialog a
 * confirmation service for the visit. The content view creates one lift-events fragment and one
 * photos fragment over that same service and swaps them into a container as tabs change. Confirm
 * runs the service's validation, asks a yes/no question, saves and completes the task with true,
 * while Cancel completes it with false. ShowDialog must be used to obtain the task, because the
 * task is created only there.
 */
using Android.Views;
using AndroidX.Fragment.App;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Fragments;
using SYNOLIO.Mobile.Client.Controller;
using SYNOLIO.Mobile.GarvoTra.Client.Services;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.Client.Android.Widgets;
using SYNOLIO.Mobile.Entity;
using GarvoTra.Client.Android;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using ApplicationManager = SYNOLIO.Mobile.Client.ApplicationManager;
using MobileResources = SYNOLIO.Mobile.GarvoTra.Client.Resources;
using View = Android.Views.View;
using LocationManager = SYNOLIO.Mobile.Client.LocationManager;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Dialog
{
    using View = global::Android.Views.View;
    using FragmentManager = global::AndroidX.Fragment.App.FragmentManager;
    using Fragment = global::AndroidX.Fragment.App.Fragment;
    public class ConfirmRouteVisitDialog : MobileDialogFragment
    {
        /// <summary>
        /// Held across validation, the yes/no prompt and the save so that only one confirm pass
        /// runs at a time; it is released in the finally block whether the pass succeeds, throws or
        /// is declined.
        /// </summary>
        private readonly SemaphoreSlim dialogLockSemaphore = new SemaphoreSlim(1, 1); // semaphore to allow single thread
        private Fragment currentFragment;
        protected TabComponent tabComponent;
        /// <summary>
        /// Set on the UI thread before the first await, so a second tap while a pass is still
        /// awaiting is ignored instead of queueing on the semaphore.
        /// </summary>
        private bool _isProcessing = false; // Flag to track processing state

        /// <summary>
        /// Null until ShowDialog runs; the buttons use null-conditional access, so they leave it
        /// alone when the dialog was shown another way.
        /// </summary>
        protected TaskCompletionSource<bool> TaskCompletionSource { get; private set; }

        protected IRouteVisitConfirmationService RouteVisitConfirmationService { get; set; }

        protected LiftEventsConfirmationFragment LiftEventsConfirmationFragment { get; private set; }
        protected PhotosConfirmationFragment PhotosConfirmationFragment { get; private set; }

        /// <summary>
        /// The service built here is the single source for lift lists, validation and saving that
        /// both child fragments and the confirm button use; the DUMP reason category is always
        /// passed.
        /// </summary>
        public static ConfirmRouteVisitDialog NewInstance(RouteVisitEntity routeVisit,
            IController owner)
        {
            var dialog = new ConfirmRouteVisitDialog();
            dialog.SetStyle(
                (int)global::Android.App.DialogFragmentStyle.NoTitle,
                Resource.Style.DialogTheme);
            dialog.Cancelable = false;
            dialog.RouteVisitConfirmationService = new RouteVisitConfirmationService(routeVisit,
                LocationManager.Instance, owner, ReasonCategoryEnum.DUMP);

            return dialog;
        }

        public override View OnCreateContentView(LayoutInflater inflater, ViewGroup container,
            global::Android.OS.Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.dialog_confirm_route_visit, null);
            Dialog.SetCanceledOnTouchOutside(false);
            Dialog.Window.SetBackgroundDrawableResource(Resource.Drawable.dialogBorder);

            // Example: position 3, site North Yard and planned quantity 12 give "#3 North Yard -
            // 12", which is then placed into the localized summary format.
            var summaryText = $"#{RouteVisitConfirmationService.RouteVisit.Position} {RouteVisitConfirmationService.RouteVisit.CustomerSiteName} - {RouteVisitConfirmationService.RouteVisit.PlannedQuantity}";
            view.FindViewById<global::Android.Widget.TextView>(Resource.Id.routeVisitConfirmationText).Text =
                string.Format(MobileResources.strings.RouteVisitConfirmationSummary, summaryText);

            // Both child fragments receive the same service instance that the dialog later
            // validates and saves through.
            LiftEventsConfirmationFragment = new LiftEventsConfirmationFragment(Context, RouteVisitConfirmationService);
            PhotosConfirmationFragment = new PhotosConfirmationFragment(Context, RouteVisitConfirmationService);
            // Keeps the count in the Photos tab title current; the handler is detached in
            // OnDestroyView.
            PhotosConfirmationFragment.PhotosCountChanged += PhotosConfirmationFragment_PhotosCountChanged;

            tabComponent = view.FindViewById<TabComponent>(Resource.Id.tabComponent);
            // Must run after the photos fragment exists, because the last tab title reads its
            // photo count.
            tabComponent.Tabs = GetAvailableTabs();
            // Matches the first tab, which GetAvailableTabs marks as selected.
            LiftEventsConfirmationFragment.SetConfirmationType(LiftEventConfirmationType.Matched);
            SetFragment(LiftEventsConfirmationFragment);

            tabComponent.TabChanged += OnTabChanged;

            view.FindViewById<global::Android.Widget.Button>(Resource.Id.cancelButton).Click += (s, e) =>
            {
                TaskCompletionSource?.TrySetResult(false);
                Dismiss();
            };

            view.FindViewById<global::Android.Widget.Button>(Resource.Id.confirmButton).Click += async (s, e) =>
            {
                if (!_isProcessing)
                {
                    _isProcessing = true;

                    await dialogLockSemaphore.WaitAsync();

                    try
                    {
                        // Throws ValidationException when the visit can't be confirmed; its
                        // message is shown and the dialog stays open.
                        RouteVisitConfirmationService.ConfirmValidation();

                        var userConfirmation = await Context.ShowConfirmDialog(MobileResources.strings.ConfirmMatchedLifts);

                        // If the user declines, nothing is saved, the task stays pending and the
                        // dialog stays open.
                        if (userConfirmation)
                        {
                            RouteVisitConfirmationService.SaveChanges();

                            // Reached only after SaveChanges returns; a save that throws goes to
                            // the general error path and leaves the task pending.
                            TaskCompletionSource?.SetResult(true);

                            Dismiss();
                        }
                    }
                    catch (ValidationException ex)
                    {
                        await Context.ShowCustomErrorDialog(ex.Message, this.FragmentManager);
                        return;
                    }
                    catch (Exception ex)
                    {
                        // Unexpected errors are broadcast as a notification and the user sees a
                        // generic error, with the dialog left open for another try.
                        ApplicationManager.Instance.Broadcast(new NotificationMessage(ex));
                        await Context.ShowCustomErrorDialog(MobileResources.strings.GeneralError, this.FragmentManager);
                        return; 
                    }
                    finally
                    {
                        // Also runs on the early returns above, so the semaphore and the flag are
                        // reset on every path.
                        dialogLockSemaphore.Release();
                        _isProcessing = false;
                    }
                }
            };

            view.FindViewById<global::Android.Widget.Button>(Resource.Id.btnNeedHelp).Visibility = ViewStates.Gone;
            // Calls TakePhoto on the photos fragment whatever tab is currently showing.
            view.FindViewById<global::Android.Widget.Button>(Resource.Id.fillMatches).Click += (s, e) =>
            {
                PhotosConfirmationFragment?.TakePhoto();
            };

            return view;
        }

        /// <summary>
        /// Compares the tab by reference against the order built in GetAvailableTabs. The first
        /// three tabs reuse the one lift-events fragment with Matched, Unmatched or Extra
        /// filtering, and the fourth shows the photos fragment. Any other tab is ignored.
        /// </summary>
        protected virtual void OnTabChanged(object sender, TabItem e)
        {
            if (e == tabComponent.Tabs[0])
            {
                LiftEventsConfirmationFragment.SetConfirmationType(LiftEventConfirmationType.Matched);
                SetFragment(LiftEventsConfirmationFragment);
            }
            else if (e == tabComponent.Tabs[1]) 
            {
                LiftEventsConfirmationFragment.SetConfirmationType(LiftEventConfirmationType.Unmatched);
                SetFragment(LiftEventsConfirmationFragment);
            }
            else if (e == tabComponent.Tabs[2])
            {
                LiftEventsConfirmationFragment.SetConfirmationType(LiftEventConfirmationType.Extra);
                SetFragment(LiftEventsConfirmationFragment);
            }
            else if (e == tabComponent.Tabs[3])
            {
                SetFragment(PhotosConfirmationFragment);
            }
        }

        /// <summary>
        /// Each title carries a current count, for example 5 matched lifts fill the MatchedTab
        /// format with 5. OnTabChanged depends on this order, and the photo-count handler depends
        /// on Photos being the last tab.
        /// </summary>
        protected virtual List<TabItem> GetAvailableTabs()
        {
            var result = new List<TabItem>
            {
                new TabItem
                {
                    Title = string.Format(MobileResources.strings.MatchedTab, this.RouteVisitConfirmationService.GetMatchedLifts().Count),
                    IsSelected = true
                },
                new TabItem
                {
                    Title = string.Format(MobileResources.strings.UnmatchedTab, this.RouteVisitConfirmationService.GetUnmatchLifts().Count)
                },
                new TabItem
                {
                    Title=string.Format(MobileResources.strings.ExtraLiftsTab, this.RouteVisitConfirmationService.GetExtraLifts().Count)
                },
                 new TabItem
                {
                     Title = string.Format(MobileResources.strings.PhotosTab, PhotosConfirmationFragment.PhotosCount)
                }
            };

            return result;
        }

        protected void SetFragment(Fragment newFragment)
        {
            // Moving between the three lift tabs passes the same fragment, so no transaction runs
            // and only SetConfirmationType changes what is shown.
            if (currentFragment != newFragment)
            {
                currentFragment = newFragment;

                // Both fragments are committed under the same tag, so this lookup finds whatever
                // was placed in the container: the first call adds and later calls replace.
                if (ChildFragmentManager.FindFragmentByTag(nameof(LiftEventsConfirmationFragment)) != null)
                {
                    ChildFragmentManager.BeginTransaction()
                        .Replace(Resource.Id.fragmentContainer, newFragment, nameof(LiftEventsConfirmationFragment))
                        .Commit();
                }
                else
                {
                    ChildFragmentManager.BeginTransaction()
                        .Add(Resource.Id.fragmentContainer, newFragment, nameof(LiftEventsConfirmationFragment))
                        .Commit();
                }
            }
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();
            // Detaches the handlers attached in OnCreateContentView, so events no longer reach
            // this dialog after its view is gone.
            PhotosConfirmationFragment.PhotosCountChanged -= PhotosConfirmationFragment_PhotosCountChanged;
            tabComponent.TabChanged -= OnTabChanged;
        }

        private void PhotosConfirmationFragment_PhotosCountChanged(object sender, int e)
        {
            // Updates the last tab, which GetAvailableTabs builds as Photos; InitializeView
            // redraws the tabs so the new title appears.
            tabComponent.Tabs[tabComponent.Tabs.Count - 1].Title = string.Format(MobileResources.strings.PhotosTab, e);
            tabComponent.InitializeView();
        }

        /// <summary>
        /// Shows the dialog only on the first call; later calls return the same task without
        /// showing it again. The task ends with true after a confirmed save or false on Cancel.
        /// </summary>
        public Task<bool> ShowDialog(FragmentManager supportFragmentManager)
        {
            if (TaskCompletionSource == null)
            {
                TaskCompletionSource = new TaskCompletionSource<bool>();
                 Show(supportFragmentManager, nameof(ConfirmRouteVisitDialog));
            }

            return TaskCompletionSource.Task;
        }
    }
}
