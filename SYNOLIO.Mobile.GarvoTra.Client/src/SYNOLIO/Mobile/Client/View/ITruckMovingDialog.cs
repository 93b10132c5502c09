/*
 * Shows a truck-moving dialog with a message and demo flag, and hides it.
 */
namespace SYNOLIO.Mobile.Client.View
{
    public interface ITruckMovingDialog
    {
        void DisplayTruckMovingDialog(string message, bool isDemo);
        void HideTruckMovingDialog();
    }
}
