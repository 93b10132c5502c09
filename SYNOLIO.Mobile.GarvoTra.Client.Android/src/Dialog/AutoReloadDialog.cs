/*
 * Shows a non-cancelable countdown dialog that raises AutoReload with a true flag when the count
 * reaches zero or the user presses Yes, and with a false flag when the user cancels. A
 * System.Timers.Timer ticks every second on a pool thread. Each tick moves onto the UI thread,
 * decrements the saved second count and rewrites the message, whose format string takes the
 * remaining seconds as its first placeholder. The item id, seconds, message and route flag sit in
 * a private Bundle nested under StateKey across re-creation. The Yes button is added only for
 * route reloads.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using SYNOLIO.Mobile.Client.Android.Widgets;

using System;
using System.Runtime;
using System.Timers;
using Timer = System.Timers.Timer;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Dialog
{
    using View = global::Android.Views.View;
    /// <summary>
    /// Payload of AutoReload: the confirm flag plus the item id, which is 0 on cancel.
    /// </summary>
    public class AutoReloadEvenArgs : EventArgs
    {
        public bool IsConfirmAction { get; set; }
        public int ItemId { get; set; }
        public AutoReloadEvenArgs(bool isConfirmAction, int data)
        {
            IsConfirmAction = isConfirmAction;
            ItemId = data;
        }
    }
    public class AutoReloadDialog : MobileDialogFragment, MobileDialogFragment.IMobileDialogEventListener
    {
        private const string StateKey = "AutoReloadRouteDialogEditor_State";
        /// <summary>
        /// Created anew on each content-view build; its handler is detached when state is saved and
        /// reattached on resume.
        /// </summary>
        private Timer timer;
        private Bundle state = new Bundle();

        protected int TimerCountSeconds
        {
            get { return state.GetInt("TimerCountSeconds"); }
            set { state.PutInt("TimerCountSeconds", value); }
        }
        protected bool IsRouteReload
        {
            get { return state.GetBoolean("IsRouteReload"); }
            set { state.PutBoolean("IsRouteReload", value); }
        }
        public void SetData(int itemId)
        {
            state.PutInt("ItemId", itemId);
        }
        public int GetData()
        {
            return state.GetInt("ItemId");
        }
        protected string Message
        {
            get { return state.GetString("Message"); }
            set { state.PutString("Message", value); }
        }
        public AutoReloadDialog()
        {
        }

        public static AutoReloadDialog NewInstance(global::Android.App.Activity context, int itemId, string title, string message,bool isRouteReload=false)
        {
            var dialogContainer = new AutoReloadDialog();
            dialogContainer.Title = title;
            dialogContainer.SetData(itemId);
            // The countdown starts at ten seconds; with a message such as "Reloading in {0}s", the
            // first text reads 10.
            dialogContainer.TimerCountSeconds = 10;
            dialogContainer.Message = message;
            dialogContainer.IsRouteReload = isRouteReload;
            return dialogContainer;
        }
        public override View OnCreateContentView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The interval is in milliseconds, so ticks come once a second, and setting Enabled to
            // true starts the timer immediately.
            timer = new Timer();
            timer.Interval = 1000;
            timer.Elapsed += OnTimedEvent;
            timer.Enabled = true;
            var view = inflater.Inflate(Resource.Layout.Control_AutoReload_Dialog, null, false);
            if (view != null)
            {
                 // Shows the current count before the first tick, for example 10 on a fresh dialog
                 // or the saved remainder after re-creation.
                 view.FindViewById<TextView>(Resource.Id.AutoReloadTextView).Text = string.Format(Message, TimerCountSeconds);
            }
            if (savedInstanceState == null)
            {
                AddButton(ParentContext.Resources.GetString(Resource.String.Cancel), "CANCEL", true);
                if(IsRouteReload)
               {
                    AddButton(ParentContext.Resources.GetString(Resource.String.Yes), "YES", true);
                }
            }

            this.Cancelable = false;

            return view;
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            // Detaching stops ticks from changing the count once state is being saved; OnResume
            // attaches the handler again.
            timer.Elapsed -= OnTimedEvent;
            outState.PutBundle(StateKey, state);

            base.OnSaveInstanceState(outState);
        }

        public override void OnResume()
        {
            base.OnResume();
            if (timer != null)
            {
                // Removing the handler before adding it keeps at most one subscription, so the
                // count drops by one per second rather than two.
                timer.Elapsed -= OnTimedEvent;
                timer.Elapsed += OnTimedEvent;
            }
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            if (savedInstanceState != null)
            {
                state = savedInstanceState.GetBundle(StateKey);
            }
            base.OnCreate(savedInstanceState);
        }

        #region Implements IMobileDialogEventListener

        protected override IMobileDialogEventListener DialogEventListener => this;

        public event EventHandler<AutoReloadEvenArgs> AutoReload;

        public void DialogButtonClicked(MobileDialogFragment dialog, string buttonTag)
        {
            switch (buttonTag)
            {
                case "CANCEL":
                    timer?.Stop();
                    // Cancel reports false with item id 0 instead of the stored id.
                    AutoReload?.Invoke(this, new AutoReloadEvenArgs(false, 0));
                    this.Dismiss();
                    break;
                case "YES":
                    OnAutoReload();
                    break;
            }
        }

        #endregion

        private void OnTimedEvent(Object sender, ElapsedEventArgs e)
        {
            var activity = Activity;
            // Ticks that arrive while the fragment has no activity are ignored.
            if (activity == null)
            {
                return;
            }
            activity.RunOnUiThread(() =>
            {
                // For example, a count of 1 becomes 0 here, the text shows 0, and OnAutoReload
                // fires.
                TimerCountSeconds--;
                if (View != null && View.FindViewById<TextView>(Resource.Id.AutoReloadTextView) != null)
                {
                    View.FindViewById<TextView>(Resource.Id.AutoReloadTextView).Text = string.Format(Message, TimerCountSeconds);
                    // The reload fires only when the text view is present, so a tick without a
                    // view decrements the count but does not fire.
                    if (TimerCountSeconds <= 0)
                    {
                        OnAutoReload();
                    }
                }
            });
        }

        private void OnAutoReload()
        {
            // Stopping the timer first halts further ticks before the event is raised with the
            // stored item id.
            timer?.Stop();
            AutoReload?.Invoke(this, new AutoReloadEvenArgs(true, GetData()));
            this.Dismiss();
        }

    }
}
