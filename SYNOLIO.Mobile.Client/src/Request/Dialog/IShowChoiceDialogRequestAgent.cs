/*
 * Choice dialog with one callback per button, plus a DialogChoice enum for the results.
 */
namespace SYNOLIO.Mobile.Client.Request.Dialog
{
    public enum DialogChoice
    {
        Yes,
        No,
        Cancel,
        /// <summary>
        /// All five aliases equal Yes (0), so default(DialogChoice) also reads as Yes, Ok or
        /// Accept.
        /// </summary>
        Ok = Yes, Positive = Yes, First = Yes, YesLoginNoLocation = Yes, Accept = Yes
    }
    public interface IShowChoiceDialogRequestAgent : IRequestAgent<ShowChoiceDialogRequest>
    {
        /// <summary>
        /// isCancelable is true when the caller omits it.
        /// </summary>
        void ShowChoiceDialog(object owner, string title, string message, Action yesCallback, Action noCallback,
            Action cancelCallback, bool isCancelable = true);
    }
}
