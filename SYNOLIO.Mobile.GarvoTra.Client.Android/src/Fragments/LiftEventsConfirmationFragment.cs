/*
 * Shows the lift events of one confirmation type in a list and lets the user assign reject reasons
 * to them. The fragment owns the adapter, forwards SetConfirmationType to it and keeps its own
 * header labels in step with the row columns. An edit tap arrives with the row position. The
 * fragment then loads reasons from the service, shows a selection dialog, writes the chosen reason
 * onto one lift or onto every listed lift, and redraws the rows.
 */
using System;
using System.Linq;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Dialog;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Util;
using SYNOLIO.Mobile.GarvoTra.Client.Services;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Entity;
using Debug = System.Diagnostics.Debug;
using strings = SYNOLIO.Mobile.GarvoTra.Client.Resources.strings;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Fragments
{
    using Fragment = global::AndroidX.Fragment.App.Fragment;
    using View = global::Android.Views.View;
    public class LiftEventsConfirmationFragment : Fragment
    {
        private readonly IRouteVisitConfirmationService routeVisitConfirmationService;
        private LiftEventsConfirmationAdapter liftEventsConfirmationAdapter;

        private TextView tvMatchHeader;
        private TextView tvRejectReason;
        private TextView tvReason;
        /// <summary>
        /// Kept here as well as in the adapter so SetHeader can apply it when the views are created
        /// after the type was set.
        /// </summary>
        private LiftEventConfirmationType liftEventConfirmationType;

        public LiftEventsConfirmationFragment(Context context, IRouteVisitConfirmationService routeVisitConfirmationService)
        {
            // Building the adapter here loads matched lifts at once, before any view exists.
            this.liftEventsConfirmationAdapter =
                new LiftEventsConfirmationAdapter(context, routeVisitConfirmationService);
            this.routeVisitConfirmationService = routeVisitConfirmationService;
        }

        /// <summary>
        /// May run before OnCreateView; the header labels are then still null, and SetHeader skips
        /// them until OnCreateView calls it again.
        /// </summary>
        public void SetConfirmationType(LiftEventConfirmationType confirmationType)
        {
            this.liftEventConfirmationType = confirmationType;
            this.liftEventsConfirmationAdapter.SetConfirmationType(confirmationType);
            this.SetHeader();
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            var view = inflater.Inflate(Resource.Layout.fragment_lift_events_confirmation, container, false);

            var listView = view.FindViewById<ListView>(Resource.Id.lvItems);
            listView.Adapter = this.liftEventsConfirmationAdapter;
            // Removed before adding so a repeated OnCreateView on the same fragment does not
            // subscribe twice.
            this.liftEventsConfirmationAdapter.OnEditClick -= this.OnEditIconClick;
            this.liftEventsConfirmationAdapter.OnEditClick += this.OnEditIconClick;

            this.tvMatchHeader = view.FindViewById<TextView>(Resource.Id.tvMatchHeader);
            this.tvRejectReason = view.FindViewById<TextView>(Resource.Id.tvRejectReason);
            this.tvReason = view.FindViewById<TextView>(Resource.Id.tvReason);

            this.SetHeader();
            return view;
        }

        public override void OnDestroyView()
        {
            // Pairs with the subscription in OnCreateView, so taps are not handled once the view
            // is destroyed.
            this.liftEventsConfirmationAdapter.OnEditClick -= this.OnEditIconClick;
            base.OnDestroyView();
        }

        private async void OnEditIconClick(object sender, int selectedIndex)
        {
            var liftEvent = this.liftEventsConfirmationAdapter[selectedIndex];

            // Uses the one-based row number, matching the sequence column: the row at index 2 is
            // titled with 3.
            var title = string.Format(strings.ReasonforRejection, selectedIndex + 1);
            var reasons = await this.routeVisitConfirmationService.GetRejectReasons();

            // With no reasons to choose from, only a toast is shown and no dialog opens.
            if (reasons == null || reasons.Count == 0)
            {
                Toast.MakeText(this.Context, strings.PleaseSetupRejectReasons, ToastLength.Long).Show();
                return;
            }

            var dialog = ReasonSelectionDialog.NewInstance(reasons.ToList(), title);
            // If the lift has no reason id, the condition holds for every reason and the first one
            // is preselected; otherwise the reason with the same id, or null when none matches.
            dialog.SelectedReason = reasons.FirstOrDefault(p =>
                (!liftEvent.RejectedReasonId.HasValue || p.ReasonId == liftEvent.RejectedReasonId.Value));

            var result = await dialog.ShowDialog(this.ChildFragmentManager);
            if (result)
            {
                // Writes the chosen reason onto every lift in the adapter's list, not only the
                // rows on screen.
                if (dialog.ApplyToAll)
                {
                    foreach (var item in this.liftEventsConfirmationAdapter.GetItems())
                    {
                        item.RejectedReasonId = dialog.SelectedReason.ReasonId;
                        item.RejectedReasonDescription = dialog.SelectedReason.Description;
                    }
                }
                else
                {
                    liftEvent.RejectedReasonId = dialog.SelectedReason.ReasonId;
                    liftEvent.RejectedReasonDescription = dialog.SelectedReason.Description;
                }

                // The entities were changed in place, so a redraw is enough to show the new
                // descriptions.
                this.liftEventsConfirmationAdapter.NotifyDataSetChanged();
            }
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
        }

        /// <summary>
        /// Mirrors the adapter's row columns: matched header for matched lifts, reason for extra
        /// lifts, reject reason for unmatched or all lifts. Each label is checked for null because
        /// this can run before the view is inflated.
        /// </summary>
        private void SetHeader()
        {
            if (this.tvMatchHeader != null)
            {
                this.tvMatchHeader.Visibility =
                    (this.liftEventConfirmationType == LiftEventConfirmationType.MatchedLifts).ToVisibility();
            }

            if (this.tvReason != null)
            {
                this.tvReason.Visibility =
                    (this.liftEventConfirmationType == LiftEventConfirmationType.ExtraLifts).ToVisibility();
            }

            if (this.tvRejectReason != null)
            {
                this.tvRejectReason.Visibility = (this.liftEventConfirmationType == LiftEventConfirmationType.UnmatchedLifts
                                                  || this.liftEventConfirmationType == LiftEventConfirmationType.AllLifts).ToVisibility();
            }
        }

    }
}
