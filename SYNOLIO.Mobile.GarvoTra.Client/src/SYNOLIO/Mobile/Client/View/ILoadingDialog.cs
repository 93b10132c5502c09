/*
 * Shows a loading dialog with a message and hides it again.
 */
namespace SYNOLIO.Mobile.Client.View
{
    public interface ILoadingDialog
    {
        void ShowLoadingDialog(string message);
        void HideLoadingDialog();
    }
}
