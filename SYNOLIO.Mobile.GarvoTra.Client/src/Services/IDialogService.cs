/*
 * Shows an awaitable titled message and shows or hides a loading dialog.
 */
using System.Threading.Tasks;

namespace SYNOLIO.Mobile.GarvoTra.Client.Services
{
    public interface IDialogService
    {
        Task ShowMessage(string title, string message);
        void ShowLoadingDialog(string message);
        void HideLoadingDialog();
    }
}
