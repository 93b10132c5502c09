/*
 * Handles a confirmation raised with a URL and a message, answering with a ConfirmResult.
 */
namespace WebPortalComponent
{
    public interface IConfirmHandler
    {
        MessageBoxHandler.ConfirmResult OnConfirm(string url, string message);
    }
}
