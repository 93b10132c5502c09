/*
 * Shows a non-cancelable dialog with one agree button, an info or warning icon and a message, and
 * reports agreement both through a task and through an optional parent callback. The message and
 * error flag live in a private Bundle. OnSaveInstanceState nests that Bundle under one key and
 * OnCreate restores it, so both values survive re-creation of the fragment. ShowDialog creates the
 * task and shows the fragment. Pressing agree completes the task with true, calls OnAgree on a
 * parent context that implements IAgreeContext, and dismisses the dialog.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using SYNOLIO.Mobile.Client.Android.Widgets;

using System.Threading.Tasks;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Dialog
{
    using View = global::Android.Views.View;
    /// <summary>
    /// This class is designed to show an overriddable agree window to the user. E.g. "Your screen resolution isn't optimal, proceed?"
    /// </summary>
    public class AgreeDialog : MobileDialogFragment, MobileDialogFragment.IMobileDialogEventListener
    {
        /// <summary>
        /// Holds the values that must survive re-creation; it is replaced as a whole in OnCreate
        /// when saved state exists.
        /// </summary>
        private Bundle state = new Bundle();

        private const string AgreeButtonTag = "ConfirmOfAction";
        private const string StateKey = "StartConfirmOfAction_State";

        protected string Message
        {
            get { return state.GetString("AgreeDialog_message"); }
            set { state.PutString("AgreeDialog_message", value); }
        }

        protected bool IsError
        {
            get { return state.GetBoolean("AgreeDialog_IsError"); }
            set { state.PutBoolean("AgreeDialog_IsError", value); }
        }

        private TaskCompletionSource<bool> taskCompletionSource;

        /// <summary>
        /// Null when the parent context does not implement IAgreeContext, in which case agreeing
        /// only completes the task.
        /// </summary>
        protected IAgreeContext AgreeContext => ParentContext as IAgreeContext;

        /// <summary>
        /// The title is set through the base class, while the message and error flag go through the
        /// private constructor into the state bundle.
        /// </summary>
        public static AgreeDialog NewInstance(string title, string message, bool isError = false)
        {
            var dlg = new AgreeDialog(message, isError) { Title = title };

            return dlg;
        }

        /// <summary>
        /// Parameterless constructor for the platform to re-create the fragment; the values then
        /// come back from the saved bundle in OnCreate.
        /// </summary>
        public AgreeDialog()
        {
        }

        private AgreeDialog(string message, bool isError)
        {
            Message = message;
            IsError = isError;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            if (savedInstanceState != null)
            {
                // Restored before base.OnCreate, so Message and IsError already return the saved
                // values when the content view is built.
                state = savedInstanceState.GetBundle(StateKey);
            }

            base.OnCreate(savedInstanceState);
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            outState.PutBundle(StateKey, state);

            base.OnSaveInstanceState(outState);
        }

        public override View OnCreateContentView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.Control_Agree_Dialog, null, false);

            if (view == null)
            {
                return null;
            }

            // Skipped when restoring from saved state, so AddButton runs only when the view is
            // created fresh.
            if (savedInstanceState == null && ParentContext.Resources != null)
            {
                AddButton(ParentContext.Resources.GetString(Resource.String.Agree), AgreeButtonTag, true);
            }

            var iconImage = view.FindViewById<ImageView>(Resource.Id.InformationIconImage);
            // A true IsError selects the warning drawable; otherwise the info drawable is used.
            iconImage?.SetImageResource(IsError ? Resource.Drawable.warning : Resource.Drawable.info);

            var messageTextView = view.FindViewById<TextView>(Resource.Id.InformationTextView);

            if (messageTextView != null)
            {
                messageTextView.Text = Message;
            }

            // Back presses and outside touches do not close the dialog, so the user has to press
            // the agree button.
            this.Cancelable = false;

            return view;
        }
        #region Implements IMobileDialogEventListener
        protected override IMobileDialogEventListener DialogEventListener => this;
        public void DialogButtonClicked(MobileDialogFragment dialog, string buttonTag)
        {

            if (buttonTag == AgreeButtonTag)                
            {
                // TrySetResult tolerates a repeated click, and the null check covers a re-created
                // instance whose task source was never created.
                taskCompletionSource?.TrySetResult(true);
                AgreeContext?.OnAgree();
                this.Dismiss();
            }
        }
        #endregion

        public Task<bool> ShowDialog(AndroidX.Fragment.App.FragmentManager supportFragmentManager)
        {
            // Repeated calls on the same instance return the same task without showing the
            // fragment again.
            if (taskCompletionSource == null)
            {
                taskCompletionSource = new TaskCompletionSource<bool>();
                
                this.Show(supportFragmentManager, "CustomConfirmDialog");
            }
            return taskCompletionSource.Task;
        }

        public interface IAgreeContext
        {
            void OnAgree();
        }

    }
}
