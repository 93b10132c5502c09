/*
 * Shows five diagnostic counters: active on device, and outbound pending, sent, retrying and
 * blocked. Each counter is a clickable row with a value label. A tap maps the row to an
 * OpenEntityBrowserOption and passes it to the OpenEntityBrowser action set from outside. The
 * count setters marshal onto the UI thread, and the home button closes the screen.
 */
using System;
using Android.Content;
using Android.Views;
using Android.Widget;
using SYNOLIO.Mobile.Client.View;
using _Microsoft.Android.Resource.Designer;
using Android.App;
using Android.OS;


namespace SYNOLIO.Mobile.Client.Android
{
    [global::Android.App.ActivityAttribute]
    public class DiagnosticOverviewView : MobileActionBarActivity, IDiagnosticOverviewView
    {
        /// <summary>
        /// Each counter has a row container and its value label. Click dispatch compares against
        /// the containers by reference, and the setters write the labels. All of them are assigned
        /// in OnCreateActivity, so the setters depend on it having run.
        /// </summary>
        private ViewGroup Active;

        private TextView ActiveValue;

        private ViewGroup OutboundPending;

        private TextView OutboundPendingValue;

        private ViewGroup OutboundSent;

        private TextView OutboundSentValue;

        private ViewGroup OutboundRetrying;

        private TextView OutboundRetryingValue;

        private ViewGroup OutboundBlocked;

        private TextView OutboundBlockedValue;

        public Action<OpenEntityBrowserOption> OpenEntityBrowser { get; set; }

        protected override void OnCreateActivity(Bundle bundle)
        {
            base.OnCreateActivity(bundle);
            this.Title = this.Resources.GetString(Resource.String.DiagnosticOverviewView_Title);
            // Enables the up arrow, whose Home item is handled in OnOptionsItemSelected.
            base.SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            this.SetContentView(Resource.Layout.DiagnosticOverviewView);
            // The lookups follow SetContentView because the rows exist only after the layout is
            // set.
            this.Active = this.FindViewById<ViewGroup>(Resource.Id.DiagnosticOverviewView_OnDevice);
            this.ActiveValue = this.FindViewById<TextView>(Resource.Id.DiagnosticOverviewView_ActiveOnDevice_Value);
            // All five rows share one handler, which tells them apart by sender.
            this.Active.Click += this.OnDiagnosticInfoClick;
            this.OutboundPending = this.FindViewById<ViewGroup>(Resource.Id.DiagnosticOverviewView_OutboundPending);
            this.OutboundPendingValue = this.FindViewById<TextView>(Resource.Id.DiagnosticOverviewView_OutboundPending_Value);
            this.OutboundPending.Click += this.OnDiagnosticInfoClick;
            this.OutboundSent = this.FindViewById<ViewGroup>(Resource.Id.DiagnosticOverviewView_OutboundSent);
            this.OutboundSentValue = this.FindViewById<TextView>(Resource.Id.DiagnosticOverviewView_OutboundSent_Value);
            this.OutboundSent.Click += this.OnDiagnosticInfoClick;
            this.OutboundRetrying = this.FindViewById<ViewGroup>(Resource.Id.DiagnosticOverviewView_OutboundRetrying);
            this.OutboundRetryingValue = this.FindViewById<TextView>(Resource.Id.DiagnosticOverviewView_OutboundRetrying_Value);
            this.OutboundRetrying.Click += this.OnDiagnosticInfoClick;
            this.OutboundBlocked = this.FindViewById<ViewGroup>(Resource.Id.DiagnosticOverviewView_OutboundBlocked);
            this.OutboundBlockedValue = this.FindViewById<TextView>(Resource.Id.DiagnosticOverviewView_OutboundBlocked_Value);
            this.OutboundBlocked.Click += this.OnDiagnosticInfoClick;
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // Returns true for every item, so only Home acts, and no item falls through to base
            // handling.
            if (item.ItemId == global::Android.Resource.Id.Home)
            {
                base.Close();
            }

            return true;
        }

        /// <summary>
        /// Compares the sender with each stored row by reference. OpenEntityBrowser is called
        /// without a null check, so it must be assigned before any row is tapped.
        /// </summary>
        private void OnDiagnosticInfoClick(object? sender, EventArgs e)
        {
            if (sender == this.Active)
            {
                this.OpenEntityBrowser(OpenEntityBrowserOption.Active);
            }
            else if (sender == this.OutboundPending)
            {
                this.OpenEntityBrowser(OpenEntityBrowserOption.OutboundPending);
            }
            else if (sender == this.OutboundSent)
            {
                this.OpenEntityBrowser(OpenEntityBrowserOption.OutboundSent);
            }
            else if (sender == this.OutboundRetrying)
            {
                this.OpenEntityBrowser(OpenEntityBrowserOption.OutboundRetrying);
            }
            else if (sender == this.OutboundBlocked)
            {
                this.OpenEntityBrowser(OpenEntityBrowserOption.OutboundBlocked);
            }
        }

        protected override void UpdateStatus(string message)
        {
            // Sets the text directly, so the caller must be on the UI thread.
            this.FindViewById<TextView>(Resource.Id.DiagnosticOverviewView_Status).Text = message;
        }

        public void SetActiveCount(int count)
        {
            this.RunOnUiThread(() =>
            {
                // The "0" format prints a plain integer with no digit grouping. For example, 1234
                // becomes "1234".
                this.ActiveValue.Text = count.ToString("0");
            });
        }

        public void SetOutboundPendingCount(int count)
        {
            this.RunOnUiThread(() =>
            {
                // The same pattern applies to each counter: marshal to the UI thread, then write
                // the label captured in OnCreateActivity.
                this.OutboundPendingValue.Text = count.ToString("0");
            });
        }

        public void SetOutboundSentCount(int count)
        {
            this.RunOnUiThread(() =>
            {
                this.OutboundSentValue.Text = count.ToString("0");
            });
        }

        public void SetOutboundRetryingCount(int count)
        {
            this.RunOnUiThread(() =>
            {
                this.OutboundRetryingValue.Text = count.ToString("0");
            });
        }

        public void SetOutboundBlockedCount(int count)
        {
            this.RunOnUiThread(() =>
            {
                this.OutboundBlockedValue.Text = count.ToString("0");
            });
        }
    }
}
