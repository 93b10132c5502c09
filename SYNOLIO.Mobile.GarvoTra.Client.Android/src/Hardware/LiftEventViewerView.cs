/*
 * Android screen that shows one lift event at a time, with its matched route visit, weights and
 * collection time. Action callbacks let the user step to the previous or next event, link, unlink,
 * or create a manual lift. SetLiftEvent and ShowManualLiftButton store their input in fields.
 * UpdateUI draws those fields and runs both after SetLiftEvent and after the options menu is
 * created, because the position title lives in a menu item that exists only from then on. The link
 * and unlink buttons each build a LiftEventItemMatchEntity and pass it to the handler together
 * with the current event.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using SYNOLIO.Mobile.GarvoTra.Client.HardwareIntegration;
using SYNOLIO.Mobile.GarvoTra.Client.View;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Android;
using SYNOLIO.Mobile.Entity;
using System;
using System.Linq;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Hardware
{
    public class LiftEventViewerView : MobileActionBarActivity, ILiftEventViewerView
    {
        private LiftEventEntity liftEvent;
        private RouteVisitEntity matchedRouteVisit;
        /// <summary>
        /// These two values are shown only in the position title of the options menu.
        /// </summary>
        private int liftPosition, totalCount ;
        private IMenu menu;
        private bool showManualLiftButton;
        /// <summary>
        /// Produces label and value pairs such as "Gross:1200 , Tare:300 , Net:900". The labels are
        /// resource strings.
        /// </summary>
        private const string WeightFormatString = "{0}:{1} , {2}:{3} , {4}:{5}";
        private const string DateAndTimeFormatString = "{0} {1}";
        /// <summary>
        /// Padded with spaces, so position 3 of 10 renders as " 3 / 10 ".
        /// </summary>
        private const string LiftCountString = " {0} / {1} ";

        private bool liftDistributionEnabled = false;

        public Action<LiftEventEntity, LiftEventItemMatchEntity> UnLinkLiftEvent { get; set; }
        public Action<LiftEventEntity, LiftEventItemMatchEntity> LinkLiftEvent { get; set; }
        public Action ShowPreviousLiftEvent{ get; set; }
        public Action ShowNextLiftEvent { get; set; }
        public Action CreateManualLiftEvent { get; set; }
         
        public void SetLiftEvent(LiftEventEntity liftEvent, RouteVisitEntity matchedRouteVisit, int liftPosition, int totalCount, bool liftDistributionEnabled)
        {
            this.liftEvent = liftEvent;
            this.matchedRouteVisit = matchedRouteVisit;
            this.liftPosition = liftPosition;
            this.totalCount = totalCount;
            this.liftDistributionEnabled = liftDistributionEnabled;
            // All fields are assigned before UpdateUI posts its drawing to the UI thread, where it
            // reads them.
            UpdateUI();
        }

        public void SetTitle(string title)
        {
            RunOnUiThread(() =>
            {
                Title = title;
            });
        }

        /// <summary>
        /// Only stores the flag. The menu item's visibility is applied in OnCreateOptionsMenu, so a
        /// call after the menu is built does not change the item here.
        /// </summary>
        public void ShowManualLiftButton(bool showButton)
        {
            showManualLiftButton = showButton;
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.lift_event_viewer, menu);
            this.menu = menu;

            var mi = menu.FindItem(Resource.Id.lifteventviewer_manuallink);
            mi?.SetVisible(showManualLiftButton);

            // Drawn again now that the menu exists, so the position title gets filled in.
            UpdateUI();

            return base.OnCreateOptionsMenu(menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case global::Android.Resource.Id.Home:
                    // Home closes the screen directly and reports the event as handled.
                    Close();
                    return true;
                case Resource.Id.lifteventviewer_previous:
                    if (ShowPreviousLiftEvent != null)
                    {
                        ShowPreviousLiftEvent();
                    }
                    break;
                case Resource.Id.lifteventviewer_next:
                    if (ShowNextLiftEvent != null)
                    {
                        ShowNextLiftEvent();
                    }
                    break;
                case Resource.Id.lifteventviewer_manuallink:
                    if (CreateManualLiftEvent != null)
                    {
                        CreateManualLiftEvent();
                    }
                    break;
                default:
                    return base.OnOptionsItemSelected(item);
            }
            // Handled items still fall through to the base class, which supplies the return value.
            return base.OnOptionsItemSelected(item);
        }

        protected override void OnCreateActivity(Bundle bundle)
        {
            base.OnCreateActivity(bundle);
            SetContentView(Resource.Layout.LiftEventViewer);

            Title = Resources.GetString(Resource.String.LiftEventViewer_Title);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            var buttonUnLink = FindViewById<ImageButton>(Resource.Id.button_unlink);
            var buttonLink = FindViewById<ImageButton>(Resource.Id.button_link);
            // The click handlers read liftEvent when clicked, so they always act on the event
            // currently shown.
            buttonUnLink.Click += OnUnLink;
            buttonLink.Click += OnLink;
        }

        private void UpdateUI()
        {
            RunOnUiThread(() =>
            {
                var eventInfoPanel = FindViewById<LinearLayout>(Resource.Id.eventPanel);
                if (eventInfoPanel != null)
                {
                    // With no event the whole panel is hidden, and its labels are not updated.
                    if (liftEvent == null)
                    {
                        eventInfoPanel.Visibility = ViewStates.Gone;
                    }
                    else
                    {
                        eventInfoPanel.Visibility = ViewStates.Visible;
                        var buttonUnLink = FindViewById<ImageButton>(Resource.Id.button_unlink);
                        var buttonLink = FindViewById<ImageButton>(Resource.Id.button_link);
                        var txtLocation = FindViewById<TextView>(Resource.Id.textview_location);
                        var txtContainerType = FindViewById<TextView>(Resource.Id.textview_containertype);
                        var txtVisitName = FindViewById<TextView>(Resource.Id.textview_visitname);
                        var txtDateTime = FindViewById<TextView>(Resource.Id.textview_datetime);
                        var txtTag = FindViewById<TextView>(Resource.Id.textview_tag);
                        var txtWeights = FindViewById<TextView>(Resource.Id.textview_weights);

                        //Make it local variable to avoid repeated calling
                        var grossStr = Resources.GetString(Resource.String.Gross);
                        var tareStr = Resources.GetString(Resource.String.Tare);
                        var netStr = Resources.GetString(Resource.String.Net);

                        // For a matched event the link button is hidden. The unlink button and the
                        // visit labels are set only when matchedRouteVisit is not null, and are
                        // otherwise left untouched.
                        if (liftEvent.IsMatched)
                        {
                            //Hide Link button
                            buttonLink.Visibility = ViewStates.Gone;

                            if (matchedRouteVisit != null)
                            {
                                buttonUnLink.Visibility = GetUnLinkButtonVisibility();
                                var address = matchedRouteVisit.Address ??  string.Empty;
                                // The house number is prefixed when present, for example "12, Main
                                // Street". A null address becomes empty text.
                                address = !string.IsNullOrEmpty(matchedRouteVisit.HouseNumber) ? $"{matchedRouteVisit.HouseNumber}, {address}" : address;
                                // Empty names are dropped before joining, so the result is
                                // "Customer - Site", a single name, or empty.
                                txtVisitName.Text = string.Join(" - ", new[] { matchedRouteVisit.CustomerName, matchedRouteVisit.CustomerSiteName }
                                    .Where(x => !string.IsNullOrEmpty(x)));
                                txtLocation.Text = address;
                                txtContainerType.Text = matchedRouteVisit.ContainerTypeDescription;
                            }
                        }
                        else
                        {
                            // Hide UnLink button
                            buttonUnLink.Visibility = ViewStates.Gone;

                            // Show Link Button
                            buttonLink.Visibility = ViewStates.Visible;

                            txtLocation.Text = Resources.GetString(Resource.String.LiftEventNotAssignedToVisit);
                            txtVisitName.Text = string.Empty;
                            txtContainerType.Text = string.Empty;
                        }

                        if (liftEvent.CollectionTimeStamp.HasValue)
                        {
                            // The timestamp is converted to local time, and the short date and
                            // short time are joined by a space.
                            txtDateTime.Text = string.Format(DateAndTimeFormatString, liftEvent.CollectionTimeStamp.Value.ToLocalTime().ToShortDateString(), liftEvent.CollectionTimeStamp.Value.ToLocalTime().ToShortTimeString());
                        }
                        else
                        {
                            txtDateTime.Text = string.Empty;
                        }

                        txtTag.Text = liftEvent.Tag;
                        txtWeights.Text = string.Format(WeightFormatString, grossStr, liftEvent.GrossWeight, tareStr, liftEvent.TareWeight, netStr, liftEvent.NetWeight);
                    }
                }

                // A failure while setting the menu title is written to the status label instead of
                // being thrown.
                try
                {
                    if (menu != null)
                    {
                        var mi = menu.FindItem(Resource.Id.lifteventviewer_position);
                        mi?.SetTitle(string.Format(LiftCountString, liftPosition, totalCount));
                    }
                }
                catch (Exception exception)
                {
                    UpdateStatus(exception.Message);
                }
            });
        }
        /// <summary>
        /// Unlink is offered only when the visit has no driver-queued timestamp and lift
        /// distribution is off. In that case automatic matches can be unlinked, manual matches only
        /// when the visit is actionable, and every other match type cannot. It reads
        /// matchedRouteVisit and liftEvent without null checks; UpdateUI calls it only when both
        /// are set.
        /// </summary>
        private ViewStates GetUnLinkButtonVisibility()
        {
            if (!matchedRouteVisit.QueuedByDriverTimestamp.HasValue && !liftDistributionEnabled)
            {
                switch (liftEvent.MatchType)
                {
                    case MatchTypeEnum.Automatic:
                        return ViewStates.Visible;
                    case MatchTypeEnum.Manual:
                        return matchedRouteVisit.IsActionable ? ViewStates.Visible : ViewStates.Gone;
                    case MatchTypeEnum.AllocationOnly:
                        return ViewStates.Gone;
                    default:
                        return ViewStates.Gone;
                }
            }
            return ViewStates.Gone;
        }
        private void OnUnLink(object sender, EventArgs e)
        {
            if (UnLinkLiftEvent != null && liftEvent != null)
            {
                // Unlinking needs the event's visit id. The item carries that id and the event's
                // tag.
                if (liftEvent.RouteVisitId.HasValue)
                {
                    var unlinkItem = new LiftEventItemMatchEntity
                    {
                        RouteVisitId = liftEvent.RouteVisitId.Value,
                        Tag = liftEvent.Tag
                    };

                    UnLinkLiftEvent(liftEvent, unlinkItem);
                }
            }                
        }

        private void OnLink(object sender, EventArgs e)
        {
            if (LinkLiftEvent != null && liftEvent != null)
            {
                //Make sure the lift is not matched, before creating the new Link
                if (!liftEvent.RouteVisitId.HasValue)
                {
                    // The entity is passed with default values, and filling it in is left to the
                    // LinkLiftEvent handler.
                    var link = new LiftEventItemMatchEntity();
                    LinkLiftEvent(liftEvent, link);
                }
            }
        }

        /// <summary>
        /// Writes the label without RunOnUiThread. Its caller in UpdateUI already runs on the UI
        /// thread.
        /// </summary>
        protected override void UpdateStatus(string message)
        {
            FindViewById<TextView>(Resource.Id.textview_announcement).Text = message;
        }
    }
}
