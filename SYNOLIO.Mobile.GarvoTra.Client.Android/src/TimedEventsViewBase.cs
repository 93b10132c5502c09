/*
 * Base activity for screens that time an event from its start timestamp. SetCommonUI must run
 * after the subclass has set its layout, because it looks up the reset, add-time and save buttons
 * by id and skips any that are missing. When a save button exists, it also starts a background
 * thread that refreshes the hours, minutes and seconds labels about once a second. Button handlers
 * and the refresh share timeThreadLock around changes to the start time and the display. The loop
 * ends after OnDestroy sets isThreadKilled.
 */
using SYNOLIO.Mobile.GarvoTra.Client.View;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client.Android;
using Android.OS;
using Android.Text;
using Android.Widget;
using System;
using System.Threading;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android
{
    public abstract class TimedEventsViewBase : MobileActionBarActivity, ITimedEventView
    {
        /// <summary>
        /// Static, so all instances share it. It is held while the start time or timer labels
        /// change, so the button handlers and the one-second refresh do not interleave.
        /// </summary>
        protected static object timeThreadLock = new object();
        /// <summary>
        /// Checked by the refresh loop on each pass; once true, the loop exits within about a
        /// second.
        /// </summary>
        protected bool isThreadKilled = false;

        public Action Cancel { get; set; }
        public Action Save { get; set; }
        public Action SetEndTimeNow { get; set; }
        public Action SetStartTimeNow { get; set; }
        public Action Reset { get; set; }
        /// <summary>
        /// The event being timed; the displayed time is now minus its StartTimestamp.
        /// </summary>
        public TimeRangeMobileEntity TimedEvent { get; set; }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
        }

        protected override void UpdateStatus(string message)
        {
            // Intentionally left deliberately empty
        }

        protected override void OnResume()
        {
            base.OnResume();
        }

        protected override void OnDestroy()
        {
            // Ends the refresh loop so it stops posting updates to this activity.
            isThreadKilled = true;

            base.OnDestroy();
        }

        protected void SetCommonUI()
        {
            // Each button is optional; a layout without the id simply gets no handler for it.
            var btnResetStrokeTimer = FindViewById<ImageButton>(Resource.Id.timedEventResetButton);

            if (btnResetStrokeTimer != null)
            {
                btnResetStrokeTimer.Click += (s, e) =>
                {
                    lock (timeThreadLock)
                    {
                        // The display is redrawn straight after Reset, under the same lock.
                        if (Reset != null)
                        {
                            Reset();
                            SetDuration();
                        }
                    }
                };
            }

            var btnAddTime = FindViewById<ImageButton>(Resource.Id.timedEventAddTimeButton);

            if (btnAddTime != null)
            {
                btnAddTime.Click += (s, e) =>
                {
                    lock (timeThreadLock)
                    {
                        if (TimedEvent != null)
                        {
                            if (TimedEvent.StartTimestamp.HasValue)
                            {
                                // Moving the start one minute earlier adds a minute to the elapsed
                                // time: a start of 10:00 becomes 9:59, so 5 elapsed minutes show
                                // as 6.
                                TimedEvent.StartTimestamp = TimedEvent.StartTimestamp.Value.AddMinutes(-1);
                                SetDuration();
                            }
                        }
                    }
                };
            }

            var btnSaveTimedEvent = FindViewById<Button>(Resource.Id.timedEventSaveButton);

            if (btnSaveTimedEvent != null)
            {
                btnSaveTimedEvent.Click += (s, e) =>
                {
                    SaveTimedEvent();
                };

                // A background thread, so it does not keep the process alive. It is only started
                // on layouts that have a save button.
                var timeUpdateThread = new Thread(() => UpdateTimeThread())
                {
                    IsBackground = true
                };
                timeUpdateThread.Start();
            }
        }

        protected void SaveTimedEvent()
        {
            PerformSave();
            HideKeyboard();
        }

        /// <summary>
        /// Sets the end to start plus elapsed, which lands on the current time: start 10:00, now
        /// 10:07, elapsed 7 minutes, end 10:07. Save then runs with the end already filled in.
        /// </summary>
        protected virtual void PerformSave()
        {
            var timeElapsed = DateTime.Now - TimedEvent.StartTimestamp;
            TimedEvent.EndTimestamp = TimedEvent.StartTimestamp.Value.Add(timeElapsed.Value);

            if (Save != null)
            {
                Save();
            }
        }

        /// <summary>
        /// Does nothing when no view has focus, since there is then no window token to pass.
        /// </summary>
        protected void HideKeyboard()
        {
            if (CurrentFocus != null)
            {
                var inputMethodManager = (global::Android.Views.InputMethods.InputMethodManager)GetSystemService(InputMethodService);
                inputMethodManager.HideSoftInputFromWindow(CurrentFocus.WindowToken, global::Android.Views.InputMethods.HideSoftInputFlags.None);
            }
        }

        private void UpdateTimeThread()
        {
            while (!isThreadKilled)
            {
                // The thread itself only posts and sleeps; the label work is posted to the UI
                // thread because the labels are views.
                RunOnUiThread(() =>
                {
                    if (TimedEvent != null && TimedEvent.StartTimestamp.HasValue)
                    {
                        lock (timeThreadLock)
                        {
                            SetDuration();
                        }
                    }
                    else
                    {
                        // With no event or no start time, the three labels are blanked instead.
                        ClearTimer();
                    }
                });

                Thread.Sleep(1000);
            }
        }

        private void ClearTimer()
        {
            FindViewById<TextView>(Resource.Id.timedEventLblHours).Text = string.Empty;
            FindViewById<TextView>(Resource.Id.timedEventLblMinutes).Text = string.Empty;
            FindViewById<TextView>(Resource.Id.timedEventLblSeconds).Text = string.Empty;
        }

        private void SetDuration()
        {
            var timeElapsed = DateTime.Now - TimedEvent.StartTimestamp;

            // Each label gets one two-digit part of the elapsed span; for example, 1 h 5 min 9 s
            // shows 01, 05 and 09.
            FindViewById<TextView>(Resource.Id.timedEventLblHours).Text = string.Format("{0:hh}", timeElapsed);
            FindViewById<TextView>(Resource.Id.timedEventLblMinutes).Text = string.Format("{0:mm}", timeElapsed);
            FindViewById<TextView>(Resource.Id.timedEventLblSeconds).Text = string.Format("{0:ss}", timeElapsed);
        }
    }
}
