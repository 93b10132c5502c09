/*
 * Shows a Yes/No dialog, with an optional Cancel button, through the platform agent and reports
 * which button was pressed. Each button's callback records a DialogChoice and raises
 * RequestExecuted. CompleteRequest then passes that choice to the caller's callback, which the
 * constructor requires to be non-null.
 */
using System;
using SYNOLIO.Mobile.Client.Controller;

namespace SYNOLIO.Mobile.Client.Request.Dialog
{
    public class ShowChoiceDialogRequest : Request<IShowChoiceDialogRequestAgent>
    {
        private readonly string title;
        private readonly string message;
        /// <summary>
        /// Decides whether a Cancel handler is handed to the agent at all. isCancelable is a
        /// separate flag that is passed straight through, and the two are independent.
        /// </summary>
        private readonly bool allowCancel;
        private readonly Action<DialogChoice> choiceMadeCallback;
        private readonly bool isCancelable;

        /// <summary>
        /// Holds the enum's default value until one of the button callbacks sets it.
        /// </summary>
        private DialogChoice userChoice;

        public ShowChoiceDialogRequest(SYNOLIO.Broadcast.IBroadcastController broadcastController, IController owner, string title, string message, bool allowCancel, Action<DialogChoice> choiceMadeCallback, bool isCancelable = true) : base(broadcastController, owner)
        {
            this.title = title;
            this.message = message;
            this.allowCancel = allowCancel;
            this.choiceMadeCallback = choiceMadeCallback;

	        this.isCancelable = isCancelable;

            // The check runs after all fields are assigned, but the constructor throws, so no
            // instance with a null callback is ever returned.
            if (this.choiceMadeCallback == null)
                throw new InitialisationException("choiceMadeCallback must not be null for ChoiceDialogRequest object");
        }

        public override void ExecuteRequest(IShowChoiceDialogRequestAgent agent)
        {
            try
            {
                Action yesCallback = () =>
                {
                    this.userChoice = DialogChoice.Yes;
                    OnRequestExecuted();
                };

                Action noCallback = () =>
                {
                    this.userChoice = DialogChoice.No;
                    OnRequestExecuted();
                };

                Action cancelCallback = () =>
                {
                    this.userChoice = DialogChoice.Cancel;
                    OnRequestExecuted();
                };

                // A null handler tells the agent there is no Cancel action. With allowCancel
                // false, this request can therefore never record DialogChoice.Cancel.
                if (!allowCancel)
                    cancelCallback = null;

                agent.ShowChoiceDialog(OwningView, title, message, yesCallback, noCallback, cancelCallback, this.isCancelable);
            }
            catch (Exception ex)
            {
                throw new Exception("Could not display choice dialog.", ex);
            }
        }

        public override void CompleteRequest()
        {
            choiceMadeCallback(this.userChoice);
        }
    }
}
