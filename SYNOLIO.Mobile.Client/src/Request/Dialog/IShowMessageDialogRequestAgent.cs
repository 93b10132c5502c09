/*
 * Message dialog with an Ok callback and an error flag, in two overloads.
 */
namespace SYNOLIO.Mobile.Client.Request.Dialog
{
    public interface IShowMessageDialogRequestAgent : IRequestAgent<ShowMessageDialogRequest>
    {
        void ShowMessageDialog(object owner, string title, string message, bool isError, Action callbackOk);
        /// <summary>
        /// Same as the shorter overload, except that the caller sets isCancelable explicitly.
        /// </summary>
        void ShowMessageDialog(object owner, string title, string message, bool isError, Action callbackOk, bool isCancelable);
    }
}
