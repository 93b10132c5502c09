/*
 * A view model steps an upgrade dialog through three stages: ready to download, downloading with a
 * progress bar, and ready to install. Download switches the visibility flags and header text, and
 * reports the client update manager's progress as a whole percentage. If the download fails, it
 * goes back to the ready stage with Skip shown. Install first stores the version being attempted
 * in app preferences, so a later Download of the same version offers Skip. Install reads the
 * installer path from the update manager, so Download must succeed before it. A successful Install
 * and Skip both complete the dialog result with true.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.GarvoTra.Client.Services;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Update;

using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Ioc;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Reflection;
using SYNOLIO.Mobile.GarvoTra.Client.Resources;

namespace SYNOLIO.Mobile.GarvoTra.Client.ViewModels
{
    public class AutoUpgradeViewModel: DialogResultModel<bool>
    {
        /// <summary>
        /// Download starts visible so the dialog opens in the ready stage. Download and Install
        /// then switch the four flags together, so only one stage's controls show at a time.
        /// </summary>
        private bool isDownloadVisible = true;

        public bool IsDownloadVisible { get => isDownloadVisible; set => Set(ref isDownloadVisible, value); }

        private bool isProgressVisible = false;
        public bool IsProgressVisible { get => isProgressVisible; set => Set(ref isProgressVisible, value); }

        private bool isInstallVisible = false;
        public bool IsInstallVisible { get => isInstallVisible; set => Set(ref isInstallVisible, value); }

        /// <summary>
        /// Skip starts hidden. It appears after a failed download, after a failed install, or after
        /// a completed download of a version that was attempted before.
        /// </summary>
        private bool isSkipVisible = false;
        public bool IsSkipVisible { get => isSkipVisible; set => Set(ref isSkipVisible, value); }


        private int progress = 0;
        public int Progress { get => progress; set => Set(ref progress, value); }

        private string readyForDownloadText;
        public string ReadyForDownloadText { get => readyForDownloadText; set => Set(ref readyForDownloadText, value); }

        private string headerText;
        public string HeaderText { get => headerText; set => Set(ref headerText, value); }


        private string downloadingText;
        public string DownloadingText { get => downloadingText; set => Set(ref downloadingText, value); }

        private string completedText;
        public string CompletedText { get => completedText; set => Set(ref completedText, value); }

        private readonly IAppPreference appPreference;
        private readonly IToaster toaster;
        private readonly IApkInstaller apkInstaller;
        private readonly System.Version newVersion;

        public AutoUpgradeViewModel(
            IAppPreference appPreference,
            IToaster toaster,
            IApkInstaller apkInstaller,
            System.Version newVersion,
            string readyForDownloadText,
            string downloadingText,
            string completedText)
            : base()
        {
            this.appPreference = appPreference;
            this.toaster = toaster;
            this.apkInstaller = apkInstaller;
            this.newVersion = newVersion;
            this.DownloadingText = downloadingText;
            this.CompletedText = completedText;
            this.ReadyForDownloadText = readyForDownloadText;
            // The header starts on the ready text. Download replaces it with the downloading text
            // and then the completed text, and puts the ready text back if the download fails.
            HeaderText = readyForDownloadText;
        }

        public async Task Download()
        {
            try
            {
                IsDownloadVisible = false;
                IsProgressVisible = true;
                IsSkipVisible = false;
                // Progress is reset so a retry after a failed download starts again from 0.
                Progress = 0;
                HeaderText = DownloadingText;
                // Download the latest client
                await ApplicationManager.Instance.ClientUpdateManager.Download(newVersion, new Progress<DownloadProgress>(p =>
                {
                    // PercentComplete is rounded to the nearest whole number, so 42.6 shows as 43.
                    // Math.Round rounds halves to even, so 42.5 shows as 42.
                    Progress = (int)Math.Round(p.PercentComplete);
                }));
                IsInstallVisible = true;
                IsProgressVisible = false;
                // Skip is offered here only if Install has already been called for this same
                // version, because Install stores that version before it tries to install.
                IsSkipVisible = appPreference.UpgradeAttemptVersion == newVersion.ToString();
                HeaderText = CompletedText;
            }
            catch (Exception ex)
            {
                // The error is broadcast with the "Download" tag and shown as a toast. The dialog
                // then returns to the ready stage with Skip shown, so the user can retry or
                // dismiss it.
                ApplicationManager.Instance.Broadcast(new NotificationMessage(ex, "Download", null));
                toaster.ShowToast(strings.GeneralError, IToastDuration.Long, IToastType.Error);
                IsDownloadVisible = true;
                Progress = 0;
                IsProgressVisible = false;
                IsSkipVisible = true;
                HeaderText = ReadyForDownloadText;
            }
        }

        public async Task<bool> Install(object context)
        {
            try
            {
                // This is stored before the install runs, so it is recorded even if the installer
                // throws or reports failure.
                appPreference.UpgradeAttemptVersion = newVersion.ToString();

                var apkPath = ApplicationManager.Instance.ClientUpdateManager.GetDownloadedInstallerFilePathAsync();

                // Install Software
                var installed = await apkInstaller.Install(apkPath);

                // Only a successful install completes the dialog and returns true. A failure falls
                // through to show Skip and return false, and the dialog stays open.
                if (installed)
                {
                    ApplicationManager.Instance.Broadcast(new NotificationMessage("Installation completed for version " + newVersion.ToString(), null));
                    DialogResult.SetResult(true);
                    return true;
                }
                else
                {
                    ApplicationManager.Instance.Broadcast(new NotificationMessage("Installation failed for version " + newVersion.ToString(), null));
                }
            }
            catch(Exception ex)
            {
                // log the exception
                ApplicationManager.Instance.Broadcast(new NotificationMessage(ex, "Install", null));
                toaster.ShowToast(strings.GeneralError, IToastDuration.Long, IToastType.Error);
            }

            // This is reached after an install that failed or threw. Skip is shown so the user can
            // leave the dialog.
            IsSkipVisible = true;
            return false;
        }

        /// <summary>
        /// Broadcasts a notification carrying both the running assembly's version and the new
        /// version, then completes the dialog with true, the same result as a successful install.
        /// </summary>
        public void Skip()
        {
            // log that upgrade has been skipped
            ApplicationManager.Instance.Broadcast(new NotificationMessage("Installation failed for version " + newVersion.ToString(),
                new Dictionary<string, string>()
                {
                    ["CurrentVersion"] = Assembly.GetExecutingAssembly().GetName().Version.ToString(),
                    ["NewVersion"] = newVersion.ToString()
                }));
            DialogResult.SetResult(true);
        }
    }
}
