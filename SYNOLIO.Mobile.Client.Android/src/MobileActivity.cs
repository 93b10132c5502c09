/*
 * Binds an Android activity to a controller found over the broadcast bus and maps activity
 * callbacks onto the view events. OnResume raises Activated, OnPause raises Deactivated, and
 * OnDestroy raises Closed only when the activity is finishing. The dialog, keyboard and close
 * methods the controller calls post their work with RunOnUiThread, so they can be called from any
 * thread. All messages go through ApplicationManager.Instance, so the application manager has to
 * be initialised before such a screen is created.
 */
using Android.Content;
using Android.Views.InputMethods;
using AndroidX.AppCompat.App;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Broadcast.UiEvent;
using SYNOLIO.Mobile.Client.Broadcast.Controller;
using SYNOLIO.Mobile.Client.Broadcast.Request;
using SYNOLIO.Mobile.Client.Controller;
using SYNOLIO.Mobile.Client.Request.Controller;
using SYNOLIO.Mobile.Client.View;
using System;
using System.Runtime.CompilerServices;

namespace SYNOLIO.Mobile.Client.Android
{
    /// <summary>
    /// Screen of a controller: on create it finds the ShowControllerRequest named by the intent's
    /// "RequestId" (a root activity has none), gets the controller for its own view type, completes
    /// the request with it and attaches itself as the controller's view.
    /// </summary>
    public abstract class MobileActivity : AppCompatActivity, IView, IActivityResultExporter, IBroadcaster
    {
        public const string RequestIdExtra = "RequestId";

        private global::Android.App.ProgressDialog loadingDialog;
        private global::Android.App.AlertDialog truckMovingDialog;

        public event EventHandler Closed;
        public event EventHandler Activated;
        public event EventHandler Deactivated;
        public event EventHandler<ActivityResultEventArgs> ActivityComplete;

        public Action SaveDemo { get; set; }

        public Action<string, IToastDuration, IToastType> ShowToast { get; set; }

        protected virtual bool IsRootActivity => false;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            ShowControllerRequest request = null;
            // Falls back to -1 when there is no intent or no extra, and any negative id means
            // there is no request to complete.
            var requestId = Intent?.GetIntExtra(RequestIdExtra, -1) ?? -1;
            if (!IsRootActivity && requestId >= 0)
            {
                // The request is read back from the message after the broadcast returns; the cast
                // yields null when the stored request is not a ShowControllerRequest.
                var getRequestMessage = new GetRequestMessage(typeof(IShowControllerRequestAgent), requestId);
                Broadcast(getRequestMessage);
                request = getRequestMessage.Request as ShowControllerRequest;
            }

            IController controller = null;
            // The handler hands the controller back through the callback; if no handler answers,
            // controller stays null.
            Broadcast(new GetControllerInstanceForViewTypeMessage(GetType(), c => controller = c));

            // A title the controller sets while it is joined stays over the one the view sets as it is built.
            var label = Title;
            AssociateWithController(controller);
            request?.SetControllerInstance(controller);
            var controllerTitle = Title;
            OnCreateActivity(savedInstanceState);
            // Example: the view's label is Login and the controller sets Route 12 while being
            // joined. OnCreateActivity then sets Login again, and this line puts Route 12 back.
            // When the controller left the title alone, nothing is reset.
            if (controllerTitle != label) Title = controllerTitle;
        }

        /// <summary>
        /// Runs after the controller is attached and the request completed, so subclasses building
        /// their layout here can already use the controller.
        /// </summary>
        protected virtual void OnCreateActivity(Bundle bundle)
        {
        }

        protected virtual void AssociateWithController(IController controller)
        {
            controller.View = this;
        }

        protected virtual void UpdateStatus(string message)
        {
        }

        protected override void OnResume()
        {
            base.OnResume();
            Activated?.Invoke(this, EventArgs.Empty);
        }

        protected override void OnPause()
        {
            // Deactivated is raised before the base pause runs, mirroring OnResume, which raises
            // Activated after it.
            Deactivated?.Invoke(this, EventArgs.Empty);
            base.OnPause();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // A screen rebuilt after a configuration change keeps its controller.
            if (IsFinishing)
            {
                Closed?.Invoke(this, EventArgs.Empty);
            }
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            var args = new ActivityResultEventArgs(requestCode, resultCode, data);
            ActivityComplete?.Invoke(this, args);
            // The result reaches both direct subscribers of ActivityComplete and anyone registered
            // for ActivityResultEventArgs on the MvvmLight default messenger.
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(args);
        }

        public IBroadcastController BroadcastController => ApplicationManager.Instance.BroadcastController;

        public void Broadcast(IBroadcastMessage message)
        {
            ApplicationManager.Instance.Broadcast(message);
        }

        /// <summary>
        /// lineNumber and caller are filled in at each call site by the caller-info attributes, so
        /// callers pass only the message.
        /// </summary>
        protected void LogUiEvent(string message = null, [CallerLineNumber] int lineNumber = 0, [CallerMemberName] string caller = null)
        {
            Broadcast(new UiEventLogMessage(GetType().Name, message, lineNumber, caller));
        }

        protected void HideKeyboard(HideSoftInputFlags flag = HideSoftInputFlags.NotAlways, global::Android.Views.View targetView = null)
        {
            RunOnUiThread(() =>
            {
                var inputMethodManager = (InputMethodManager)GetSystemService(InputMethodService);
                // Falls back to the focused view; with neither, the keyboard is left as it is.
                var targetField = targetView ?? CurrentFocus;
                if (targetField != null)
                {
                    inputMethodManager.HideSoftInputFromWindow(targetField.WindowToken, flag);
                }
            });
        }

        protected void SetComponentVisibility(int viewId, bool visible)
        {
            SetComponentVisibility(FindViewById(viewId), visible);
        }

        protected void SetComponentVisibility(int viewId, global::Android.Views.ViewStates visibility)
        {
            FindViewById(viewId).Visibility = visibility;
        }

        protected void SetComponentVisibility(global::Android.Views.View view, bool visible)
        {
            // Gone rather than Invisible, so a hidden view also gives up its layout space.
            view.Visibility = visible ? global::Android.Views.ViewStates.Visible : global::Android.Views.ViewStates.Gone;
        }

        /// <summary>
        /// The activity is on screen once started, so there is nothing left to show.
        /// </summary>
        public void Show()
        {
        }

        public void Close()
        {
            // Finishing makes IsFinishing true, so OnDestroy then raises Closed for the
            // controller.
            RunOnUiThread(Finish);
        }

        /// <summary>
        /// The callback gets the edited text on OK and null on Cancel.
        /// </summary>
        public void GetSaveDemoName(string defaultName, Action<string> callback)
        {
            RunOnUiThread(() =>
            {
                var nameText = new EditText(this) { Text = defaultName };
                new global::Android.App.AlertDialog.Builder(this)
                    .SetView(nameText)
                    .SetPositiveButton(Resource.String.Dialog_Ok, (s, e) => callback(nameText.Text))
                    .SetNegativeButton(Resource.String.Dialog_Cancel, (s, e) => callback(null))
                    .Show();
            });
        }

        public void OnDemoSaveBegin()
        {
            ShowLoadingDialog(null);
        }

        public void OnDemoSaveComplete()
        {
            HideLoadingDialog();
        }

        public void ShowLoadingDialog(string message)
        {
            RunOnUiThread(() =>
            {
                // Any previous loading dialog is dismissed first, so at most one is tracked and
                // HideLoadingDialog removes the one on screen.
                loadingDialog?.Dismiss();
                loadingDialog = new global::Android.App.ProgressDialog(this);
                loadingDialog.SetMessage(message);
                loadingDialog.SetCancelable(false);
                loadingDialog.Show();
            });
        }

        public void HideLoadingDialog()
        {
            RunOnUiThread(() =>
            {
                loadingDialog?.Dismiss();
                loadingDialog = null;
            });
        }

        /// <summary>
        /// Only a demo lets the crew close the warning themselves.
        /// </summary>
        public void DisplayTruckMovingDialog(string message, bool isDemo)
        {
            RunOnUiThread(() =>
            {
                truckMovingDialog?.Dismiss();
                // Outside a demo the warning cannot be dismissed by back, a tap outside or a
                // button, so HideTruckMovingDialog is what removes it.
                var builder = new global::Android.App.AlertDialog.Builder(this).SetMessage(message).SetCancelable(isDemo);
                if (isDemo)
                {
                    builder.SetPositiveButton(Resource.String.Dialog_Ok, (s, e) => { });
                }

                truckMovingDialog = builder.Show();
            });
        }

        public void HideTruckMovingDialog()
        {
            RunOnUiThread(() =>
            {
                truckMovingDialog?.Dismiss();
                truckMovingDialog = null;
            });
        }
    }
}
