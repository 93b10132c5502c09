/*
 * View contract for the login screen. The controller assigns the Action and Func properties as
 * handlers for the screen's commands and resume event. It then drives the screen through the
 * setters and dialogs: application and device details, progress and status, credentials, error
 * popups, the about dialog, the log upload dialog and client update state.
 */
namespace SYNOLIO.Mobile.Client.View
{
    public interface ILoginView : IView
    {
        void SetLoginProgressMessage(string message);
        Action Exit { get; set; }
        Action UploadLog { get; set; }
        Action About { get; set; }
        Action InstallClientUpdate { get; set; }
        Action OnResumeAction { get; set; }
        Action Settings { get; set; }
        Action ResetDemo { get; set; }
        Action ConfigureDemo { get; set; }
        Action SystemDiagnostics { get; set; }
        /// <summary>
        /// Asynchronous handler taking two strings and a flag; its result is a bool delivered
        /// through the returned task.
        /// </summary>
        Func<string, string, bool, Task<bool>> Login { get; set; }
        Action HelperLogin { get; set; }
        void SetApplicationName(string name);
        void SetApplicationVersion(string version);
        void SetDeviceFriendlyName(string deviceFriendlyName);
        void SetInteractionEnabled(bool isEnabled);
        void ShowLoginProgress();
        void HideLoginProgress();
        void SetStatus(string status);
        void SetUsername(string username);
        void SetPassword(string password);
        /// <summary>
        /// The dialog's bool result arrives only when the returned task completes.
        /// </summary>
        Task<bool> ShowAutoUpgradeDialog(Version newVersion, Controller.IController owner);
        void ShowErrorPopup(LoginErrorType errorType);
        void ShowAboutDialog(global::SYNOLIO.Mobile.Entity.AboutInformation aboutInfo);
        void SetUploadingLogDialog(bool isVisible);
        void SetClientUpdateCanBeReset(bool canBeReset);
        void SetClientUpdateInstallAvailable(bool isAvailable);
    }
}
