/*
 * Edits a miscellaneous timed event. A free-text description box and a reasons spinner write
 * directly into the MiscTimeSinkEntity held in the base class's TimedEvent, and either edit sets a
 * changed flag. The flag decides what the up button does: with unsaved edits, a dialog offers to
 * save or discard; otherwise Cancel is called at once. SetMiscTimeSink supplies the entity and
 * SetMiscTimeSinkReasons fills the spinner. Both edit handlers cast TimedEvent to
 * MiscTimeSinkEntity, so the entity should be set before the user edits.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;

using SYNOLIO.Mobile.GarvoTra.Client.View;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client.Android;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android
{
    public class MiscellaneousEventView : TimedEventsViewBase, IMiscTimeSinkView
    {
        /// <summary>
        /// Set to true by any description or reason edit, and read only when the up button is
        /// pressed.
        /// </summary>
        private bool hasChanged;
        /// <summary>
        /// Holds the reasons in spinner order, so a selected entry's description can be mapped back
        /// to its ReasonId.
        /// </summary>
        private IList<ReasonEntity> reasons;

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.EditTimedEventViewMenu, menu);

            return base.OnCreateOptionsMenu(menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Resource.Id.dismiss_keyboard_button:
                    {
                        HideKeyboard();
                    }
                    break;
                case global::Android.Resource.Id.Home:
                    // With unsaved changes, the dialog's Save button runs SaveTimedEvent and its
                    // Discard button runs Cancel. Without changes, Cancel runs immediately.
                    if (hasChanged)
                    {
                        AlertDialog.Builder dialogBuilder = new AlertDialog.Builder(this);
                        dialogBuilder.SetTitle(Resources.GetString(Resource.String.AlertDialogTimedEventUnsavedTitle));
                        dialogBuilder.SetMessage(Resources.GetString(Resource.String.AlertDialogTimedEventUnsavedMessage));
                        dialogBuilder.SetPositiveButton(Resources.GetString(Resource.String.AlertDialogSaveButton), (sender, e) => SaveTimedEvent());
                        dialogBuilder.SetNegativeButton(Resources.GetString(Resource.String.AlertDialogDiscardButton), (sender, e) =>
                        {
                            if (Cancel != null)
                            {
                                Cancel();
                            }
                        });
                        dialogBuilder.Create();
                        dialogBuilder.Show();
                    }
                    else
                    {
                        if (Cancel != null) { Cancel(); }
                    }
                    break;
                case Resource.Id.timed_event_save_button:
                    {
                        // Saving proceeds only when a Save callback is assigned; the save itself
                        // goes through SaveTimedEvent.
                        if (Save != null)
                        {
                            SaveTimedEvent();
                        }
                    }
                    break;
                // Unhandled items go straight to the base class; handled items also reach it after
                // the switch.
                default:
                    return base.OnOptionsItemSelected(item);
            }

            return base.OnOptionsItemSelected(item);
        }

        public void SetMiscTimeSink(MiscTimeSinkEntity timeSink)
        {
            // A null entity is ignored, and any earlier TimedEvent stays in place.
            if (timeSink == null)
            {
                return;
            }

            base.TimedEvent = timeSink;
        }

        public void SetMiscTimeSinkReasons(IList<ReasonEntity> reasons)
        {
            this.reasons = reasons;

            // A null list is replaced with an empty one, so Select and Count below need no null
            // checks.
            if (this.reasons == null)
            {
                this.reasons = new List<ReasonEntity>();
            }

            RunOnUiThread(() =>
            {
                Spinner spinner = FindViewById<Spinner>(Resource.Id.timed_event_description_spinner);

                // Spinner entries are the reason descriptions in list order.
                List<string> reasonsString = this.reasons.Select(r => r.Description).ToList();

                var adapter = new ArrayAdapter(this, global::Android.Resource.Layout.SimpleSpinnerItem, reasonsString);
                adapter.SetDropDownViewResource(global::Android.Resource.Layout.SimpleSpinnerDropDownItem);

                spinner.Adapter = adapter;
                spinner.SetSelection(0);

                LinearLayout linearlayout = FindViewById<LinearLayout>(Resource.Id.timed_event_reasons_list);
                if (linearlayout != null)
                {
                    //Display the spinner if we have reasons and make it enabled if we have more then 1 reason
                    if (this.reasons != null && this.reasons.Count > 0)
                    {
                        linearlayout.Visibility = ViewStates.Visible;

                        // A single reason leaves nothing to choose, so the spinner is shown but
                        // disabled. For example, 1 reason gives a visible, disabled spinner, 3
                        // reasons give a visible, enabled one, and 0 reasons hide the row.
                        if (this.reasons.Count == 1)
                        {
                            spinner.Enabled = false;
                        }
                        else
                        {
                            spinner.Enabled = true;
                        }
                    }
                    else
                    {
                        linearlayout.Visibility = ViewStates.Gone;
                    }
                }
            });
        }


        protected override void OnCreateActivity(global::Android.OS.Bundle bundle)
        {
            base.OnCreateActivity(bundle);

            SupportActionBar.SetDisplayHomeAsUpEnabled(true);

            SetContentView(Resource.Layout.ViewMiscellaneousTimedEvent);

            Title = Resources.GetString(Resource.String.MiscellaneousEvent);

            EditText timedEventText = FindViewById<EditText>(Resource.Id.timed_event_description_box);
            // Each text change marks the event as changed and copies the full text into
            // Description. This relies on TimedEvent already holding a MiscTimeSinkEntity.
            timedEventText.TextChanged += (s, e) =>
                {
                    hasChanged = true;
                    (TimedEvent as MiscTimeSinkEntity).Description = e.Text.ToString();
                };

            Spinner reasonSpinner = FindViewById<Spinner>(Resource.Id.timed_event_description_spinner);
            reasonSpinner.ItemSelected += (s, e) =>
                {
                    if (e.Position >= 0 && TimedEvent != null)
                    {
                        // The reason is found by its description, so when descriptions are
                        // duplicated, the first matching ReasonId is used.
                        string reasonDescription = e.Parent.GetItemAtPosition(e.Position).ToString();
                        if (reasons != null && reasons.Count > 0)
                        {
                            hasChanged = true;
                            (TimedEvent as MiscTimeSinkEntity).ReasonId = reasons.First(r => r.Description == reasonDescription).ReasonId;
                        }
                    }
                };

            LinearLayout linearlayout = FindViewById<LinearLayout>(Resource.Id.timed_event_reasons_list);
            if (linearlayout != null)
            {
                // Applies the same visibility rule as SetMiscTimeSinkReasons, using whatever
                // reasons are held when the activity is created.
                if (reasons != null && reasons.Count > 0)
                {
                    linearlayout.Visibility = ViewStates.Visible;

                    reasonSpinner.Enabled = !reasons.Count.Equals(1);
                }
                else
                {
                    linearlayout.Visibility = ViewStates.Gone;
                }
            }

            // Runs last, once the layout and the handlers are in place.
            SetCommonUI();
        }
    }
}
