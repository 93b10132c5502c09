/*
 * Shows a dialog that cannot be cancelled, where the user downloads an app update and then
 * installs or skips it. NewInstance builds the AutoUpgradeViewModel from app preferences, a
 * toaster, an APK installer, the target version and three localized strings. OnCreateContentView
 * binds the progress area and the install, skip and download buttons to the view model's
 * visibility flags, and binds the header to HeaderText. Changes to Progress go through
 * UpdateProgress. Every binding is registered with Bindings, and the button clicks call the view
 * model's Download, Install and Skip.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using SYNOLIO.Mobile.Client.Android.Mvvm;
using SYNOLIO.Mobile.Client.Android.Util;
using SYNOLIO.Mobile.Client.Android.Widgets;
using SYNOLIO.Mobile.GarvoTra.Client.Services;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Util;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Services;
using SYNOLIO.Mobile.GarvoTra.Client.ViewModels;
using System;
using System.Linq.Expressions;
using GalaSoft.MvvmLight.Helpers;
using Android.App;
using Android.Content;
using Android.Content.Res;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Dialog;
using SYNOLIO.Mobile.Client.Android;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Dialog
{
    using View = global::Android.Views.View;
	public class AutoUpgradeDialog : MobileDialogFragment<AutoUpgradeViewModel, bool>
	{
		/// <summary>
		/// Kept as fields because UpdateProgress reads them outside OnCreateContentView, so they
		/// must be assigned before the Progress binding is created.
		/// </summary>
		private ProgressBar pbDownloadProgress;
		private TextView tvDownloadProgressText;
		private Button btnDownload;

		public static AutoUpgradeDialog NewInstance(Version version, Activity context)
		{
			AutoUpgradeDialog autoUpgradeDialog = new AutoUpgradeDialog
			{
				Cancelable = false,
				ViewModel = new AutoUpgradeViewModel(new AppPreferences(context), new Toaster(), new ApkInstaller(context), version, context.Resources.GetString(Resource.String.auto_upgrade_header_text), context.Resources.GetString(Resource.String.label_install), context.Resources.GetString(Resource.String.label_skip))
			};
			autoUpgradeDialog.SetStyle(1, Resource.Style.MobileHoneyDialogTheme);

			return autoUpgradeDialog;
		}

		public override global::Android.Views.View OnCreateContentView(global::Android.Views.LayoutInflater inflater, global::Android.Views.ViewGroup container, global::Android.OS.Bundle savedInstanceState)
		{
			View view = inflater.Inflate(Resource.Layout.auto_upgrade, null, false);

			Dialog.SetCanceledOnTouchOutside(false);
			Dialog.Window.SetBackgroundDrawableResource(Resource.Color.White);

			// bind all the widgets

			var rlProgress = view.FindViewById<RelativeLayout>(Resource.Id.rlProgress);
			// Visibility is driven by the view model; SetVisibilityBinding sets the starting value
			// before the binding takes over.
			SetVisibilityBinding(rlProgress, () => ViewModel.IsProgressVisible, targetPropertyExpression: () => rlProgress.Visibility);

			pbDownloadProgress = view.FindViewById<ProgressBar>(Resource.Id.pbDownloadProgress);
			tvDownloadProgressText = view.FindViewById<TextView>(Resource.Id.tvDownloadProgressText);
			TextView tvHeader = view.FindViewById<TextView>(Resource.Id.tvHeader);
			// Sets the header straight away; the binding on the next line then keeps it in step
			// with later HeaderText changes.
			tvHeader.Text = this.ViewModel.HeaderText;
			this.ViewModel.SetBinding(() => ViewModel.HeaderText, tvHeader, () => tvHeader.Text).DisposeWith(Bindings);
			// Only the source is bound, so UpdateProgress runs on every Progress change; for
			// example, Progress 42 sets the bar to 42 and the text to "42%".
			this.SetBinding(() => ViewModel.Progress).WhenSourceChanges(() => UpdateProgress()).DisposeWith(Bindings);

			var btnInstall = view.FindViewById<Button>(Resource.Id.btnInstall);
			SetVisibilityBinding(btnInstall, () => ViewModel.IsInstallVisible, targetPropertyExpression: () => btnInstall.Visibility);

			var btnSkip = view.FindViewById<Button>(Resource.Id.btnSkip);
			SetVisibilityBinding(btnSkip, () => ViewModel.IsSkipVisible, targetPropertyExpression: () => btnSkip.Visibility);

			btnDownload = view.FindViewById<Button>(Resource.Id.btnDownload);
			SetVisibilityBinding(btnDownload, () => ViewModel.IsDownloadVisible, targetPropertyExpression: () => btnDownload.Visibility);

			btnDownload.Click += async (s, e) => { await this.ViewModel.Download(); };
			btnInstall.Click += async (s, e) => 
			{ 
				// The dialog closes only when Install reports that the installer started; on false
				// it stays open, so the user can try again or skip.
				var isInstallerStarted = await this.ViewModel.Install(Context);
				if (isInstallerStarted)
				{
					Dismiss();
				}
			};
			// Skip is synchronous, and the dialog always closes afterwards.
			btnSkip.Click += (s, e) => {
				ViewModel.Skip();
				Dismiss();
			};

			return view;
		}

		private void SetVisibilityBinding(
		   View component,
		   Expression<Func<bool>> sourcePropertyExpression,
		   Expression<Func<ViewStates>> targetPropertyExpression = null
		)
		{
			// Compiles and runs the source expression once to apply the current flag through
			// ToVisibility, so the view shows the right state before the first change
			// notification.
			component.Visibility = sourcePropertyExpression.Compile().Invoke().ToVisibility();
			// The converter maps each later bool change with the same ToVisibility call, so the
			// initial value and the bound values agree.
			this.ViewModel.SetBinding(sourcePropertyExpression, component, targetPropertyExpression)
				.ConvertSourceToTarget(isVisible => isVisible.ToVisibility())
				.DisposeWith(Bindings);
		}

		private void UpdateProgress()
		{
			// The same Progress value drives both the bar and the percentage label, so the two
			// cannot drift apart.
			this.pbDownloadProgress.Progress = this.ViewModel.Progress;
			this.tvDownloadProgressText.Text = $"{this.ViewModel.Progress}%";
		}
	}
}
