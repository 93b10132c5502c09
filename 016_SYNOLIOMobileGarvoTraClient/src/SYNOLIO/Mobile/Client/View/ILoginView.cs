using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Broadcast;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Broadcast;
using SYNOLIO.Mobile.Client.Broadcast.Controller;
using SYNOLIO.Mobile.Client.Broadcast.Dialog;
using SYNOLIO.Mobile.Client.Broadcast.IO;
using SYNOLIO.Mobile.Client.Broadcast.Location;
using SYNOLIO.Mobile.Client.Broadcast.Update;
using SYNOLIO.Mobile.Client.Request.Dialog;
using SYNOLIO.Mobile.Client.Resources;
using SYNOLIO.Mobile.Client.Sync;
using SYNOLIO.Mobile.Client.Update;
using SYNOLIO.Mobile.Entity;
using SYNOLIO.Mobile.GarvoTra.Client.Services;
using SYNOLIO.Mobile.GarvoTra.Entity.LocalPersistence;
using SYNOLIO.Security;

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
        Task<bool> ShowAutoUpgradeDialog(Version newVersion, Controller.IController owner);
        void ShowErrorPopup(LoginErrorType errorType);
        void ShowAboutDialog(global::SYNOLIO.Mobile.Entity.AboutInformation aboutInfo);
        void SetUploadingLogDialog(bool isVisible);
        void SetClientUpdateCanBeReset(bool canBeReset);
        void SetClientUpdateInstallAvailable(bool isAvailable);
    }
}
