/*
 * Shows a route job's disposals in a list and lets the driver start a disposal and move back or
 * forward through the job pages. When waste transfer is on, it also lets the driver record or
 * cancel driving to disposal. OnCreateView wires the views and click handlers. OnResume calls
 * Refresh, which sets up the two waste-transfer buttons, the subtitle, the list and then the
 * read-only state, in that order. All job data comes from the parent fragment's activity cast to
 * IRouteJobContext. The page subscribes OnModifyEBAIndicator to that context so the context can
 * switch which waste-transfer button is active, and OnDestroyView removes that subscription.
 */
using Android.Animation;
using Android.OS;
using Android.Views;
using Android.Widget;
using SYNOLIO.Mobile.Client.Android.Animation;
using SYNOLIO.Mobile.GarvoTra.Client.Android.RouteJob.Adapter;
using SYNOLIO.Mobile.GarvoTra.Client.RouteJob.View;
using SYNOLIO.Mobile.GarvoTra.Client.UnitOfMeasure;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Entity;
using System;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.RouteJob.Fragments
{
    public class DisposalPage : RouteJobDetailsPage
    {
        /// <summary>
        /// Duration in milliseconds of an empty animation whose end makes a waste-transfer button
        /// clickable again, so a second tap within 0.8 s of the first is ignored.
        /// </summary>
        private const int MinClickInterval = 800;

        private ImageView disposal { get; set; }
        private TextView subtitle { get; set; }

        private ImageView ebaDrivingToDisposal { get; set; }
        private ImageView ebaCancelDisposal { get; set; }

        private ListView list { get; set; }
        /// <summary>
        /// Reads back the adapter that OnCreateView assigns; it is null until the view exists, so
        /// RefreshList must not run before then.
        /// </summary>
        private DisposalAdapter adapter => list.Adapter as DisposalAdapter;

        /// <summary>
        /// Casts the parent fragment's activity on every access; it throws if there is no parent
        /// fragment or if the activity does not implement IRouteJobContext.
        /// </summary>
        public IRouteJobContext DataContext => (IRouteJobContext)ParentFragment.Activity;

        public DisposalPage()
        {
        }

        public override global::Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The base result is discarded because this page inflates its own disposal layout.
            base.OnCreateView(inflater, container, savedInstanceState);

            var view = inflater.Inflate(Resource.Layout.fragment_route_job_disposal, container, false);
            if (view != null)
            {
                subtitle = view.FindViewById<TextView>(Resource.Id.subtitle);
                disposal = view.FindViewById<ImageView>(Resource.Id.disposal);
                ebaDrivingToDisposal = view.FindViewById<ImageView>(Resource.Id.ebaDrivingToDisposal);
                ebaCancelDisposal = view.FindViewById<ImageView>(Resource.Id.ebaCancelDisposal);
                list = view.FindViewById<ListView>(Resource.Id.list);
                list.Adapter = new DisposalAdapter(ParentFragment.Activity);

                // Establish event handlers for necessary page components
                disposal.Click += (object s, EventArgs e) =>
                {
                    // The null-conditional invoke makes the tap do nothing when the context has no
                    // StartDisposal action set.
                    DataContext.StartDisposal?.Invoke();
                };

                // Establish event handlers for the buttons
                var btnBack = view.FindViewById<Button>(Resource.Id.btnBack);
                btnBack.Click += (object s, EventArgs e) =>
                {
                    if (IsBackValid())
                    {
                        Back();
                    }
                };

                var btnNext = view.FindViewById<Button>(Resource.Id.btnNext);
                btnNext.Click += (object s, EventArgs e) =>
                {
                    if (IsNextValid())
                    {
                        // The disposal is completed before advancing only when the job's status is
                        // the disposal-arrive event; in any other status Next just moves on.
                        if (DataContext.RouteJob.Status == (EventEntityTypeEnum)KnownEventEntityTypeEnum.EventDisposalArrive)
                        {
                            DataContext.CompleteDisposal();
                        }

                        Next();
                    }
                };

                // Sets the subtitle once at creation; Refresh sets it again on each resume.
                SetSubtitleVisibility();
            }

            return view;
        }

        private void OnModifyEBAIndicator(bool isTriggered)
        {
            // Exactly one button is usable: when the waste-transfer event is triggered only cancel
            // works, otherwise only driving-to-disposal works, and the usable one is tinted
            // orange.
            ebaDrivingToDisposal.Clickable = !isTriggered;
            ebaDrivingToDisposal.Enabled = !isTriggered;
            ebaCancelDisposal.Clickable = isTriggered;
            ebaCancelDisposal.Enabled = isTriggered;

            if (isTriggered)
            {
                ebaCancelDisposal.SetColorFilter(Resources.GetColor(Resource.Color.orange));
                ebaDrivingToDisposal.SetColorFilter(Resources.GetColor(Resource.Color.colorDisabledText));
            }
            else
            {
                ebaCancelDisposal.SetColorFilter(Resources.GetColor(Resource.Color.lightslategray));
                ebaDrivingToDisposal.SetColorFilter(Resources.GetColor(Resource.Color.orange));
            }
        }

        public override void OnResume()
        {
            base.OnResume();
            Refresh();
        }

        public override void OnDestroyView()
        {
            // A pattern match is used instead of DataContext so a detached page with no parent or
            // activity skips the unsubscribe instead of throwing. Unsubscribing stops the context
            // from calling back into a destroyed view.
            if (ParentFragment?.Activity is IRouteJobContext context)
            {
                context.ModifyEBAIndicatorAction -= OnModifyEBAIndicator;
            }

            base.OnDestroyView();
        }

        public override void Refresh()
        {
            // Refresh can be reached before the view is inflated or after the page is detached;
            // this guard skips all UI work in those cases.
            if (View != null && Activity != null && DataContext != null)
            {
                InitiateEBAButtons();
                SetSubtitleVisibility();
                RefreshList();
                // Runs after RefreshList so the button rules read the same disposal collection the
                // list now shows.
                SetReadOnlyMode();
            }
        }

        public override bool IsBackValid()
        {
            return true;
        }

        public override bool IsNextValid()
        {
            // Only a mandatory requirement can block Next: an editable job with zero disposals
            // shows an error toast and returns false. A null Disposals collection makes the
            // comparison null == 0, which is false, so Next is allowed.
            if (DataContext.RouteJob.DisposalRequirementLevel == RequirementLevelEnum.Mandatory)
            {
                if (DataContext.RouteJob.Disposals?.Count == 0
                    && !IsReadOnly())
                {
                    ShowToast(this.Resources.GetString(Resource.String.message_disposal_select_disposal), IToastDuration.Medium, IToastType.Error);
                    return false;
                }
            }

            return true;
        }

        public override bool IsReadOnly()
        {
            // Any one of three conditions makes the page read-only: the job has no start time, the
            // job is not actionable, or its route group is read-only.
            return !DataContext.RouteJob.StartTime.HasValue
                || !DataContext.RouteJob.IsActionable
                || DataContext.RouteJob.IsRouteGroupReadonly;
        }

        public override void DoPageNextSpecificOperations()
        {

        }

        public override void DoPageBackSpecificOperations()
        {

        }

        protected override void SetReadOnlyMode()
        {
            var isReadOnly = IsReadOnly();

            // The add-disposal button below also needs a valid disposal unit of measure. For
            // example, on an editable job with one disposal and AllowMultipleDisposals false, the
            // button is disabled.
            list.Enabled = !isReadOnly;
            // add to disposal button is only enabled if not read only and disposals on order are less than max disposals allowed
            disposal.Enabled = UnitOfMeasureHelper.IsDisposalUOMValid(ApplicationManager.Instance) && list.Enabled && (DataContext.RouteJob.Disposals.Count <= 0 || DataContext.RouteJob.AllowMultipleDisposals);
        }

        private void RefreshList()
        {
            // Hands the job's current disposals to the list's adapter, which is set in
            // OnCreateView.
            adapter.SetItems(DataContext.RouteJob.Disposals);
        }

        #region Waste Transfer

        private void InitiateEBAButtons()
        {
            // The waste-transfer buttons are shown only when the job has waste transfer enabled;
            // otherwise Gone hides them so they take no layout space.
            if (DataContext.RouteJob.IsWasteTransferEnabled)
            {
                ebaDrivingToDisposal.Visibility = ViewStates.Visible;
                ebaCancelDisposal.Visibility = ViewStates.Visible;

                ebaDrivingToDisposal.Click += delegate
                {
                    // Clickable acts as a debounce flag: a tap clears it, the 800 ms animation's
                    // end sets it again, and taps in between return here. Because
                    // OnModifyEBAIndicator clears Clickable on the inactive button, taps on that
                    // button also stop here.
                    if (ebaDrivingToDisposal.Clickable == false)
                        return;

                    ebaDrivingToDisposal.Clickable = false;
                    ebaDrivingToDisposal.Animate().SetStartDelay(0).SetDuration(DisposalPage.MinClickInterval).SetListener(new AnimatorListener
                    {
                        OnEnd = (Animator a) =>
                        {
                            ebaDrivingToDisposal.Clickable = true;
                        }
                    }).Start();
                    // The context is called right after the debounce starts, not when the
                    // animation ends.
                    DataContext.EBADrivingToDisposal();
                };

                ebaCancelDisposal.Click += delegate 
                {
                    if (ebaCancelDisposal.Clickable == false)
                        return;

                    ebaCancelDisposal.Clickable = false;
                    ebaCancelDisposal.Animate().SetStartDelay(0).SetDuration(DisposalPage.MinClickInterval).SetListener(new AnimatorListener
                    {
                        OnEnd = (Animator a) =>
                        {
                            ebaCancelDisposal.Clickable = true;
                        }
                    }).Start();
                    DataContext.EBACancelDisposal();
                };

                // Read-only jobs get both buttons disabled and tinted grey. Editable jobs take
                // their button state from whether the job's waste-transfer event is already
                // triggered.
                if (IsReadOnly())
                {
                    ebaDrivingToDisposal.Clickable = false;
                    ebaDrivingToDisposal.Enabled = false;
                    ebaCancelDisposal.Clickable = false;
                    ebaCancelDisposal.Enabled = false;
                    ebaCancelDisposal.SetColorFilter(Resources.GetColor(Resource.Color.lightslategray));
                    ebaDrivingToDisposal.SetColorFilter(Resources.GetColor(Resource.Color.lightslategray));
                }
                else
                {
                    OnModifyEBAIndicator(DataContext.RouteJob.IsWasteTransferEventTriggered);
                }

                // Important: Remove any existing delegates so we don't end up with a situation where we keep adding event handlers and eventually crash when we arrive after coming off any pages that stemmed from ArriveDisposalPage
                DataContext.ModifyEBAIndicatorAction -= OnModifyEBAIndicator;
                // Subscribing lets the context switch the active button later through
                // OnModifyEBAIndicator while the page is shown.
                DataContext.ModifyEBAIndicatorAction += OnModifyEBAIndicator;
            }
            else
            {
                ebaDrivingToDisposal.Visibility = ViewStates.Gone;
                ebaCancelDisposal.Visibility = ViewStates.Gone;
            }
        }

        #endregion

        private void SetSubtitleVisibility()
        {
            if (subtitle == null)
                return;

            // The subtitle is visible only when the disposal unit of measure is not valid, which
            // is the same condition that disables the add-disposal button.
            subtitle.Visibility = UnitOfMeasureHelper.IsDisposalUOMValid(ApplicationManager.Instance) ? ViewStates.Gone : ViewStates.Visible;
        }
    }
}
