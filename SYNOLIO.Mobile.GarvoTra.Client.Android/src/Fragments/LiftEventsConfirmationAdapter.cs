/*
 * Lists lift events for confirmation and binds each into a row whose visible columns depend on the
 * chosen confirmation type. The adapter asks the route visit confirmation service for one of four
 * lift sets and keeps them in its own list. Rows are drawn only after SetConfirmationType has
 * filled that list, so the constructor calls it with matched lifts. A tap on a row's edit control
 * is raised as OnEditClick with the row's position, which the owner uses to index back into the
 * adapter.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Util;
using SYNOLIO.Mobile.GarvoTra.Client.Services;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Entity;
using Debug = System.Diagnostics.Debug;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Fragments
{
    using View = global::Android.Views.View;
    public class LiftEventsConfirmationAdapter : BaseAdapter<LiftEventEntity>
    {
        /// <summary>
        /// Raised with the zero-based position of the row whose edit control was tapped.
        /// </summary>
        public event EventHandler<int> OnEditClick;

        private readonly Context context;
        /// <summary>
        /// Refilled in place by SetConfirmationType; GetItems hands out this same list, so changes
        /// made through it show after the next redraw.
        /// </summary>
        private readonly List<LiftEventEntity> items = new List<LiftEventEntity>();
        private LiftEventConfirmationType liftEventConfirmationType;
        private IRouteVisitConfirmationService routeVisitConfirmationService;

        public LiftEventsConfirmationAdapter(Context context, IRouteVisitConfirmationService routeVisitConfirmationService)
        {
            this.context = context;
            this.routeVisitConfirmationService = routeVisitConfirmationService;
            this.SetConfirmationType(LiftEventConfirmationType.MatchedLifts);
        }

        public override LiftEventEntity this[int position] => this.items[position];

        public override int Count => this.items.Count;

        public override long GetItemId(int position)
        {
            // The position doubles as the id, so ids shift whenever the list is refilled.
            return position;
        }

        public List<LiftEventEntity> GetItems() => this.items;

        public void SetConfirmationType(LiftEventConfirmationType confirmationType)
        {
            this.liftEventConfirmationType = confirmationType;

            // Cleared first, so a type matching none of the four branches leaves an empty list
            // rather than the previous set.
            this.items.Clear();
            if (confirmationType == LiftEventConfirmationType.MatchedLifts)
            {
                this.items.AddRange(this.routeVisitConfirmationService.GetMatchedLifts());
            }
            else if (confirmationType == LiftEventConfirmationType.UnmatchedLifts)
            {
                this.items.AddRange(this.routeVisitConfirmationService.GetUnmatchLifts());
            }
            else if (confirmationType == LiftEventConfirmationType.ExtraLifts)
            {
                this.items.AddRange(this.routeVisitConfirmationService.GetExtraLifts());
            }
            else if (confirmationType == LiftEventConfirmationType.AllLifts)
            {
                this.items.AddRange(this.routeVisitConfirmationService.GetAllLifts());
            }

            base.NotifyDataSetChanged();
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = convertView;

            try
            {
                if (view == null)
                {
                    // A recycled convertView is reused; only a fresh row is inflated, without
                    // attaching it to a parent.
                    view = LayoutInflater.From(this.context).Inflate(Resource.Layout.list_item_lift_event_confirmation_tablet, null,
                        false);
                }

                var tvContainerType = view.FindViewById<TextView>(Resource.Id.tvContainerType);
                // Every row shows the same container type, taken from the route visit rather than
                // from the lift event.
                tvContainerType.Text = this.routeVisitConfirmationService.RouteVisit.ContainerTypeDescription;

                var tvSequence = view.FindViewById<TextView>(Resource.Id.tvSequence);
                // Shown one-based: position 0 displays "1".
                tvSequence.Text = (position + 1).ToString();

                var tvMatchHeader = view.FindViewById<TextView>(Resource.Id.tvMatchHeader);
                // Column visibility follows the current type, like the fragment's headers: this
                // header for matched lifts, the reject reason for unmatched or all lifts, the
                // second reason column for extra lifts, and the edit control for every type except
                // matched.
                tvMatchHeader.Visibility = (this.liftEventConfirmationType == LiftEventConfirmationType.MatchedLifts)
                    .ToVisibility();

                var tvReason = view.FindViewById<TextView>(Resource.Id.tvRejectReason);
                tvReason.Visibility = (this.liftEventConfirmationType == LiftEventConfirmationType.UnmatchedLifts ||
                                      this.liftEventConfirmationType == LiftEventConfirmationType.AllLifts)
                    .ToVisibility();
                tvReason.Text = this[position].RejectedReasonDescription;

                var tvMatchReason = view.FindViewById<TextView>(Resource.Id.tvReason);
                tvMatchReason.Visibility = (this.liftEventConfirmationType == LiftEventConfirmationType.ExtraLifts)
                    .ToVisibility();
                tvMatchReason.Text = this[position].RejectedReasonDescription;

                var ivEdit = view.FindViewById<TextView>(Resource.Id.ivEdit);
                ivEdit.Visibility = (this.liftEventConfirmationType != LiftEventConfirmationType.MatchedLifts)
                    .ToVisibility();

                // Rewritten on each bind so a recycled row reports its current position, not the
                // one it was first built for.
                ivEdit.Tag = position;
                // Removing before adding keeps one handler per view; recycled views keep earlier
                // subscriptions, and without the removal one tap would raise OnEditClick several
                // times.
                ivEdit.Click -= this.OnEditIconClick;
                ivEdit.Click += this.OnEditIconClick;
            }
            catch (Exception ex)
            {
                // A failure while binding is only written to debug output, and the view is
                // returned as far as it got bound.
                Debug.WriteLine(ex.StackTrace);
                Debug.WriteLine(ex.Message);
                Debug.WriteLine(ex.InnerException?.StackTrace);
                Debug.WriteLine(ex.InnerException?.Message);
            }

            return view;
        }

        private void OnEditIconClick(object sender, EventArgs e)
        {
            // Reads back the position stored in the tag during GetView.
            this.OnEditClick?.Invoke(sender, (int)((TextView)sender).Tag);
        }
    }
}
