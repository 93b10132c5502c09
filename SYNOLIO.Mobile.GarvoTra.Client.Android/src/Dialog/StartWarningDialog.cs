/*
 * Shows a warning before a route starts, with a single Agree button. Agreeing calls the parent
 * context's AgreeWarningMessage and then dismisses the dialog. Cancelable is false, so back and
 * outside taps leave it open.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using SYNOLIO.Mobile.Client.Android.Widgets;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Dialog
{
    using View = global::Android.Views.View;
    /// <summary>
    /// Warns before a route is started; Agree hands over to the context, back and outside taps do
    /// not close it.
    /// </summary>
    public class StartWarningDialog : MobileDialogFragment, MobileDialogFragment.IMobileDialogEventListener
    {
        /// <summary>
        /// Button tag matched in DialogButtonClicked to recognise Agree.
        /// </summary>
        private const string AgreeButtonTag = "AgreeWarningMessage";

        public interface IAgreeWarningMessageContext
        {
            void AgreeWarningMessage();
        }

        /// <summary>
        /// Resolved from ParentContext at each use; it is null when the parent lacks the interface,
        /// and Agree then only dismisses.
        /// </summary>
        protected IAgreeWarningMessageContext AgreeWarningMessageContext => ParentContext as IAgreeWarningMessageContext;

        public static StartWarningDialog NewInstance(IAgreeWarningMessageContext context)
        {
            return new StartWarningDialog();
        }

        public override View OnCreateContentView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.Control_Agree_Dialog, null, false);

            // Title and button are added only on first creation, not when savedInstanceState is
            // present.
            if (savedInstanceState == null)
            {
                Title = ParentContext.Resources.GetString(Resource.String.warning_title);
                AddButton(ParentContext.Resources.GetString(Resource.String.Agree), AgreeButtonTag, true);
            }

            view.FindViewById<ImageView>(Resource.Id.InformationIconImage).SetImageResource(Resource.Drawable.warning);
            view.FindViewById<TextView>(Resource.Id.InformationTextView).Text = ParentContext.Resources.GetString(Resource.String.StartWarning_Message);

            Cancelable = false;

            return view;
        }

        protected override IMobileDialogEventListener DialogEventListener => this;

        /// <summary>
        /// Other button tags are ignored and leave the dialog open.
        /// </summary>
        public void DialogButtonClicked(MobileDialogFragment dialog, string buttonTag)
        {
            if (buttonTag == AgreeButtonTag)
            {
                AgreeWarningMessageContext?.AgreeWarningMessage();
                Dismiss();
            }
        }
    }
}
