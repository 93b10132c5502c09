/*
 * Shows a truck-moving dialog with a message and a demo flag, and hides it again.
 */
namespace SYNOLIO.Mobile.Client.View
{
    public interface ITruckMovingDialog
    {
        void DisplayTruckMovingDialog(string message, bool isDemo);
        void HideTruckMovingDialog();
    }
}
