/*
 * Edits a waiting-time event using TimedEventsViewBase, which holds the TimedEvent and supplies
 * saving, cancelling and the shared UI setup. The menu maps save, clear and keyboard items onto
 * those base members. The up button opens a dialog that saves on confirm or runs Cancel on
 * decline. SetWaitingTime hands the entity to the base class as its TimedEvent.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using SYNOLIO.Mobile.GarvoTra.Client.Resources;
using SYNOLIO.Mobile.GarvoTra.Client.View;
using SYNOLIO.Mobile.GarvoTra.Entity;
using System;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android
{
    public class WaitingTimeEventView : TimedEventsViewBase, IWaitingTimeView
    {
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Resource.Id.menu_save:
                    SaveTimedEvent();
                    break;

                case Resource.Id.menu_clear:
                    Cancel();
                    break;

                case Resource.Id.menu_show_keyboard:
                    HideKeyboard();
                    break;

                // Up does not leave directly. The dialog offers a save or a cancel, and either way
                // the base handler still runs after the break.
                case global::Android.Resource.Id.Home:
                    var alertDiag = new AlertDialog.Builder(this);
                    alertDiag.SetTitle(Resource.String.warning_title);
                    alertDiag.SetMessage(Resource.String.save_changes_message);
                    alertDiag.SetPositiveButton(SYNOLIO.Mobile.Client.Resources.strings.save_message, (senderAlert, args) =>
                    {
                        SaveTimedEvent();
                    });
                    alertDiag.SetNegativeButton(SYNOLIO.Mobile.Client.Resources.strings.CANCEL, (senderAlert, args) =>
                    {
                        Cancel?.Invoke();
                    });
                    alertDiag.Create();
                    alertDiag.Show();
                    break;
                default:
                    return base.OnOptionsItemSelected(item);
            }
            return base.OnOptionsItemSelected(item);
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.save_clear_show_menu, menu);
            return base.OnCreateOptionsMenu(menu);
        }

        public void SetWaitingTime(WaitingTimeEntity waitingTime)
        {
            // A null entity is ignored, so any TimedEvent already set stays in place.
            if (waitingTime == null)
                return;

            this.TimedEvent = waitingTime;
        }

        protected override void OnCreateActivity(Bundle bundle)
        {
            base.OnCreateActivity(bundle);

            this.SupportActionBar.SetDisplayHomeAsUpEnabled(true);

            SetContentView(Resource.Layout.waiting_time_event_view);

            Title = this.Resources.GetString(Resource.String.waiting_time_event_title);
            // SetCommonUI runs only after the waiting-time layout and title are set.
            SetCommonUI();
        }

        protected override void OnResume()
        {
            base.OnResume();
        }
    }
}
