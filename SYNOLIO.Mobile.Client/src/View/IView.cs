/*
 * Screen contract that joins both dialog interfaces with show and close, Closed, Activated and
 * Deactivated events, demo-save hooks and toast display.
 */
namespace SYNOLIO.Mobile.Client.View
{
    public interface IView : ITruckMovingDialog, ILoadingDialog
    {
        /// <summary>
        /// SaveDemo and ShowToast are settable delegates, so the owner assigns them instead of
        /// subscribing to events.
        /// </summary>
        Action SaveDemo { get; set; }
        Action<string, IToastDuration, IToastType> ShowToast { get; set; }

        event EventHandler Closed;
        event EventHandler Activated;
        event EventHandler Deactivated;

        void Show();

        void Close();

        /// <summary>
        /// The chosen name arrives through the callback, not as a return value.
        /// </summary>
        void GetSaveDemoName(string defaultName, Action<string> callback);

        void OnDemoSaveBegin();

        void OnDemoSaveComplete();
    }
}
