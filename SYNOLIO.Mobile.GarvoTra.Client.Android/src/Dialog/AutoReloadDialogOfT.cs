/*
 * Shows a countdown dialog that the user can't dismiss in the usual way, and raises AutoReload
 * when the count runs out or the reload button is pressed. Cancel raises AutoReload with
 * IsConfirmAction false and default data. NewInstance sets the title, the data, the message and a
 * ten-second count. The data is stored as JSON and the other values in a private Bundle, which
 * OnSaveInstanceState saves under StateKey and OnCreate restores. A one-second System.Timers
 * timer, started in OnCreateContentView, posts to the UI thread, lowers the count and fills the
 * count into Message's {0} placeholder.
 */
using Android.OS;
using Android.Views;
using SYNOLIO.Mobile.Client.Android.Widgets;
using Android.Widget;
using GarvoTra.Client;
using SYNOLIO.Mobile.GarvoTra.Entity;
using Newtonsoft.Json;
using System;
using System.Timers;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Dialog
{
    using Timer = System.Timers.Timer;
    using View = global::Android.Views.View;
    /// <summary>
    /// IsConfirmAction is true for a reload from the countdown or the button, with Data
    /// deserialized from state, and false for Cancel, with default(T).
    /// </summary>
    public class AutoReloadEvenArgs<T> : EventArgs
    {
        public bool IsConfirmAction { get; set; }
        public T Data { get; set; }

        public AutoReloadEvenArgs(bool isConfirmAction, T data)
        {
            IsConfirmAction = isConfirmAction;
            Data = data;
        }
    }


    public class AutoReloadDialog<T> : MobileDialogFragment, MobileDialogFragment.IMobileDialogEventListener
    {
        public event EventHandler<AutoReloadEvenArgs<T>> AutoReload;
        private const string StateKey = "AutoReloadRouteDialogEditor_State";
        /// <summary>
        /// Kept in the state Bundle rather than a field, so the remaining seconds survive
        /// recreation of the fragment.
        /// </summary>
        protected int TimerCountSeconds
        {
            get { return state.GetInt(nameof(TimerCountSeconds)); }
            set { state.PutInt(nameof(TimerCountSeconds), value); }
        }

        protected bool IsRouteReload
        {
            get { return state.GetBoolean(nameof(IsRouteReload)); }
            set { state.PutBoolean(nameof(IsRouteReload), value); }
        }

        /// <summary>
        /// The data goes into the Bundle as a JSON string, so T must round-trip through
        /// Newtonsoft.Json.
        /// </summary>
        public void SetData(T data)
        {
            state.PutString("Data", JsonConvert.SerializeObject(data));
        }

        /// <summary>
        /// Deserializes a new object on each call, not the instance given to SetData.
        /// </summary>
        public T GetData()
        {
            return JsonConvert.DeserializeObject<T>(state.GetString("Data"));
        }

        protected string Message
        {
            get { return state.GetString(nameof(Message)); }
            set { state.PutString(nameof(Message), value); }
        }

        /// <summary>
        /// OnCreate replaces this Bundle when saved state exists.
        /// </summary>
        Bundle state = new Bundle();

        private System.Timers.Timer timer;

        public AutoReloadDialog()
        {
        }

        public static AutoReloadDialog<T> NewInstance(global::Android.App.Activity context, T data, string title, string message)
        {
            var frag = new AutoReloadDialog<T>();
            frag.Title = title;
            frag.SetData(data);
            frag.TimerCountSeconds = 10;
            frag.Message = message;

            // Only a CollectionRouteEntity payload gets the reload button; any other type shows
            // only Cancel and reloads through the countdown alone.
            if (data is CollectionRouteEntity) 
            {
                frag.IsRouteReload = true;
            }

            return frag;
        }

        public override View OnCreateContentView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Elapsed fires on a thread-pool thread, which is why OnTimedEvent marshals its work
            // to the UI thread.
            timer = new Timer();
            timer.Interval = 1000;
            timer.Elapsed += OnTimedEvent;
            timer.Enabled = true;

            var view = inflater.Inflate(Resource.Layout.control_alertdialog, null, false);
            if (view != null)
            {
                var messageContent = view.FindViewById<TextView>(Resource.Id.dialogmessage_textview);
                messageContent.Text = string.Format(Message, TimerCountSeconds);
            }

            if (savedInstanceState == null)
            {
                AddButton(ParentContext.Resources.GetString(Resource.String.CancelButtonText), "CANCEL", true);

                if (IsRouteReload)
                {
                    AddButton(ParentContext.Resources.GetString(Resource.String.RouteEditorReloadButton), "YES", true);
                }
            }

            // The back key and outside touches then can't close it, so it ends only through a
            // button or the countdown.
            this.Cancelable = false;

            return view;
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            // Unsubscribing stops ticks from changing the count while state is saved; the timer
            // keeps running, and OnResume subscribes again.
            timer.Elapsed -= OnTimedEvent;

            outState.PutBundle(StateKey, state);
            base.OnSaveInstanceState(outState);
        }

        public override void OnResume()
        {
            base.OnResume();
            if (timer != null)
            {
                // Removing before adding prevents a second subscription, which would lower the
                // count twice per tick.
                timer.Elapsed -= OnTimedEvent;
                timer.Elapsed += OnTimedEvent;
            }
        }

        public override void OnCreate(Bundle savedInstanceState)
        {           
            // Restores before base.OnCreate, so the properties read the saved count, message and
            // data.
            if (savedInstanceState != null)
                state = savedInstanceState.GetBundle(StateKey);            

            base.OnCreate(savedInstanceState);
        }

        protected override IMobileDialogEventListener DialogEventListener => this;

        public void DialogButtonClicked(MobileDialogFragment dialog, string buttonTag)
        {
            switch (buttonTag)
            {                
                case "CANCEL": 
                        timer?.Stop();
                        // broadcast cancel event
                        AutoReload?.Invoke(this, new AutoReloadEvenArgs<T>(false, default(T)));
                        Dismiss();                        
                        break;
                case "YES": OnAutoReload(); break;
            }
        }

        private void OnTimedEvent(object sender, ElapsedEventArgs e)
        {
            Activity?.RunOnUiThread(() =>
            {
                // The count drops on every tick, even when there is no view, but a reload happens
                // only while the text view exists; e.g. a count of 1 becomes 0, the message shows
                // 0 and OnAutoReload runs.
                TimerCountSeconds--;
                if (View != null && View.FindViewById<TextView>(Resource.Id.dialogmessage_textview) != null)
                {
                    // Update the message
                    View.FindViewById<TextView>(Resource.Id.dialogmessage_textview).Text = string.Format(Message, TimerCountSeconds);

                    if (TimerCountSeconds <= 0)
                    {
                        OnAutoReload();
                    }
                }
            });
        }

        /// <summary>
        /// Shared by the countdown and the YES button; it stops the timer, raises the event with
        /// the data, then dismisses the dialog.
        /// </summary>
        private void OnAutoReload()
        {
            timer?.Stop();

            // broadcast retry event 
            AutoReload?.Invoke(this, new AutoReloadEvenArgs<T>(true, GetData()));
            Dismiss();
        }       
    }
}
