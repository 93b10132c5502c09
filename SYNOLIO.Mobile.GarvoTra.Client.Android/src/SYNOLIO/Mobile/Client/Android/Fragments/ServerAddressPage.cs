/*
 * Wizard page for entering the server URL, either by typing or from a QR scan, with a connection
 * test that switches the wizard's Next button on or off. Typing mirrors the text into the shared
 * ConfigurationData, and resuming copies the stored address back into the field. The test button
 * shows a blocking progress dialog and runs TestConnection, an asynchronous HTTP request that a
 * timer aborts. The callback then moves to the UI thread and shows a result dialog whose buttons
 * set Next. Validate only checks that the address is not blank.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.View;
using GarvoTra.Client.Android;
using System;
using System.Linq;
using System.Net;
using System.Timers;

namespace SYNOLIO.Mobile.Client.Android.Fragments
{
    using Timer = System.Timers.Timer;

    internal class ServerAddressPage : StartupWizardPage
    {
        public ServerAddressPage() : base() { }

        protected override int GetLayoutResourceId()
        {
            return Resource.Layout.StartupWizardView_ServerAddress;
        }

        public override global::Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            global::Android.Views.View fragmentView = base.OnCreateView(inflater, container, savedInstanceState);

            var textView = fragmentView.FindViewById<TextView>(Resource.Id.StartupWizardView_ServerAddress);
            // Copies every edit into ConfigurationData.ServerAddress, including edits made by
            // SetServerAddress or RefreshConfigurationData, as long as the host is a
            // StartupWizardView with configuration data.
            textView.TextChanged += (s, e) =>
            {
                if (ParentActivity != null && ParentActivity.ConfigurationData != null)
                {
                    ParentActivity.ConfigurationData.ServerAddress = new string(e.Text.ToArray());
                }
            };

            textView.RequestFocus();
            // Next starts disabled each time the view is created. On this page it is turned back
            // on from the buttons of the test result dialog.
            Activity.FindViewById<Button>(Resource.Id.StartupWizardView_Button_Next).Enabled = false;

            var testConnectionButton = fragmentView.FindViewById<Button>(Resource.Id.StartupWizardView_ServerAddress_Button_TestConnection);
            testConnectionButton.Click += (s, e) =>
            {
                var serverAddressTextView = fragmentView.FindViewById<TextView>(Resource.Id.StartupWizardView_ServerAddress);

                // The activity is captured before the request starts, so the completion callback,
                // which runs off the UI thread, can post back to it.
                var parentActivity = Activity;
                var progress = new ProgressDialog(parentActivity);
                progress.SetTitle(Resource.String.StartupWizardView_ServerAddress_Dialog_TestConnection_InProgress_Title);
                progress.SetMessage(Resources.GetString(Resource.String.StartupWizardView_ServerAddress_Dialog_TestConnection_InProgress_Message));
                progress.SetCancelable(false);
                progress.Show();

                TestConnection(serverAddressTextView.Text, hasConnectionSucceeded =>
                {
                    // TestConnection calls back on the thread that completes the web request, so
                    // all dialog work is posted to the UI thread.
                    parentActivity.RunOnUiThread(() =>
                    {
                        progress.Dismiss();

                        var builder = new AlertDialog.Builder(parentActivity);

                        if (hasConnectionSucceeded)
                        {
                            builder.SetIcon(global::Android.Resource.Drawable.IcMenuInfoDetails);
                            builder.SetTitle(Resource.String.StartupWizardView_ServerAddress_Dialog_TestConnection_Success_Title);
                            builder.SetMessage(Resource.String.StartupWizardView_ServerAddress_Dialog_TestConnection_Success_Message);
                            builder.SetPositiveButton(Resource.String.Dialog_Ok, (_s, _e) => { Activity.FindViewById<Button>(Resource.Id.StartupWizardView_Button_Next).Enabled = true; });
                        }
                        else
                        {
                            builder.SetIcon(global::Android.Resource.Drawable.IcDialogAlert);
                            builder.SetTitle(Resource.String.StartupWizardView_ServerAddress_Dialog_TestConnection_Failed_Title);
                            // The failure message is a format string, and its placeholder receives
                            // the address as the field currently shows it.
                            builder.SetMessage(string.Format(Resources.GetString(Resource.String.StartupWizardView_ServerAddress_Dialog_TestConnection_Failed_Message), serverAddressTextView.Text));
                            // Yes lets the user go on despite the failed test by enabling Next,
                            // while No keeps Next disabled.
                            builder.SetPositiveButton(Resource.String.Dialog_Yes, (_s, _e) => { Activity.FindViewById<Button>(Resource.Id.StartupWizardView_Button_Next).Enabled = true; });
                            builder.SetNegativeButton(Resource.String.Dialog_No, (_s, _e) => { Activity.FindViewById<Button>(Resource.Id.StartupWizardView_Button_Next).Enabled = false; });
                        }

                        // The dialog can't be dismissed without choosing a button, so one of the
                        // handlers above always sets Next.
                        builder.SetCancelable(false);
                        builder.Create();
                        builder.Show();
                    });
                });
            };

            //QR code scanning
            var scanButton = fragmentView.FindViewById<ImageButton>(Resource.Id.StartupWizardView_ScanButton);
            // Scanning is handed to the host activity. Nothing happens when the page has no
            // StartupWizardView host.
            scanButton.Click += (s, e) =>
            {
                if (ParentActivity != null)
                {
                    ParentActivity.StartBarcodeScanning();
                }
            };
            return fragmentView;
        }

        public override void RefreshConfigurationData()
        {
            if (View == null) { return; }

            // Unlike the friendly name page, the stored address is written even when it is null or
            // empty, which clears the field.
            View.FindViewById<TextView>(Resource.Id.StartupWizardView_ServerAddress).Text = ParentActivity.ConfigurationData.ServerAddress;
        }

        public override bool Validate()
        {
            if (View == null) { return false; }

            var serverAddress = View.FindViewById<TextView>(Resource.Id.StartupWizardView_ServerAddress).Text;

            if (string.IsNullOrWhiteSpace(serverAddress))
            {
                this.ParentActivity?.ShowToast(
                    Resources.GetString (Resource.String.StartupWizardView_ServerAddress_Toast_InvalidServerAddress), 
                    IToastDuration.Long, 
                    IToastType.Error);

                return false;
            }

            return true;
        }

        public void SetServerAddress(string serverAddress)
        {
            // The text is set as an editable buffer, and the TextChanged handler then stores the
            // new address in ConfigurationData. Does nothing before the view is created.
            View?.FindViewById<EditText>(Resource.Id.StartupWizardView_ServerAddress).SetText(serverAddress, TextView.BufferType.Editable);
        }

        /// <summary>
        /// Sends a GET to url and reports through callback whether the server answered 200 OK. The
        /// callback gets false for any other status, a timeout, a connection error or an exception,
        /// and it may run on a worker thread.
        /// </summary>
        private void TestConnection(string url, Action<bool> callback)
        {
            int configurationTimeOut = ApplicationManager.Instance.GetConfiguration().LoginTimeout;
            // A configured LoginTimeout below 1 falls back to 15000. Either value is used as the
            // Timer interval in milliseconds, so a setting of 0 becomes a 15 second limit.
            configurationTimeOut = configurationTimeOut < 1 ? 15000 : configurationTimeOut;
            try
            {
                (Activity as StartupWizardView).Broadcast(new SYNOLIO.Mobile.Broadcast.Notification.NotificationMessage("Starting Connection Test"));

                var request = WebRequest.CreateHttp(url);
                // Keep-alive is off, so the test connection is not held open for reuse after the
                // check.
                request.KeepAlive = false;
                
                Timer connectionTimeoutTimer = new Timer(configurationTimeOut);
                // When the interval elapses the request is aborted. EndGetResponse then throws a
                // WebException with status RequestCanceled, which is reported below as a timeout.
                connectionTimeoutTimer.Elapsed += (s, e) => { request.Abort(); };

                request.BeginGetResponse(e =>
                {
                    // Once the request completes, whether it succeeded or not, the timeout timer
                    // is stopped and released.
                    connectionTimeoutTimer.Stop();
                    connectionTimeoutTimer.Dispose();

                    try 
                    {
                        var response = request.EndGetResponse(e) as HttpWebResponse;

                        // Only 200 OK counts as success. Any other status that comes back as a
                        // response closes the response and reports failure, with the status in the
                        // broadcast message.
                        switch (response.StatusCode)
                        {
                            case HttpStatusCode.OK:
                                (Activity as StartupWizardView).Broadcast(new SYNOLIO.Mobile.Broadcast.Notification.NotificationMessage("Connection Test Successful"));
                                response.Close();
                                callback(true);
                                break;

                            default:
                                (Activity as StartupWizardView).Broadcast(new SYNOLIO.Mobile.Broadcast.Notification.NotificationMessage($"Connection Test Failed: Server responded with Status of {response.StatusCode}.", true));
                                response.Close();
                                callback(false);
                                break;
                        }
                    }
                    catch (WebException webException)
                    {
                        // RequestCanceled is how the timer's Abort shows up, so it is reported as
                        // a timeout rather than as a connection error.
                        if (webException.Status == WebExceptionStatus.RequestCanceled)
                        {
                            (Activity as StartupWizardView).Broadcast(new SYNOLIO.Mobile.Broadcast.Notification.NotificationMessage($"Connection Test Failed: Timeout.", true));
                            callback(false);
                        }
                        else
                        {
                            (Activity as StartupWizardView).Broadcast(new SYNOLIO.Mobile.Broadcast.Notification.NotificationMessage($"Connection Test Failed: Connection Error: {webException.Message}", true));
                            callback(false);
                        }
                    }
                    catch (Exception exception)
                    {
                        (Activity as StartupWizardView).Broadcast(new SYNOLIO.Mobile.Broadcast.Notification.NotificationMessage($"Connection Test Failed: Unexpected Error: {exception.Message}", true));
                        callback(false);
                    }

                }, null);

                // The timer starts after the request is issued, so the time limit counts from
                // BeginGetResponse.
                connectionTimeoutTimer.Start();
            }
            catch (Exception ex)
            {
                (Activity as StartupWizardView).Broadcast(new SYNOLIO.Mobile.Broadcast.Notification.NotificationMessage($"Connection Test Failed: {ex.Message}", true));
                // Errors raised before the request is in flight are reported here, on the calling
                // thread, with a false callback. A malformed or null url rejected by
                // WebRequest.CreateHttp is one example.
                callback(false);
            }
        }
    }
}
