/*
 * Shows a password field with OK and Cancel buttons. Both buttons come back to
 * DialogButtonClicked, because the dialog names itself as its own button listener. OK passes the
 * field's text to the parent context when that context implements IPasswordInputDialogContext, and
 * either button then dismisses the dialog.
 */
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;

namespace SYNOLIO.Mobile.Client.Android.Widgets
{
    using View = global::Android.Views.View;

    /// <summary>
    /// Asks for a password and hands what was typed to the context when OK is pressed.
    /// </summary>
    public class PasswordInputDialog : MobileDialogFragment, MobileDialogFragment.IMobileDialogEventListener
    {
        /// <summary>
        /// Tags tell DialogButtonClicked which button was pressed.
        /// </summary>
        private const string OkButtonTag = "PasswordInput_Ok";
        private const string CancelButtonTag = "PasswordInput_Cancel";

        private EditText passwordEditText;

        public interface IPasswordInputDialogContext
        {
            void OnPasswordInputSubmitted(string input);
        }

        protected IPasswordInputDialogContext PasswordInputContext => ParentContext as IPasswordInputDialogContext;

        public static PasswordInputDialog NewInstance(IPasswordInputDialogContext context, string title)
        {
            return new PasswordInputDialog { Title = title };
        }

        public override View OnCreateContentView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The password input type masks the typed characters.
            passwordEditText = new EditText(ParentContext) { InputType = InputTypes.ClassText | InputTypes.TextVariationPassword };

            // Buttons are added only when there is no saved state, so a recreated dialog does not
            // run AddButton a second time.
            if (savedInstanceState == null)
            {
                AddButton(ParentContext.Resources.GetString(Resource.String.Ok), OkButtonTag);
                AddButton(ParentContext.Resources.GetString(Resource.String.Cancel), CancelButtonTag, true);
            }

            return passwordEditText;
        }

        protected override IMobileDialogEventListener DialogEventListener => this;

        public void DialogButtonClicked(MobileDialogFragment dialog, string buttonTag)
        {
            if (buttonTag == OkButtonTag)
            {
                // If the parent is not a password context, the text is dropped and the dialog
                // still closes.
                PasswordInputContext?.OnPasswordInputSubmitted(passwordEditText.Text);
            }

            Dismiss();
        }
    }
}
