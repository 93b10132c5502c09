/*
 * Android screen for pairing lift events with route visits by hand. SetLifts and SetVisits fill
 * two list views. Taps on those lists, on the last-completed-visit panel and on the match and
 * no-match buttons are turned into the Action callbacks set on this view. Selections made outside
 * the view come back through SetSelectedLift and SetSelectedVisit and are shown as checked rows or
 * a highlighted panel. A private Bundle records whether the last completed visit is the current
 * choice, and it is saved and restored when the activity is recreated. Public setters post their
 * work through RunOnUiThread, so they can be called from background code.
 */
using Android.Content;
using Android.OS;
using Android.Widget;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Dialog;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Hardware;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Util;
using SYNOLIO.Mobile.GarvoTra.Client.View;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Android;
using SYNOLIO.Mobile.Client.Android.Mvvm;
using SYNOLIO.Mobile.Client.View;
using SYNOLIO.Mobile.Entity;
using AndroidX.Lifecycle;
using SYNOLIO.Mobile.GarvoTra.Client.Services;
using AndroidX.AppCompat.App;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.Runtime;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Hardware
{
    public class LiftEventManualMatchView : MvvmActionBarActivity<LiftEventManualMatchController>, ILiftEventManualMatchView
    {
        /// <summary>
        /// Holds the list last passed to SetLifts. Lift-list clicks index into it by position, so
        /// its order must match the adapter's rows.
        /// </summary>
        private IList<LiftEventEntity> Lifts = new List<LiftEventEntity>();
        /// <summary>
        /// Replaced by each non-null SetVisits call. Visit-list clicks resolve their row through
        /// routeVisitAdapter rather than through this list.
        /// </summary>
        private IList<RouteVisitEntity> Visits = new List<RouteVisitEntity>();

        private LinearLayout lastMatchedVisitLayout;

        private const string StateKey = "LiftEventManualMatchView_State";
        /// <summary>
        /// Backing store for IsLastCompletedVisitSelected. It is written into the saved state under
        /// StateKey and read back in OnCreate, so the flag survives recreation such as a rotation.
        /// </summary>
        private Bundle stateBundle = new Bundle();

        public Action<LiftEventEntity> SelectedLiftChanged { get; set; }
        public Action<RouteVisitEntity> SelectedVisitChanged { get; set; }
        public Action AcceptMatch { get; set; }
        public Action Reject { get; set; }
        public Action Cancel { get; set; }

        private RouteVisitMatchListAdapter routeVisitAdapter;
        private TextView matchedHeader;
        private TextView totalHeader;
        private TextView containerHeader;

        /// <summary>
        /// Reads false until something writes the key, because Bundle.GetBoolean returns false for
        /// a missing key.
        /// </summary>
        public bool IsLastCompletedVisitSelected
        {
            get => stateBundle.GetBoolean(nameof(IsLastCompletedVisitSelected));
            set => stateBundle.PutBoolean(nameof(IsLastCompletedVisitSelected), value);
        }

        protected override void OnCreate(Bundle bundle)
        {
            try
            {
                base.OnCreate(bundle);
                // The bundle is null on a first launch, so the empty stateBundle is kept. On
                // recreation, the inner bundle saved by OnSaveInstanceState replaces it.
                if (bundle != null)
                {
                    stateBundle = bundle.GetBundle(StateKey);
                }

            }
            catch (Exception ex)
            {
                // A failure during creation is broadcast as a notification and shown as a long
                // error toast. The activity then finishes rather than staying open half built.
                this.Broadcast(new Broadcast.Notification.NotificationMessage(ex));
                ShowToast(global::SYNOLIO.Mobile.GarvoTra.Client.Resources.strings.LiftMatchingError, IToastDuration.Long, IToastType.Error);
                Finish();
            }
        }

        protected override void OnCreateActivity(Bundle bundle)
        {
            base.OnCreateActivity(bundle);
            SetContentView(Resource.Layout.LiftEventManualMatch);
            Title = Resources.GetString(Resource.String.ManualMatch_Title);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            

            lastMatchedVisitLayout = FindViewById<LinearLayout>(Resource.Id.lastMatchedVisitText);
            // Tapping the panel selects the route's last completed visit instead of a list row.
            lastMatchedVisitLayout.Click += (s, e) => SelectLastCompletedVisit();

            FindViewById<Button>(Resource.Id.btnMatch).Click +=(s, e) =>
            {
                AcceptMatch?.Invoke();
            };
            FindViewById<Button>(Resource.Id.btnNoMatch).Click += (s, e) =>
            {
                Reject?.Invoke();
            };

            FindViewById<ListView>(Resource.Id.availableLifts).ItemClick += (s, e) =>
            {
                // e.Position indexes Lifts. This lines up with the rows because SetLifts gives the
                // adapter that same list.
                SelectedLiftChanged?.Invoke(Lifts[e.Position]);
            };

            FindViewById<ListView>(Resource.Id.routeVisits).ItemClick += (s, e) =>
            {
                // Only when a listener is attached does a list tap clear the last-visit flag and
                // highlight and report the tapped visit. Without a listener the tap changes
                // nothing here.
                if (SelectedVisitChanged != null)
                {
                    IsLastCompletedVisitSelected = false;
                    lastMatchedVisitLayout.SetBackgroundResource(Resource.Drawable.cutom_btn_radius);
                    SelectedVisitChanged(routeVisitAdapter[e.Position]);
                }
            };

            matchedHeader = FindViewById<TextView>(Resource.Id.matched_header);
            totalHeader = FindViewById<TextView>(Resource.Id.total_header);
            containerHeader = FindViewById<TextView>(Resource.Id.containerType);

            // Back presses go to DoBack, so an attached Cancel handler can take over closing.
            OnBackPressedDispatcher.AddCallback(this, new BackPressedCallback(DoBack));
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            // The whole inner bundle is stored under one key, which OnCreate reads back.
            outState.PutBundle(StateKey, stateBundle);
            base.OnSaveInstanceState(outState);
        }

        private void DoBack()
        {
            // With no Cancel handler, back simply closes the activity.
            if (Cancel != null)
                Cancel();
            else
                Close();
        }

        public Task<bool> ShowDistributeWeightDialog(List<RouteVisitEntity> routeVisits, List<LiftEventEntity> liftEvents, RouteEntity route, ILocationManager locationManager, IDialogService dialogService)
        {
            // The returned task completes with whatever bool the distribution dialog's ShowDialog
            // yields. The dialog is hosted by this activity's fragment manager.
            return LiftDistributionDialog.NewInstance(routeVisits, liftEvents, route, ApplicationManager.Instance, locationManager, this, dialogService).ShowDialog(this.SupportFragmentManager);
        }

        public override bool OnOptionsItemSelected(global::Android.Views.IMenuItem item)
        {
            switch (item.ItemId)
            {
                case global::Android.Resource.Id.Home:
                    // The action bar Up arrow is treated as a back press, so it also reaches
                    // DoBack through the dispatcher callback.
                    OnBackPressed();
                    break;
            }
            InvalidateOptionsMenu();
            return base.OnOptionsItemSelected(item);
        }

        public void ShowCannotMatchAlert()
        {
            // Built and shown on the UI thread. The OK button has an empty handler and only
            // dismisses the alert.
            RunOnUiThread(() =>
            {
                // show alert.
                var alert = new global::Android.App.AlertDialog.Builder(this);
                alert.SetTitle(Resources.GetString(Resource.String.Error2));
                alert.SetMessage(Resources.GetString(Resource.String.Lift_Manual_NoMatch));

                // set positive button
                alert.SetPositiveButton(Resource.String.Ok, (o, e2) =>
                {
                });

                // create alert dialog
                global::Android.App.AlertDialog alertDialog = alert.Create();
                if (!alertDialog.IsShowing)
                {
                    // show the alert
                    alertDialog.Show();
                }
            });
        }

        public void SetLifts(IList<LiftEventEntity> lifts, bool forceMatchingByFirstReceived = false, bool liftDistributionEnabled = false)
        {
            RunOnUiThread(() =>
            {
                // A null list leaves the lift list and its selection as they were.
                if (lifts != null)
                {
                    Lifts.Clear();
                    Lifts = lifts;

                    var liftsView = FindViewById<ListView>(Resource.Id.availableLifts);
                    // With lift distribution on, several lifts can be checked at once and the
                    // matched, total and container headers are hidden. Otherwise the list allows a
                    // single choice and the headers are shown.
                    liftsView.ChoiceMode = liftDistributionEnabled ? ChoiceMode.Multiple : ChoiceMode.Single;
                    matchedHeader.Visibility = (!liftDistributionEnabled).ToVisibility();
                    containerHeader.Visibility = (!liftDistributionEnabled).ToVisibility();
                    totalHeader.Visibility = (!liftDistributionEnabled).ToVisibility();
                    var availableLiftsAdapter = liftsView.Adapter as AvailableLiftsListAdapter;
                    // The adapter is created on the first call and reused with new items after
                    // that.
                    if (availableLiftsAdapter == null)
                    {
                        availableLiftsAdapter = new AvailableLiftsListAdapter(this, Lifts);
                    }
                    else
                    {
                        availableLiftsAdapter.SetItems(Lifts);
                    }
                    liftsView.Adapter = availableLiftsAdapter;
                    availableLiftsAdapter.NotifyDataSetChanged();

                    // When matching is forced by first received, the first lift is selected,
                    // reported through SelectedLiftChanged, and the list is disabled so no other
                    // lift can be picked. An empty list skips this.
                    if (forceMatchingByFirstReceived && lifts.Count > 0)
                    {
                        liftsView.SetSelection(0);
                        SelectedLiftChanged?.Invoke(Lifts[0]);
                        liftsView.Enabled = false;
                    }
                }
            });
        }

        public void SetVisits(IList<RouteVisitEntity> visits, bool isProximityOrdered, bool liftDistributionEnabled)
        {
            RunOnUiThread(() =>
            {
                // The order caption is refreshed even when visits is null.
                SetVisitOrder(isProximityOrdered);

                if (visits != null)
                {
                    Visits.Clear();
                    Visits = visits;

                    var visitView = FindViewById<ListView>(Resource.Id.routeVisits);

                    // Kept in a field so that visit-list clicks can map a row position to its
                    // visit.
                    routeVisitAdapter = visitView.Adapter as RouteVisitMatchListAdapter;
                    if (routeVisitAdapter == null)
                    {
                        // liftDistributionEnabled only reaches the adapter when it is first
                        // created. Later calls pass only the items.
                        routeVisitAdapter = new RouteVisitMatchListAdapter(this, Visits, liftDistributionEnabled);
                    }
                    else
                    {
                        routeVisitAdapter.SetItems(Visits);
                    }

                    visitView.Adapter = routeVisitAdapter;
                    routeVisitAdapter.NotifyDataSetChanged();
                }

                var lastVisitLayout = FindViewById<LinearLayout>(Resource.Id.lastMatchedVisitText);
                // The panel is shown only when the route has a last completed visit. A null Route
                // also hides it.
                if (ViewModel.Route?.LastCompletedRouteVisit != null)
                {
                    lastVisitLayout.Visibility = global::Android.Views.ViewStates.Visible;

                    FindViewById<TextView>(Resource.Id.lastVisitSiteName).Text=
                        ViewModel.Route.LastCompletedRouteVisit.CustomerSiteName;

                    // The house number is prefixed when present, for example "12, Main Street".
                    // Otherwise the address is shown alone.
                    FindViewById<TextView>(Resource.Id.lastVisitAddress).Text=
                        string.IsNullOrEmpty(ViewModel.Route.LastCompletedRouteVisit.HouseNumber) 
                        ? ViewModel.Route.LastCompletedRouteVisit.Address 
                        : $"{ViewModel.Route.LastCompletedRouteVisit.HouseNumber}, {ViewModel.Route.LastCompletedRouteVisit.Address}";
                    
                    FindViewById<TextView>(Resource.Id.lastVisitContainerType).Text = 
                        ViewModel.Route.LastCompletedRouteVisit.ContainerTypeDescription;

                    FindViewById<TextView>(Resource.Id.lastVisitPlannedQuantity).Text = ViewModel.Route.LastCompletedRouteVisit.PlannedQuantity.ToString();
                    FindViewById<TextView>(Resource.Id.lastVisitMatchedQuantity).Text = ViewModel.Route.LastCompletedRouteVisit.MatchedLiftEvents.ToString();
                    FindViewById<TextView>(Resource.Id.lastVisitMatchedLabel).Visibility = global::Android.Views.ViewStates.Visible;
                    FindViewById<TextView>(Resource.Id.lastVisitMatchedQuantity).Visibility = global::Android.Views.ViewStates.Visible;
                }
                else
                {
                    lastVisitLayout.Visibility = global::Android.Views.ViewStates.Gone;
                }
            });
        }

        /// <summary>
        /// Count is read before any check, so lifts must not be null. Each lift's row is checked
        /// and scrolled to, so with several lifts the last one ends up in view.
        /// </summary>
        public void SetSelectedLift(List<LiftEventEntity> lifts)
        {
            if (lifts.Count > 0)
            {
                RunOnUiThread(() =>
                {
                    var liftsView = FindViewById<ListView>(Resource.Id.availableLifts);
                    var availableLiftsAdapter = liftsView.Adapter as AvailableLiftsListAdapter;
                    if (availableLiftsAdapter != null)
                    {
                        foreach (var lift in lifts)
                        {
                            var pos = availableLiftsAdapter.GetItemPosition(lift);
                            liftsView.SetItemChecked(pos, true);
                            liftsView.SmoothScrollToPosition(pos);
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Shows a selection made outside the view. If the visit has the same RouteVisitId as the
        /// route's last completed visit, the panel is highlighted, list checks are cleared and the
        /// method stops. Otherwise the matching list row is checked.
        /// </summary>
        public void SetSelectedVisit(RouteVisitEntity visit)
        {
            RunOnUiThread(() =>
            {
                // Check which to check, last match visit or the visit in the list.
                if(visit != null &&
                    (ViewModel.Route.LastCompletedRouteVisit != null && visit.RouteVisitId == ViewModel.Route.LastCompletedRouteVisit?.RouteVisitId)){
                    //Select the last completed visit.
                    lastMatchedVisitLayout.SetBackgroundResource(Resource.Drawable.cutom_btn_radius_selected);
                    FindViewById<ListView>(Resource.Id.routeVisits).ClearChoices();
                    // Asks the list to lay out again after its checked rows are cleared.
                    FindViewById<ListView>(Resource.Id.routeVisits).RequestLayout();
                    IsLastCompletedVisitSelected = true;
                    return;
                }


                // A null visit leaves both the panel and the list selection untouched.
                if(visit != null)
                {
                    IsLastCompletedVisitSelected = false;
                    lastMatchedVisitLayout.SetBackgroundResource(Resource.Drawable.cutom_btn_radius);
                    var visitView = FindViewById<ListView>(Resource.Id.routeVisits);
                    var availableVisitsAdapter = visitView.Adapter as RouteVisitMatchListAdapter;
                    if (availableVisitsAdapter != null)
                    {
                        // The adapter supplies the row position used for checking and scrolling.
                        var pos = availableVisitsAdapter.GetItemPosition(visit);
                        visitView.SetItemChecked(pos, true);
                        visitView.SmoothScrollToPosition(pos);
                    }
                }
            });
        }

        /// <summary>
        /// Sets the status label on the UI thread, so it can be called from background code.
        /// </summary>
        protected override void UpdateStatus(string message)
        {
            RunOnUiThread(() =>
            {
                var statusText = FindViewById<TextView>(Resource.Id.lblStatus);
                statusText.Text = message;
            });
        }

        /// <summary>
        /// The caption may be missing from the layout, which the null check allows. Its text tells
        /// the user whether visits are ordered by proximity or by lift date and time.
        /// </summary>
        private void SetVisitOrder(bool isProximityOrdered)
        {
            var tv = FindViewById<TextView>(Resource.Id.visit_order);
            if (tv != null)
            {
                if (isProximityOrdered)
                    tv.Text = Resources.GetString(Resource.String.ManualMatch_OrderByProximity);
                else
                    tv.Text = Resources.GetString(Resource.String.ManualMatch_OrderedByLiftDateTime);
            }
        }

        /// <summary>
        /// Applies the same visual change as SetSelectedVisit does for the last completed visit,
        /// and also reports that visit to the listener. It does nothing without a listener or
        /// without a last completed visit.
        /// </summary>
        private void SelectLastCompletedVisit()
        {
            if (SelectedVisitChanged != null)
            {
                if (ViewModel.Route?.LastCompletedRouteVisit != null)
                {
                    lastMatchedVisitLayout.SetBackgroundResource(Resource.Drawable.cutom_btn_radius_selected);

                    //De-select the ListView route visited if its checked.
                    FindViewById<ListView>(Resource.Id.routeVisits).ClearChoices();
                    FindViewById<ListView>(Resource.Id.routeVisits).RequestLayout();

                    IsLastCompletedVisitSelected = true;

                    SelectedVisitChanged(ViewModel.Route.LastCompletedRouteVisit);
                }
            }
        }
    }
}
