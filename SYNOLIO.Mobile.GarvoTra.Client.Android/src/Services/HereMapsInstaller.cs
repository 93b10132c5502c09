/*
 * Makes sure an external turn-by-turn map app is installed and activated before navigation is
 * used, showing dialogs on the attached login activity. EnsureAppExists acts only when that map
 * provider is configured and navigation is enabled. It first ensures the app is installed; then,
 * if settings do not record activation, it runs EnsureHereMapsActivated and saves the flag. Both
 * steps wait for outcomes that arrive later through OnResume, which either finishes a pending
 * installation dialog or completes a pending activation. AttachContext must run first, because
 * every other method uses that context.
 */
using SYNOLIO.Broadcast;
using AndroidX.AppCompat.App;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Dialog;
using SYNOLIO.Mobile.Client.Android;
using SYNOLIO.Mobile.Client.Android.Request.Map;
using SYNOLIO.Mobile.GarvoTra.Client.Services;
using SYNOLIO.Mobile.GarvoTra.Client.View;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.Client.View;
using SYNOLIO.Mobile.Entity.Mapping;
using GalaSoft.MvvmLight.Messaging;
using NotificationMessage = SYNOLIO.Mobile.Broadcast.Notification.NotificationMessage;
using SYNOLIO.Mobile.GarvoTra.Client.Resources;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Services
{
    public class HereMapsInstaller : IHereMapsInstaller
    {
        /// <summary>
        /// Null when the attached view is not a MobileActionBarActivity.
        /// </summary>
        private MobileActionBarActivity context;
        private readonly ISettingsService settingsService;
        private AppInstallationDialog hereWeGoInstallationDialog;
        private TaskCompletionSource<bool> hereMapsActivationSource;
        private CustomConfirmDialog hereMapsActivationDialog;
        
        private const string HereWeGoPackageName = "com.here.app.maps";
        private const string HereWeGoAppName = "HERE WeGo";

        public HereMapsInstaller(ISettingsService settingsService)
        {
            this.settingsService = settingsService;
        }

        public void AttachContext(ILoginView view)
        {
            context = view as MobileActionBarActivity;
        }
        
        public async Task<bool> EnsureAppExists()
        {
	        // Returns true at once when another provider is configured or navigation is disabled,
	        // so callers go ahead without any check.
	        if (settingsService.MobileSettings.TurnByTurnMapProvider != TurnByTurnMapProvider.HEREMAPS || !GarvoTraConfigurationCollection.Instance.EnableNavigation) return true;

			//check if they have Here Maps installed but not activated
			var hereMapsInstalled = await EnsureHereMapsExists();
	        if (!hereMapsInstalled)
	        {
		        return false;
	        }

	        if (!settingsService.MobileSettings.IsHereMapsActivated)
	        {
				var hereMapsActivated = await EnsureHereMapsActivated();
				if (hereMapsActivated)
				{
					settingsService.MobileSettings.IsHereMapsActivated = true;
					// The returned value is whether saving the settings succeeded, not just
					// whether activation happened.
					return await settingsService.SaveSettings();
				}
				return false;
			}
	        return true;
        }

        public async Task<bool> EnsureHereMapsActivated()
        {
	        var activationSource = new TaskCompletionSource<bool>();
			
	        //start activation intent
	        try
	        {
		        hereMapsActivationDialog = CustomConfirmDialog.NewInstance(strings.Activate, strings.ActivateHereWeGo, false);
		        hereMapsActivationDialog.NoteText = strings.UseBackButton;
		        hereMapsActivationDialog.OkButtonText = strings.Activate;
				// Waits until the user closes the activation dialog before launching the
				// activation intent.
				await hereMapsActivationDialog.ShowDialog(context.SupportFragmentManager);
				// The source is published only now, so a resume while the dialog was still on
				// screen cannot complete this activation.
				hereMapsActivationSource = activationSource;
				var intent =  new HereMapsIntentBuilder(HereMapsIntentType.ActivateAppIntent)
					.AddActivationKey(settingsService.MobileSettings.HereMapsActivationKey)
					.Build();
				// The intent is started without a result, so no activity result comes back;
				// completion comes from OnResume, or from the catch below on failure.
				context.StartActivity(intent);
			}
	        catch (Exception e)
	        {
		        context.Broadcast(new NotificationMessage(e, "EnsureHereMapsActivated"));
				hereMapsActivationSource = null;
				// On failure the pending source is cleared so OnResume will not touch it, and the
				// caller receives false.
				activationSource.TrySetResult(false);
			}
			return await activationSource.Task;
        }
        private async Task<bool> EnsureHereMapsExists()
        {
	        // If the app is missing, the stored activation flag is reset and saved, so activation
	        // is requested again after the app is installed.
	        if (AppInstallationDialog.IsAppInstalled(context, HereWeGoPackageName)) return true;
	        
			//clear saved activation state
			settingsService.MobileSettings.IsHereMapsActivated = false;
	        await settingsService.SaveSettings();
	        
	        hereWeGoInstallationDialog = AppInstallationDialog.NewInstance(HereWeGoAppName, HereWeGoPackageName);
	        // The result comes from the dialog's task; OnResume calls AppInstallationCompleted on
	        // this dialog once the package is detected.
	        return await hereWeGoInstallationDialog.ShowDialog(context.SupportFragmentManager);
        }

        public void OnResume()
        {
	        try
	        {
		        // A pending installation dialog takes priority: while it exists, no pending
		        // activation is completed on this resume.
		        if (hereWeGoInstallationDialog != null)
		        {
			        if (AppInstallationDialog.IsAppInstalled(context, HereWeGoPackageName))
			        {
				        hereWeGoInstallationDialog.AppInstallationCompleted();
				        // Cleared only once the package is actually found, so every resume checks
				        // again until then.
				        hereWeGoInstallationDialog = null;
			        }
		        }
		        else if (hereMapsActivationSource != null)
		        {
			        //we havent't an explicit result from the activation attempt, so just assume the app is activated.
			        hereMapsActivationSource.SetResult(true);
			        hereMapsActivationSource = null;
		        }
	        }
	        catch (Exception e)
	        {
		        context.Broadcast(new NotificationMessage(e, "OnResume"));
	        }
        }
    }
}
